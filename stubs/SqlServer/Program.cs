// Stand-in for SQL Server: starts the server (TdsServer.cs).
// Usage: mono SqlServerStandIn.exe [--port N] [--data DIR]
//   --port  the TCP port on 127.0.0.1 (default 1433)
//   --data  the folder of the databases, one SQLite file <Initial Catalog>.db each (default: the working directory)
using System;
using System.Globalization;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 1433;
            string data = Environment.CurrentDirectory;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else if (args[i] == "--data") data = args[i + 1];
                else break;
            }
            if (args.Length % 2 != 0 || Array.Exists(args, a => a.StartsWith("--") && a != "--port" && a != "--data"))
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe [--port N] [--data DIR]");
                return 2;
            }
            new TdsServer(port, data).Run();
            return 0;
        }
    }
}
