// Stand-in for SQL Server: the entry point MsSqlHelper calls for every connection string.
// A connection string whose Data Source (or Server) names a file ending in .db is served by a SQLite file
// through Mono.Data.Sqlite; the T-SQL the project sends is rewritten only where SQLite cannot parse it (TSqlBatch.cs, TSqlRewriter.cs).
using System;
using System.Data.Common;
using System.IO;

namespace SqlServerStandIn
{
    public static class StandIn
    {
        /// <summary>True when the connection string's Data Source / Server names a SQLite file (*.db).</summary>
        public static bool Handles(string connectionString)
        {
            return DataSourceFile(connectionString) != null;
        }

        /// <summary>A closed connection on the SQLite file named by the connection string.</summary>
        public static DbConnection CreateConnection(string connectionString)
        {
            var file = DataSourceFile(connectionString);
            if (file == null)
                throw new ArgumentException("The connection string does not name a SQLite file (Data Source=....db).", nameof(connectionString));
            // |DataDirectory| as SqlClient's AttachDbFilename takes it (ASP.NET sets it to App_Data);
            // a relative name is taken from the application's base directory, not the working directory
            if (file.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
            {
                var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                file = Path.Combine(dataDirectory, file.Substring("|DataDirectory|".Length).TrimStart('\\', '/'));
            }
            else if (!Path.IsPathRooted(file))
            {
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            }
            return new StandInConnection(file);
        }

        internal static string DataSourceFile(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString)) return null;
            var builder = new DbConnectionStringBuilder();
            try { builder.ConnectionString = connectionString; }
            catch (ArgumentException) { return null; }
            foreach (var key in new[] { "Data Source", "DataSource", "Server" })
            {
                if (builder.TryGetValue(key, out var value))
                {
                    var s = Convert.ToString(value)?.Trim();
                    if (!string.IsNullOrEmpty(s) && s.EndsWith(".db", StringComparison.OrdinalIgnoreCase))
                        return s;
                }
            }
            return null;
        }
    }
}
