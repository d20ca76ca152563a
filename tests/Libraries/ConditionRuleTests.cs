/*
 * Checks how WebRequestModel reads the posted "filter" and "json" fields of the current HTTP
 * request into rules and form values. RulesOf puts a fake request in HttpContext.Current, builds
 * the rules and clears the context again, and every rule test goes through it. The tests cover
 * typed reads of query fields, the behaviour on a null rule list, the SQL text built from filter
 * rows, and the refusal of bad fields or connectors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using AlvaTo.Models;
using EVMETOR.Core.Data;
using Xunit;

namespace Backend.Tests.Libraries
{
    // The grid posts its query fields and filter rows as the "filter" JSON; WebRequestModel turns it
    // into CondictionRules, from which each list query reads its fields (GetQueryCondiction) and
    // its filter text (GetFilterQuery, rules of group -9999). A saved form posts its action in the
    // "json" field.
    public class ConditionRuleTests
    {
        /// <summary>
        /// Wraps the JSON in a fake GetList request, because WebRequestModel reads the request
        /// through HttpContext.Current.
        /// </summary>
        private static IList<CondictionRule> RulesOf(string filterJson)
        {
            // A null filter sends no "filter" parameter at all, rather than an empty one.
            var query = filterJson == null ? "" : "filter=" + HttpUtility.UrlEncode(filterJson);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/Supplier/Business/Order/GetList", query), new HttpResponse(TextWriter.Null));
            try
            {
                return new WebRequestModel().GetCondictionRules();
            }
            finally
            {
                // Cleared in finally, so a failing read cannot leave this request visible to a
                // later test.
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// All three rows are group 0, so they count as query fields and never appear in the filter
        /// text.
        /// </summary>
        private const string QueryFields = @"[
            {""Field"":""sheetNo"",""Operator"":""eq"",""Value"":""PO0001"",""Index"":-1,""Group"":0},
            {""Field"":""top"",""Operator"":""eq"",""Value"":""10"",""Index"":0,""Group"":0},
            {""Field"":""beginDate"",""Operator"":""eq"",""Value"":""2024-03-01"",""Index"":-2,""Group"":0}]";

        [Fact]
        public void QueryFieldsAreReadByNameAndType()
        {
            var rules = RulesOf(QueryFields);

            Assert.Equal("PO0001", rules.GetQueryCondiction<string>("sheetNo"));
            Assert.Equal(10, rules.GetQueryCondiction<int>("top"));
            Assert.Equal(new DateTime(2024, 3, 1), rules.GetQueryCondiction<DateTime>("beginDate"));
            // A field that was not posted reads as null instead of throwing.
            Assert.Null(rules.GetQueryCondiction<string>("EnablePagination"));
            // With the second argument true, the posted "10" reads as 0.
            Assert.Equal(0, rules.GetQueryCondiction<int>("top", true));
        }

        [Fact]
        public void WithoutAFilterThereAreNoRulesAndNoConditions()
        {
            var rules = RulesOf(null);

            // With no filter the list itself is null, and both readers below are called on that
            // null list.
            Assert.Null(rules);
            Assert.Null(rules.GetQueryCondiction<string>("sheetNo"));
            Assert.Equal("", rules.GetFilterQuery());
        }

        [Fact]
        public void FilterRowsBecomeGroupedSqlText()
        {
            var rules = RulesOf(@"[
                {""Field"":""sheetNo"",""Operator"":""eq"",""Value"":""PO0001"",""Index"":-1,""Group"":0},
                {""Field"":""item_no"",""Operator"":""bw"",""Value"":""01"",""Index"":1,""Group"":-9999,""Connector"":""and""},
                {""Field"":""item_name"",""Operator"":""li"",""Value"":""O'Neil"",""Index"":1,""Group"":-9999,""Connector"":""or""},
                {""Field"":""a.memo"",""Operator"":""ni"",""Value"":""x"",""Index"":2,""Group"":-9999,""Connector"":""OR""},
                {""Field"":""sub_amt"",""Operator"":""ge"",""Value"":""5"",""Index"":3,""Group"":-9999,""Connector"":""and""}]");

            Assert.True(rules.IsFilter());
            // Only the group -9999 rows count, and rows with the same Index share a pair of
            // parentheses. Inside a group, each row after the first is joined by its own
            // connector. A later group is joined by its first row's connector, kept as posted
            // ("OR"), and the first row's "and" is dropped. bw gives '01%', li gives '%…%' with
            // the quote doubled, ni gives not like, and ge gives >=.
            Assert.Equal("(item_no like '01%' or item_name like '%O''Neil%' ) OR (a.memo not like '%x%' ) and (sub_amt >= '5' )",
                rules.GetFilterQuery());
        }

        [Fact]
        public void SavedFormCarriesItsActionWhateverItsCase()
        {
            // jsonEntity is itself a JSON string nested in the field, and the action is posted in
            // lower case.
            var json = HttpUtility.UrlEncode(@"{""jsonEntity"":""{\""sheet_no\"":\""PO0001\""}"",""action"":""verify"",""keyid"":""PO0001""}");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/Bills/Business/Checking/Save", "json=" + json), new HttpResponse(TextWriter.Null));
            try
            {
                var request = new WebRequestModel();

                // The lower-case "verify" still maps to FormAction.Verify, and "keyid" fills
                // KeyId.
                Assert.Equal(FormAction.Verify, request.Action);
                Assert.Equal("PO0001", request.KeyId);
                Assert.Equal("PO0001", request.GetFormModel<Dictionary<string, string>>()["sheet_no"]);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Theory]
        [InlineData(@"{""Field"":""item_no;drop"",""Operator"":""eq"",""Value"":""1"",""Index"":1,""Group"":-9999}")]
        [InlineData(@"{""Field"":""item_no"",""Operator"":""eq"",""Value"":""1"",""Index"":1,""Group"":-9999},{""Field"":""x"",""Operator"":""eq"",""Value"":""1"",""Index"":2,""Group"":-9999,""Connector"":""union""}")]
        public void FilterRowsWithAnUnsafeFieldOrConnectorAreRefused(string rows)
        {
            var rules = RulesOf("[" + rows + "]");

            // The exception comes when the filter text is built, not when the rules are read.
            Assert.Throws<ArgumentException>(() => rules.GetFilterQuery());
        }
    }
}
