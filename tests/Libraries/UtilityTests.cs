using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using AlvaTo.Utils;
using EVMETOR.Core.Data;
using MimeLio;
using Xunit;

namespace Backend.Tests.Libraries
{
    // What every list query rests on: the LIKE pattern of a search field, and the paging of its
    // ROW_NUMBER select through StringToPagedDataSql and GetPagedDataTable (the rows numbered
    // @begin..@end come back with the total row count).
    public class UtilityTests
    {
        [Theory]
        [InlineData(null, "%")]
        [InlineData("  ", "%")]
        [InlineData(" 001 ", "001%")]
        public void LikeQueryDefaultMatchesAllOrByPrefix(string value, string pattern)
        {
            Assert.Equal(pattern, value.LikeQueryDefault());
        }

        [Fact]
        public void PagedSqlReturnsTheRequestedRowsAndTheTotal()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            File.WriteAllBytes(file, new byte[0]);
            try
            {
                IDatabaseHelper helper = new MsSqlHelper("Data Source=" + file);
                helper.ExecuteNonQuery("CREATE TABLE t_bd_item_info (item_no varchar(20))", CommandType.Text);
                foreach (var no in new[] { "05", "01", "04", "02", "03" })
                {
                    helper.ExecuteNonQuery("INSERT INTO t_bd_item_info (item_no) VALUES (@item_no)", CommandType.Text, new SqlParameter("@item_no", no));
                }
                var sql = "SELECT ROW_NUMBER() OVER(ORDER BY item_no) AS nums, item_no FROM t_bd_item_info WHERE item_no LIKE @item_no"
                    .StringToPagedDataSql();
                var paras = new[] { new SqlParameter("@item_no", "0".LikeQueryDefault()), new SqlParameter("@begin", 3), new SqlParameter("@end", 4) };

                int total;
                var page = helper.GetPagedDataTable(sql, CommandType.Text, out total, paras.CreateParameter());

                Assert.Equal(5, total);
                Assert.Equal(new[] { "03", "04" }, page.Rows.Cast<DataRow>().Select(r => r["item_no"].ToString()));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
