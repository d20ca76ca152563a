/*
 * Checks the report parameter model without a database. Request turns JSON rule text into a
 * ReportQueryModel, SHParameterModel builds the stored procedure parameters from it, and
 * Parameters flattens them into a name-to-value map for the asserts. For GetTableData, the
 * Procedures class stands in for the database helper. It answers each ExecuteQueryAsDataTable call
 * with the next queued table and records that call's parameters, so a test can check the result as
 * well as the order and content of the calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using AlvaTo;
using AlvaTo.Models.BaseData;
using EVMETOR.Core.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Areas.ReportSys
{
    /// <summary>
    /// The rules the report jobs rest on, through the report parameter model the services use
    /// (SHParameterModel): advanced filter rules merged into @as_where, the page parameters of each call,
    /// and the totals row built from the procedure's first (totals) answer.
    /// </summary>
    public class ReportRuleTests
    {
        /// <summary>
        /// Json.NET parses the rule text and accepts the unquoted names and single quotes the cases
        /// use. Page 3 of 25 rows lets the paging cases tell the request's own page from the values
        /// the model substitutes.
        /// </summary>
        private static ReportQueryModel Request(string rules, int page = 3, int rows = 25) =>
            new ReportQueryModel { Rules = JsonConvert.DeserializeObject<IList<CondictionRule>>(rules), PageIndex = page, PageSize = rows };

        /// <summary>
        /// ToDictionary throws on a repeated parameter name, so a model that added the same
        /// parameter twice fails here rather than passing on one of them.
        /// </summary>
        private static Dictionary<string, object> Parameters(SHParameterModel model) =>
            model.GetParameters().ToDictionary(p => p.ParameterName, p => p.Value);

        /// <summary>
        /// A rule without Group (a page field) adds nothing. A group -9999 rule becomes a
        /// parenthesised comparison with a quoted value, single quotes doubled (O'Neil gives
        /// O''Neil). bw gives like 'v%', li like '%v%', ni not like '%v%'. Rules of one Index share
        /// parentheses joined by their Connector; a rule with a new Index opens a new group joined
        /// by its own Connector, and a page field between them is skipped.
        /// </summary>
        [Theory]
        [InlineData("[{Field:'BranchNo',Value:'001',Operator:'eq'}]", "")]
        [InlineData("[{Field:'branch_no',Value:'001',Operator:'eq',Group:-9999,Index:1}]", "(branch_no = '001' )")]
        [InlineData("[{Field:'item_name',Value:\"O'Neil\",Operator:'li',Group:-9999,Index:1}]", "(item_name like '%O''Neil%' )")]
        [InlineData("[{Field:'item_no',Value:'69',Operator:'bw',Group:-9999,Index:1},{Field:'item_name',Value:'盒',Operator:'ni',Group:-9999,Index:1,Connector:'or'}]",
                    "(item_no like '69%' or item_name not like '%盒%' )")]
        [InlineData("[{Field:'pos_amt',Value:'100',Operator:'ge',Group:-9999,Index:1},{Field:'BranchNo',Value:'001',Operator:'eq'},{Field:'pos_qty',Value:'5',Operator:'lt',Group:-9999,Index:2,Connector:'and'}]",
                    "(pos_amt >= '100' ) and (pos_qty < '5' )")]
        public void AdvancedRulesAreMergedIntoAsWhere(string rules, string asWhere)
        {
            // Only @as_where is read here; 1001 is the operator id handed to the model.
            Assert.Equal(asWhere, Parameters(new SHParameterModel(Request(rules), "1001"))["@as_where"]);
        }

        /// <summary>
        /// pageId is an object, so its type counts too. The totals call sends the string "0" with
        /// int.MaxValue rows; a detail call keeps the request's int page 3 and 25 rows.
        /// EnablePagination 0 keeps page 3 but lifts the row count to int.MaxValue, and the paged
        /// chart call sends the string "1". Assert.Equal on objects fails an int 0 against "0".
        /// </summary>
        [Theory]
        [InlineData(CommonEnum.ReportFlag.Total, CommonEnum.ReportType.Table, null, "0", int.MaxValue)]
        [InlineData(CommonEnum.ReportFlag.Detaile, CommonEnum.ReportType.Table, null, 3, 25)]
        [InlineData(CommonEnum.ReportFlag.Detaile, CommonEnum.ReportType.Table, "0", 3, int.MaxValue)]
        [InlineData(CommonEnum.ReportFlag.分页, CommonEnum.ReportType.图形, null, "1", int.MaxValue)]
        public void EachCallTakesItsPage(CommonEnum.ReportFlag flag, CommonEnum.ReportType type, string enablePagination, object pageId, int pageCount)
        {
            // Without the field the rule list is empty; otherwise it holds one page field,
            // EnablePagination, with the given value.
            var rules = enablePagination == null ? "[]" : "[{Field:'EnablePagination',Value:'" + enablePagination + "'}]";
            var parameters = Parameters(new SHParameterModel(Request(rules), "1001", flag, type));
            Assert.Equal(pageId, parameters["@page_id"]);
            Assert.Equal(pageCount, parameters["@page_count"]);
            // Every call also carries the operator id passed to the constructor.
            Assert.Equal("1001", parameters["@oper_id"]);
        }

        [Fact]
        public void TotalsRowComesFromTheFirstAnswerAndThePageFromTheSecond()
        {
            // The totals answer is one row: its flow_count (42) becomes the record count, its
            // amounts become the footer, and its empty branch_name is where the label goes.
            var totals = Table(new object[] { 42, "", 1234.5m });
            var page = Table(new object[] { 42, "一号门店", 1000m }, new object[] { 42, "二号门店", 234.5m });
            // The queue answers in order: the first procedure call gets totals and the second gets
            // page.
            var procedures = new Procedures(totals, page);
            // ProName names the procedure; the Year field is a page field only and does not touch
            // the paging parameters checked below.
            var model = new SHParameterModel(Request("[{Field:'Year',Value:'2019'}]"), "1001") { ProName = "pr_rpt_annual_business" };

            // branch_name is the column that receives the footer label.
            var response = model.GetTableData(procedures, "branch_name");

            Assert.Equal(42, response.total);
            // The second answer is passed through as the rows object itself.
            Assert.Same(page, response.rows);
            // The footer is an array holding one JObject built from the totals row.
            var footer = (JObject)((object[])response.footer)[0];
            Assert.Equal("合计：", (string)footer["branch_name"]);
            Assert.Equal(1234.5m, (decimal)footer["pos_amt"]);
            // Two calls are made, in order: the totals call with page "0" and int.MaxValue rows,
            // then the page call with the request's page 3 and 25 rows.
            Assert.Equal(new object[] { "0", 3 }, procedures.Calls.Select(c => c["@page_id"]));
            Assert.Equal(new object[] { int.MaxValue, 25 }, procedures.Calls.Select(c => c["@page_count"]));

            // no totals row: the page is not asked for
            var none = new Procedures(Table());
            // With an empty totals table the total is 0. The queue holds a single table, so a
            // second call would also throw when dequeuing.
            Assert.Equal(0, new SHParameterModel(Request("[]"), "1001") { ProName = "p" }.GetTableData(none, "branch_name").total);
            // Only the totals call was made.
            Assert.Single(none.Calls);
        }

        /// <summary>
        /// Each row array must give flow_count, branch_name and pos_amt in that order, since
        /// DataRowCollection.Add fills columns by position.
        /// </summary>
        private static DataTable Table(params object[][] rows)
        {
            var table = new DataTable();
            table.Columns.Add("flow_count", typeof(int));
            table.Columns.Add("branch_name", typeof(string));
            table.Columns.Add("pos_amt", typeof(decimal));
            foreach (var r in rows) table.Rows.Add(r);
            return table;
        }

        /// <summary>Answers the stored procedure calls with the given tables in turn and keeps each call's parameters.</summary>
        private sealed class Procedures : IDatabaseHelper
        {
            private readonly Queue<DataTable> _answers;
            /// <summary>
            /// Holds one name-to-value map per call, in call order, for the tests to inspect.
            /// </summary>
            public readonly List<Dictionary<string, object>> Calls = new List<Dictionary<string, object>>();

            public Procedures(params DataTable[] answers) { _answers = new Queue<DataTable>(answers); }

            public DataTable ExecuteQueryAsDataTable(string cmdText, CommandType cmdType, params DbParameter[] paras)
            {
                // Only stored procedure calls are expected; a plain text command fails the test
                // here.
                Assert.Equal(CommandType.StoredProcedure, cmdType);
                Calls.Add(paras.ToDictionary(p => p.ParameterName, p => p.Value));
                // Dequeue throws InvalidOperationException once the answers run out, so an
                // unexpected extra call fails the test.
                return _answers.Dequeue();
            }

            /// <summary>
            /// Every other member throws, so any use of them by the model under test fails.
            /// </summary>
            public string ConnectionString => throw new NotSupportedException();
            public DbTransaction BeginTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();
            public int ExecuteNonQuery(string cmdText, CommandType cmdType, params DbParameter[] paras) => throw new NotSupportedException();
            public bool ExecuteNonQuery(IDictionary<string, DbParameter[]> commands, int commandTimeout) => throw new NotSupportedException();
            public bool ExecuteNonQuery(IList<SqlCommandModel> commands) => throw new NotSupportedException();
            public DataSet ExecuteQueryAsDataSet(string cmdText, CommandType cmdType, params DbParameter[] paras) => throw new NotSupportedException();
            public IList<T> ExecuteQueryAsList<T>(string cmdText, CommandType cmdType, params DbParameter[] paras) => throw new NotSupportedException();
            public object ExecuteQueryAsSingle(string cmdText, CommandType cmdType, params DbParameter[] paras) => throw new NotSupportedException();
            public IList<T> GetPagedData<T>(string cmdText, CommandType cmdType, out int recordCount, params DbParameter[] paras) => throw new NotSupportedException();
            public DbParameter[] GetParametersFromEntity(object entity, string cmdText) => throw new NotSupportedException();
        }
    }
}
