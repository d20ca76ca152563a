using System.Reflection;

// AssemblyVersion is the program version (EVMETORContext.AppVersion, set at start): the newest
// database upgrade package. AssemblyDescription ("V10 yyyyMMdd") is the release date that
// AccountController.GetLocalVersion reads from the file's Comments for the version check.
[assembly: AssemblyTitle("WebBuss")]
[assembly: AssemblyDescription("V10 20180906")]
[assembly: AssemblyProduct("WebBuss")]
[assembly: AssemblyVersion("2.9.6.1")]
[assembly: AssemblyFileVersion("2.9.6.1")]
