using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using AlvaTo.Utils;
using EVMETOR.Core.Data;
using MimeLio;
using Backend.Tests.SqlServer;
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
            // Null or blank input gives "%", which matches all rows. Other input is trimmed and
            // gets a trailing "%", so " 001 " becomes "001%".
            Assert.Equal(pattern, value.LikeQueryDefault());
        }

        [Fact]
        public void PagedSqlReturnsTheRequestedRowsAndTheTotal()
        {
            using (var db = new FreshDatabase())
            {
                IDatabaseHelper helper = new MsSqlHelper(db.ConnectionString);
                helper.ExecuteNonQuery("CREATE TABLE t_paged_item (item_no varchar(20))", CommandType.Text);
                // The rows go in out of order, so the page can only match if the ROW_NUMBER
                // ordering is applied.
                foreach (var no in new[] { "05", "01", "04", "02", "03" })
                {
                    helper.ExecuteNonQuery("INSERT INTO t_paged_item (item_no) VALUES (@item_no)", CommandType.Text, new SqlParameter("@item_no", no));
                }
                var sql = "SELECT ROW_NUMBER() OVER(ORDER BY item_no) AS nums, item_no FROM t_paged_item WHERE item_no LIKE @item_no"
                    .StringToPagedDataSql();
                // "0" becomes "0%", which matches all five rows. @begin 3 and @end 4 pick the
                // third and fourth numbers in item_no order.
                var paras = new[] { new SqlParameter("@item_no", "0".LikeQueryDefault()), new SqlParameter("@begin", 3), new SqlParameter("@end", 4) };

                int total;
                var page = helper.GetPagedDataTable(sql, CommandType.Text, out total, paras.CreateParameter());

                // The total counts every matching row (5), not only the two rows on the page.
                Assert.Equal(5, total);
                Assert.Equal(new[] { "03", "04" }, page.Rows.Cast<DataRow>().Select(r => r["item_no"].ToString()));
            }
        }
    }
}
