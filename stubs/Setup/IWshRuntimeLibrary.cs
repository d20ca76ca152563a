// Stand-in for the Windows Script Host object model (wshom.ocx, COM interop IWshRuntimeLibrary) that the installer uses
// for its desktop and favourites shortcuts. Save() writes a small text file at the shortcut's path (creating its folder)
// holding the shortcut's fields, so the uninstall's File.Exists/Delete act on a real file.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new Shortcut(PathLink);
        }

        private class Shortcut : IWshShortcut
        {
            private readonly string _path;

            public Shortcut(string path)
            {
                _path = path;
            }

            public string TargetPath { get; set; } = "";
            public string Arguments { get; set; } = "";
            public string WorkingDirectory { get; set; } = "";
            public string IconLocation { get; set; } = "";
            public int WindowStyle { get; set; } = 1;

            public void Save()
            {
                string file = _path.Replace('\\', Path.DirectorySeparatorChar);
                string dir = Path.GetDirectoryName(file);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(file, "[Shortcut]\r\nTargetPath=" + TargetPath + "\r\nArguments=" + Arguments + "\r\nWorkingDirectory="
                    + WorkingDirectory + "\r\nIconLocation=" + IconLocation + "\r\nWindowStyle=" + WindowStyle + "\r\n", Encoding.UTF8);
            }
        }
    }
}
