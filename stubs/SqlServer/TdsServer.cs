// Stand-in for SQL Server: the server side of SQL Server's protocol (TDS 7.4) as System.Data.SqlClient uses it,
// without TLS (PRELOGIN answers encryption "not supported"). Each client connection is one Session on the SQLite
// file <data folder>/<Initial Catalog>.db. Requests taken: SQL batch, RPC (sp_executesql and stored procedures by
// name, Procedures.cs), transaction manager (begin, commit, rollback), attention, and the reset-connection flag
// of pooled connections. Errors go back as ERROR tokens with SQL Server's numbers and messages.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class TdsServer
    {
        readonly TcpListener _listener;
        readonly string _dataFolder;

        public TdsServer(int port, string dataFolder)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _dataFolder = Path.GetFullPath(dataFolder);
        }

        public void Run()
        {
            _listener.Start();
            Console.WriteLine("SQL Server stand-in: 127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + ", databases in " + _dataFolder);
            while (true)
            {
                var client = _listener.AcceptTcpClient();
                new Thread(() => new TdsConnection(client, _dataFolder).Serve()) { IsBackground = true }.Start();
            }
        }
    }

    internal sealed class TdsConnection
    {
        const byte SqlBatch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
        const ushort DoneMore = 0x1, DoneError = 0x2, DoneInTransaction = 0x4, DoneCount = 0x10, DoneAttention = 0x20;
        const ushort CurCmdSelect = 0xC1, CurCmdInsert = 0xC3, CurCmdDelete = 0xC4, CurCmdUpdate = 0xC5;
        /// <summary>
        /// Replies are always cut into 4096-byte packets, and the packet size the client asks for
        /// in LOGIN7 is not read; SQL Server agrees on the size the client requests.
        /// </summary>
        const int PacketSize = 4096;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly TcpClient _client;
        readonly Stream _stream;
        readonly string _dataFolder;
        readonly MemoryStream _out = new MemoryStream();
        Session _session;
        string _database;
        byte _packetId;
        long _transactionId;

        public TdsConnection(TcpClient client, string dataFolder)
        {
            _client = client;
            _stream = client.GetStream();
            _dataFolder = dataFolder;
        }

        public void Serve()
        {
            try
            {
                while (ReadMessage(out var type, out var status, out var body))
                {
                    try
                    {
                        if ((status & 0x18) != 0 && _session != null) _session.Reset((status & 0x10) != 0);
                        Handle(type, body);
                    }
                    catch (SqlError e)
                    {
                        Error(e.Number, e.Class, e.Message);
                        Done(0xFD, DoneError, 0, 0);
                    }
                    Flush();
                    if (_session == null && type == Login7) break;
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                _session?.Dispose();
                _client.Close();
            }
        }

        void Handle(byte type, byte[] body)
        {
            switch (type)
            {
                case PreLogin: AnswerPreLogin(); break;
                case Login7: Login(body); break;
                // Attention is only acknowledged and nothing is cancelled, because each request
                // here is answered in full before the next message is read; SQL Server stops the
                // running batch.
                case Attention: Done(0xFD, DoneAttention, 0, 0); break;
                case SqlBatch:
                    {
                        int start = BitConverter.ToInt32(body, 0);   // ALL_HEADERS
                        Statements(Run(() => _session.Execute(Encoding.Unicode.GetString(body, start, body.Length - start), null)), 0xFD, true);
                        break;
                    }
                case Rpc: RemoteProcedureCall(new TdsReader(body)); break;
                case TransactionManager: ManageTransaction(new TdsReader(body)); break;
                default: throw new SqlError(4002, "The incoming tabular data stream (TDS) protocol stream is incorrect. The stream ended unexpectedly.", 20);
            }
        }

        // ---- login ----

        void AnswerPreLogin()
        {
            // options VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS; each token, offset, length
            byte[][] values =
            {
                new byte[] { 10, 50, 0x06, 0x40, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 }
            };
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                _out.WriteByte((byte)i);
                _out.WriteByte((byte)(offset >> 8)); _out.WriteByte((byte)offset);
                _out.WriteByte(0); _out.WriteByte((byte)values[i].Length);
                offset += values[i].Length;
            }
            _out.WriteByte(0xFF);
            foreach (var v in values) _out.Write(v, 0, v.Length);
        }

        void Login(byte[] body)
        {
            string Field(int at) => Encoding.Unicode.GetString(body, BitConverter.ToUInt16(body, at), BitConverter.ToUInt16(body, at + 2) * 2);
            // Only the database name is taken from LOGIN7, and the user name and password are
            // never checked; SQL Server rejects a wrong login with error 18456.
            _database = Field(68);
            // An empty catalog always means master here, whereas SQL Server opens the login's
            // default database.
            if (_database.Length == 0) _database = "master";
            var file = Path.Combine(_dataFolder, _database + ".db");
            if (!File.Exists(file))
            {
                Error(4060, 11, "Cannot open database \"" + _database + "\" requested by the login. The login failed.");
                Error(18456, 14, "Login failed for user '" + Field(40) + "'.");
                Done(0xFD, DoneError, 0, 0);
                return;
            }
            _session = new Session(file);
            EnvChange(1, Unicode(_database), Unicode("master"));
            EnvChange(7, ColumnType.Collation, new byte[0]);
            EnvChange(4, Unicode(PacketSize.ToString(Inv)), Unicode(PacketSize.ToString(Inv)));
            var name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
            _out.WriteByte(0xAD);
            UShort(1 + 4 + 1 + name.Length + 4);
            _out.WriteByte(1);
            _out.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }, 0, 4);   // TDS 7.4, high byte first
            _out.WriteByte((byte)(name.Length / 2));
            _out.Write(name, 0, name.Length);
            _out.Write(new byte[] { 10, 50, 0x06, 0x40 }, 0, 4);        // 10.50.1600
            Done(0xFD, 0, 0, 0);
        }

        static byte[] Unicode(string s) => Encoding.Unicode.GetBytes(s);

        void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            bool chars = type == 1 || type == 4;    // B_VARCHAR (length in characters) or B_VARBYTE
            _out.WriteByte(0xE3);
            UShort(3 + newValue.Length + oldValue.Length);
            _out.WriteByte(type);
            _out.WriteByte((byte)(chars ? newValue.Length / 2 : newValue.Length));
            _out.Write(newValue, 0, newValue.Length);
            _out.WriteByte((byte)(chars ? oldValue.Length / 2 : oldValue.Length));
            _out.Write(oldValue, 0, oldValue.Length);
        }

        // ---- requests ----

        List<StatementResult> Run(Func<List<StatementResult>> run)
        {
            if (_session == null) throw new SqlError(18456, "Login failed.", 14);
            try { return run(); }
            catch (SqliteException e) { throw Translate(e); }
            catch (FormatException e) { throw new SqlError(8114, "Error converting data type: " + e.Message); }
            catch (InvalidCastException e) { throw new SqlError(8114, "Error converting data type: " + e.Message); }
            catch (OverflowException e) { throw new SqlError(8115, "Arithmetic overflow error: " + e.Message); }
            catch (InvalidOperationException e) { throw new SqlError(50000, e.Message); }
        }

        /// <summary>SQLite's message as SQL Server words the same fault.</summary>
        static SqlError Translate(SqliteException e)
        {
            var message = e.Message.Split('\n').Last().Trim();
            string After(string prefix) => message.Substring(message.IndexOf(prefix, StringComparison.Ordinal) + prefix.Length).Trim();
            if (message.Contains("no such table:")) return new SqlError(208, "Invalid object name '" + After("no such table:") + "'.");
            if (message.Contains("no such column:")) return new SqlError(207, "Invalid column name '" + After("no such column:") + "'.");
            if (message.Contains("no such function:")) return new SqlError(195, "'" + After("no such function:") + "' is not a recognized built-in function name.", 15);
            if (message.Contains("syntax error")) return new SqlError(102, "Incorrect syntax near '" + message.Split('"').Skip(1).FirstOrDefault() + "'.", 15);
            if (message.Contains("UNIQUE constraint failed:"))
            {
                var table = After("UNIQUE constraint failed:").Split('.')[0];
                // Every UNIQUE failure is reported as a primary key named PK_<table>. SQL Server
                // names the constraint that actually failed and gives 2601 for a unique index.
                return new SqlError(2627, "Violation of PRIMARY KEY constraint 'PK_" + table + "'. Cannot insert duplicate key in object 'dbo." + table + "'. The statement has been terminated.", 14);
            }
            if (message.Contains("NOT NULL constraint failed:"))
            {
                var column = After("NOT NULL constraint failed:").Split('.');
                return new SqlError(515, "Cannot insert the value NULL into column '" + column.Last() + "', table '" + column[0] + "'; column does not allow nulls. INSERT fails. The statement has been terminated.");
            }
            if (message.Contains("locked") || message.Contains("busy")) return new SqlError(1222, "Lock request time out period exceeded.");
            return new SqlError(50000, message);
        }

        void RemoteProcedureCall(TdsReader r)
        {
            r.SkipAllHeaders();
            int nameLength = r.UShort();
            string name = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "sp_" + nameLength) : r.Chars(nameLength);
            // Option flags such as no-metadata are read and ignored, whereas SQL Server honours
            // them.
            r.UShort();   // option flags
            var parameters = new List<SqlParameter>();
            while (!r.End) parameters.Add(r.Parameter());

            int returnStatus = 0;
            List<StatementResult> results;
            if (string.Equals(name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var sql = Convert.ToString(parameters[0].Value, Inv);
                var unsent = parameters.Skip(2).FirstOrDefault(p => p.Value == null);
                if (unsent != null)
                    throw new SqlError(8178, "The parameterized query '(" + parameters[1].Value + ")" + sql + "' expects the parameter '" + unsent.ParameterName + "', which was not supplied.");
                results = Run(() => _session.Execute(sql, parameters.Skip(2).Cast<DbParameter>().ToList()));
            }
            else
            {
                var procedureResults = new List<StatementResult>();
                try
                {
                    results = Run(() => Procedures.TryRun(_session, name, parameters, procedureResults, out returnStatus)
                        ? procedureResults
                        : throw new SqlError(2812, "Could not find stored procedure '" + name + "'."));
                }
                catch (SqlError e)
                {
                    // the server's console names the call a procedure failed on, with the values it was sent
                    Console.WriteLine("Msg " + e.Number + ": " + e.Message + " Call: " + name + string.Concat(parameters.Select(p => " " + p.ParameterName + "="
                        + (p.Value == null || p.Value is DBNull ? "NULL" : "'" + Convert.ToString(p.Value is DateTime d ? TSqlFunctions.FormatDate(d) : p.Value, Inv).Replace("'", "''") + "'"))));
                    throw;
                }
            }
            Statements(results, 0xFF, false);
            _out.WriteByte(0x79);
            Int(returnStatus);
            for (int i = 0; i < parameters.Count; i++)
            {
                var p = parameters[i];
                if (p.Direction != ParameterDirection.InputOutput) continue;
                // The output parameter's type comes from its value, not from the type the client
                // declared for it, so it can come back as a different TDS type than SQL Server
                // would send.
                var column = ColumnType.Of(null, new[] { p.Value });
                _out.WriteByte(0xAC);
                UShort(i);
                BVarChar(p.ParameterName);
                _out.WriteByte(1);
                Int(0);
                UShort(1);
                column.WriteTypeInfo(_out);
                column.WriteValue(_out, p.Value);
            }
            Done(0xFE, InTransaction, 0, 0);
        }

        ushort InTransaction => _session != null && _session.InTransaction ? DoneInTransaction : (ushort)0;

        void ManageTransaction(TdsReader r)
        {
            r.SkipAllHeaders();
            int request = r.UShort();
            var descriptor = BitConverter.GetBytes(_transactionId);
            switch (request)
            {
                case 5:
                    // The isolation level and transaction name that follow a begin request are not
                    // read, so the isolation level is not applied as SQL Server applies it.
                    Run(() => { _session.Begin(); return null; });
                    descriptor = BitConverter.GetBytes(++_transactionId);
                    EnvChange(8, descriptor, new byte[0]);
                    break;
                case 7:
                    Run(() => { _session.Commit(); return null; });
                    EnvChange(9, new byte[0], descriptor);
                    break;
                case 8:
                    Run(() => { _session.Rollback(); return null; });
                    EnvChange(10, new byte[0], descriptor);
                    break;
                default:
                    // Save-point and distributed-transaction requests are refused here, though SQL
                    // Server supports them.
                    throw new SqlError(8509, "The transaction manager request " + request + " is not supported.");
            }
            Done(0xFD, InTransaction, 0, 0);
        }

        /// <summary>Each statement's result set (COLMETADATA, ROW...) and its DONE (token: DONE for a batch, DONEINPROC in a procedure).</summary>
        void Statements(List<StatementResult> results, byte token, bool last)
        {
            for (int i = 0; i < results.Count; i++)
            {
                var result = results[i];
                ushort status = (ushort)(InTransaction | (last && i == results.Count - 1 ? 0 : DoneMore));
                if (result.Rows != null)
                {
                    WriteRows(result.Rows);
                    Done(token, (ushort)(status | DoneCount), CurCmdSelect, result.Rows.Rows.Count);
                }
                else
                {
                    var cmd = result.Verb == "UPDATE" ? CurCmdUpdate : result.Verb == "DELETE" ? CurCmdDelete : CurCmdInsert;
                    Done(token, (ushort)(status | (result.Count >= 0 ? DoneCount : 0)), cmd, Math.Max(result.Count, 0));
                }
            }
            if (last && results.Count == 0) Done(token, InTransaction, 0, 0);
        }

        void WriteRows(ResultSet set)
        {
            var columns = new ColumnType[set.Names.Length];
            for (int c = 0; c < columns.Length; c++)
                columns[c] = ColumnType.Of(set.DeclaredTypes[c], set.Rows.Select(row => row[c]));
            _out.WriteByte(0x81);
            UShort(columns.Length);
            for (int c = 0; c < columns.Length; c++)
            {
                Int(0);          // user type
                UShort(1);       // nullable
                columns[c].WriteTypeInfo(_out);
                BVarChar(set.Names[c]);
            }
            foreach (var row in set.Rows)
            {
                _out.WriteByte(0xD1);
                for (int c = 0; c < columns.Length; c++) columns[c].WriteValue(_out, row[c]);
            }
        }

        void Error(int number, byte @class, string message)
        {
            var text = Encoding.Unicode.GetBytes(message);
            var server = Encoding.Unicode.GetBytes(Environment.MachineName);
            _out.WriteByte(0xAA);
            UShort(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4);
            Int(number);
            _out.WriteByte(1);
            _out.WriteByte(@class);
            UShort(text.Length / 2);
            _out.Write(text, 0, text.Length);
            _out.WriteByte((byte)(server.Length / 2));
            _out.Write(server, 0, server.Length);
            _out.WriteByte(0);
            Int(1);
        }

        void Done(byte token, ushort status, ushort curCmd, long count)
        {
            _out.WriteByte(token);
            UShort(status);
            UShort(curCmd);
            _out.Write(BitConverter.GetBytes(count), 0, 8);
        }

        void UShort(int v) { _out.WriteByte((byte)v); _out.WriteByte((byte)(v >> 8)); }
        void Int(int v) => _out.Write(BitConverter.GetBytes(v), 0, 4);

        void BVarChar(string s)
        {
            s = s ?? string.Empty;
            _out.WriteByte((byte)s.Length);
            var b = Encoding.Unicode.GetBytes(s);
            _out.Write(b, 0, b.Length);
        }

        // ---- packets ----

        bool ReadMessage(out byte type, out byte status, out byte[] body)
        {
            type = 0;
            status = 0;
            body = null;
            var message = new MemoryStream();
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadFully(header, 8)) return false;
                if (first) { type = header[0]; status = header[1]; first = false; }
                int length = (header[2] << 8) | header[3];
                var data = new byte[length - 8];
                if (!ReadFully(data, data.Length)) return false;
                message.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            body = message.ToArray();
            return true;
        }

        bool ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        void Flush()
        {
            var data = _out.ToArray();
            _out.SetLength(0);
            int offset = 0;
            do
            {
                int chunk = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + chunk >= data.Length;
                var packet = new byte[chunk + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                // Every connection gets the same session id, unlike SQL Server, which gives each
                // connection its own.
                packet[5] = 51;    // session id
                packet[6] = ++_packetId;
                Buffer.BlockCopy(data, offset, packet, 8, chunk);
                _stream.Write(packet, 0, packet.Length);
                offset += chunk;
            } while (offset < data.Length);
        }
    }
}
