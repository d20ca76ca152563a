using System;
using System.IO;
using System.Text;

namespace WebBussSetup
{
    /// <summary>
    /// 安装日志，写在 LogPath 下
    /// </summary>
    public static class SILogger
    {
        private static readonly object _lock = new object();

        public static string LogPath { get; set; } = "";

        public static void WriteLog(string msg)
        {
            Append("Setup.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + "\r\n");
        }

        public static void WriteErrorFile(Exception ex)
        {
            Append("SetupError.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n" + ex + "\r\n\r\n");
        }

        private static void Append(string file, string text)
        {
            // The lock lets one append finish before the next starts when several threads log at
            // the same time.
            lock (_lock)
            {
                try
                {
                    // When LogPath is empty, logs go to the current directory.
                    string dir = string.IsNullOrEmpty(LogPath) ? "." : LogPath;
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, file), text, Encoding.UTF8);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
