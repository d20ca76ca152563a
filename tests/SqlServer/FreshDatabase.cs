using System;
using System.IO;

namespace Backend.Tests.SqlServer
{
    // A fresh stand-in database WebBuss (make-db.sh) served by its own stand-in server; both gone at the end.
    public sealed class FreshDatabase : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private readonly StandInServer _server;
        public string ConnectionString => "Data Source=" + _server.Address + ";Initial Catalog=WebBuss;User ID=sa;Password=sa";

        public FreshDatabase()
        {
            StandInServer.MakeDatabase(Path.Combine(_dir, "WebBuss.db"));
            _server = new StandInServer(_dir);
        }

        public void Dispose()
        {
            _server.Dispose();
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }
}
