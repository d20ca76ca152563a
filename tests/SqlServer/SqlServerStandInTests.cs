using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using SqlServerStandIn;
using Xunit;

namespace Backend.Tests.SqlServer
{
    // The SQL Server stand-in as the project's code drives it: T-SQL text with SqlParameters on a
    // connection from StandIn.CreateConnection, on a fresh database made by make-db.sh.
    public class SqlServerStandInTests : IClassFixture<FreshDatabase>
    {
        private readonly FreshDatabase _db;

        public SqlServerStandInTests(FreshDatabase db)
        {
            _db = db;
        }

        private DbConnection Open()
        {
            var connection = StandIn.CreateConnection(_db.ConnectionString);
            connection.Open();
            return connection;
        }

        private object Scalar(string sql)
        {
            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        [Theory]
        [InlineData("Data Source=/srv/App_Data/WebBuss.db;Initial Catalog=WebBuss;User ID=u;Password=p", true)]
        [InlineData("Server=/srv/App_Data/WebBuss.DB", true)]
        [InlineData("Data Source=.;Initial Catalog=WebBuss;Integrated Security=true", false)]
        public void OnlyConnectionStringsNamingADbFileAreServed(string connectionString, bool handled)
        {
            Assert.Equal(handled, StandIn.Handles(connectionString));
        }

        [Fact]
        public void PagedQueryGivesThePageThenTheCount()
        {
            // The shape of the list services' paged SQL: one command, rows then count.
            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = @"select * from (
                        select ROW_NUMBER() OVER(ORDER BY a.supcust_no) AS nums, RTRIM(a.supcust_no) AS supcust_no, isnull(a.sup_name, '') AS sup_name
                        from dbo.t_bd_supcust_info a where a.supcust_flag like @flag) t
                    where nums between @begin and @end;
                    select count(*) from dbo.t_bd_supcust_info where supcust_flag like @flag";
                command.Parameters.AddRange(new[]
                {
                    new SqlParameter("@flag", "%") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                    new SqlParameter("@begin", 2) { SqlDbType = SqlDbType.Int },
                    new SqlParameter("@end", 2) { SqlDbType = SqlDbType.Int }
                });
                using (var reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(Scalar("select supcust_no from t_bd_supcust_info order by supcust_no limit 1 offset 1"), reader["supcust_no"]);
                    Assert.False(reader.Read());
                    Assert.True(reader.NextResult());
                    Assert.True(reader.Read());
                    Assert.Equal(Convert.ToInt64(Scalar("select count(*) from t_bd_supcust_info")), Convert.ToInt64(reader.GetValue(0)));
                    Assert.False(reader.NextResult());
                }
            }
        }

        [Theory]
        [InlineData("select isnull(null, 'x')", "x")]
        [InlineData("select left('abcdef', 2)", "ab")]
        [InlineData("select RIGHT(sys_var_value,8) from t_sys_system where sys_var_id like '%DataBase_Version%'", "20190417")]
        [InlineData("select len('ab  ')", "2")]
        [InlineData("select charindex('C', 'abcd')", "3")]
        [InlineData("select top 1 sys_var_id from dbo.t_sys_system where sys_var_id in ('MoneyMask', 'NumberMask') order by sys_var_id desc", "NumberMask")]
        [InlineData("select count(*) from t_bd_branch_info where branch_no = (select top 1 branch_no from t_bd_branch_info order by branch_no desc)", "1")]
        [InlineData("select convert(char(10), dateadd(day, -DATEPART ( weekday, '2024-05-15'), '2024-05-15'), 121)", "2024-05-11")]
        [InlineData("select DATEDIFF(month, '2024-01-31', '2024-03-01')", "2")]
        [InlineData("select CONVERT(VARCHAR(20), '2024-05-01 10:11:12.123', 120)", "2024-05-01 10:11:12")]
        [InlineData("select convert(INT, '12') + 1", "13")]
        [InlineData("select x from (select x = '会员卡[' + sup_name + ']' from t_bd_supcust_info where supcust_no = 'S001') t", "会员卡[示例供应商]")]
        public void TSqlFunctionsAndRewrittenForms(string sql, string expected)
        {
            Assert.Equal(expected, Convert.ToString(Scalar(sql)));
        }

        [Fact]
        public void TransactionCommandRunsIfElseWithSqlParameters()
        {
            // As SysParameterService.UpdateLogo and the column-setting services use the helper's transaction.
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                var command = transaction.Connection.CreateCommand();
                command.Transaction = transaction;
                command.CommandType = CommandType.Text;
                command.CommandText = @"IF EXISTS(SELECT 1 FROM t_sys_system WHERE sys_var_id = @id)
                                             UPDATE dbo.t_sys_system SET sys_var_value=@value WHERE sys_var_id=@id
                                        ELSE
                                             INSERT INTO dbo.t_sys_system(sys_var_id ,sys_var_value ,sys_var_name) VALUES (@id,@value,@name)";
                foreach (var value in new[] { "first", "second" })
                {
                    command.Parameters.Clear();
                    command.Parameters.AddRange(new[]
                    {
                        new SqlParameter("@id", "iss_web_name") { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@value", value) { SqlDbType = SqlDbType.VarChar, Size = 80 },
                        new SqlParameter("@name", "BS自定义系统名称") { SqlDbType = SqlDbType.VarChar, Size = 40 }
                    });
                    Assert.Equal(1, command.ExecuteNonQuery());
                }
                // DELETE/INSERT without FROM/INTO; a string is cut to the parameter's Size; a date is stored as text
                command.CommandText = "delete t_web_cutgoods_read where read_use = @use; insert t_web_cutgoods_read (read_sheet, read_use, read_date) values (@sheet, @use, @date)";
                command.Parameters.Clear();
                command.Parameters.AddRange(new[]
                {
                    new SqlParameter("@sheet", "CG0000000001-and-more") { SqlDbType = SqlDbType.VarChar, Size = 12 },
                    new SqlParameter("@use", "S001") { SqlDbType = SqlDbType.VarChar, Size = 30 },
                    new SqlParameter("@date", new DateTime(2024, 5, 1, 8, 9, 10, 11)) { SqlDbType = SqlDbType.DateTime }
                });
                command.ExecuteNonQuery();
                transaction.Commit();
            }

            Assert.Equal("second", Scalar("select sys_var_value from t_sys_system where sys_var_id = 'iss_web_name'"));
            Assert.Equal("CG0000000001|2024-05-01 08:09:10.011", Scalar("select read_sheet || '|' || read_date from t_web_cutgoods_read where read_use = 'S001'"));
        }

        [Fact]
        public void StoredProceduresAndTempTablesAreNotRun()
        {
            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "pr_getsheetno";
                command.CommandType = CommandType.StoredProcedure;
                var refused = Assert.Throws<NotSupportedException>(() => command.ExecuteNonQuery());
                Assert.Contains("pr_getsheetno", refused.Message);

                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT 1 AS n INTO ##temp_1";
                Assert.ThrowsAny<DbException>(() => command.ExecuteNonQuery());   // SQLite's own error
            }
        }
    }
}
