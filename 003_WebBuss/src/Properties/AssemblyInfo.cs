using System.Reflection;
using System.Runtime.InteropServices;

// AssemblyVersion is the program version (EVMETORContext.AppVersion, set at start): the newest
// database upgrade package. AssemblyDescription ("V10 yyyyMMdd") is the release date that
// AccountController.GetLocalVersion reads from the file's Comments for the version check.
[assembly: AssemblyTitle("WebBuss")]
[assembly: AssemblyDescription("V10 20180906")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("WebBuss")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("3f1c1c6e-5b1e-4d3e-9a54-2d2f0a0c9b61")]
[assembly: AssemblyVersion("2.9.6.1")]
[assembly: AssemblyFileVersion("2.9.6.1")]
