using System;
using System.Diagnostics;
using System.IO;

namespace Backend.Tests.SqlServer
{
    // A fresh stand-in database made by stubs/SqlServer/make-db.sh (schema.sql + seed.sql), deleted at the end.
    public sealed class FreshDatabase : IDisposable
    {
        public string Path { get; }
        public string ConnectionString => "Data Source=" + Path + ";Initial Catalog=WebBuss";

        public FreshDatabase()
        {
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            Path = System.IO.Path.Combine(dir, "WebBuss.db");
            var script = System.IO.Path.Combine(RepositoryRoot(), "stubs", "SqlServer", "make-db.sh");
            using (var make = Process.Start(new ProcessStartInfo("sh", "\"" + script + "\" \"" + Path + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            }))
            {
                var error = make.StandardError.ReadToEnd();
                make.WaitForExit();
                if (make.ExitCode != 0) throw new InvalidOperationException("make-db.sh failed: " + error);
            }
        }

        static string RepositoryRoot()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(System.IO.Path.Combine(dir.FullName, "stubs", "SqlServer", "make-db.sh"))) return dir.FullName;
            throw new DirectoryNotFoundException("stubs/SqlServer/make-db.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        public void Dispose()
        {
            try { Directory.Delete(System.IO.Path.GetDirectoryName(Path), true); } catch (IOException) { }
        }
    }
}
