// Stand-in for the installer's SQL Server helpers (SIDBHelper runs statements on the customer's database, SISqlServer
// names the server). Statements run for real on SQL Server through SqlClient (on this machine the SQL Server
// stand-in, stubs/SqlServer, serves it).
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace WebBussSetup
{
    public static class SISqlServer
    {
        public static string ServerName { get; set; } = "";

        /// <summary>The server's version text, e.g. "10.50.1600.1" .</summary>
        public static string GetServerVersion(bool master)
        {
            // The master flag is ignored here: the connection always opens on SIDBHelper's
            // DataBaseName, so it fails while that database does not exist yet, whereas a
            // connection to master opens on any SQL Server instance; the version text itself
            // belongs to the instance, whichever database is connected.
            using (DbConnection conn = SIDBHelper.Open())
            {
                return conn.ServerVersion;
            }
        }
    }

    public static class SIDBHelper
    {
        public static string Server { get; set; } = "";
        public static string DataBaseName { get; set; } = "";
        public static string UserName { get; set; } = "";
        public static string Password { get; set; } = "";

        internal static DbConnection Open()
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b["Data Source"] = Server;
            b["Initial Catalog"] = DataBaseName;
            b["User ID"] = UserName;
            b["Password"] = Password;
            string cs = b.ConnectionString;
            DbConnection conn = new SqlConnection(cs);
            conn.Open();
            return conn;
        }

        public static bool TestConnect()
        {
            try
            {
                using (Open())
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                SILogger.WriteLog("连接数据库失败：" + ex.Message);
                return false;
            }
        }

        /// <summary>Runs every statement in one transaction; any error rolls all back and is thrown.</summary>
        public static int ExecuteSqlTran(List<string> sqls)
        {
            using (DbConnection conn = Open())
            using (DbTransaction tran = conn.BeginTransaction())
            {
                int rows = 0;
                foreach (string sql in sqls)
                {
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.Transaction = tran;
                        cmd.CommandText = sql;
                        rows += cmd.ExecuteNonQuery();
                    }
                }
                tran.Commit();
                return rows;
            }
        }

        public static int ExecuteSql(string sql)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataTable GetData(string sql)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                DataTable table = new DataTable();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }

        public static bool Exists(string sql)
        {
            object value = GetSingle(sql);
            int count;
            return value != null && value != System.DBNull.Value && (!int.TryParse(value.ToString(), out count) || count > 0);
        }

        public static object GetSingle(string sql)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
        }
    }
}
