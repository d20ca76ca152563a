using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend.Tests.SqlServer
{
    // The SQL Server stand-in (stubs/SqlServer) on a free loopback port over a folder of databases, stopped at the end;
    // MakeDatabase makes one of them with stubs/SqlServer/make-db.sh (schema.sql + the seeds).
    public sealed class StandInServer : IDisposable
    {
        private readonly Process _server;
        /// <summary>
        /// The port is picked once, when the object is created, and shared by the process
        /// arguments, the readiness probe and Address.
        /// </summary>
        public int Port { get; } = FreePort();
        public string Address => "127.0.0.1," + Port;

        public StandInServer(string dataFolder)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStandIn.exe");
            _server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + Port + " --data \"" + dataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Polls up to 200 times, 50 ms apart (about 10 s), and returns on the first successful
            // connection. The loop stops early if the process has exited.
            for (int i = 0; i < 200 && !_server.HasExited; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(50); }
            }
            throw new InvalidOperationException("The SQL Server stand-in did not start on port " + Port + ".");
        }

        public static void MakeDatabase(string path)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "SqlServer", "make-db.sh"))) dir = dir.Parent;
            using (var make = Process.Start(new ProcessStartInfo("sh", "\"" + Path.Combine(dir.FullName, "stubs", "SqlServer", "make-db.sh") + "\" \"" + path + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            }))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot stall
                // the script while this method waits for it.
                var error = make.StandardError.ReadToEnd();
                make.WaitForExit();
                if (make.ExitCode != 0) throw new InvalidOperationException("make-db.sh failed: " + error);
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Killed only while still running, then waited for, so the port and the data folder
            // are released before the caller deletes them.
            if (!_server.HasExited) _server.Kill();
            _server.WaitForExit();
        }
    }
}
