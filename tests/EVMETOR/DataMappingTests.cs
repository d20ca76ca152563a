using System;
using System.Data;
using System.Linq;
using AlvaTo.Entities.Report;
using AlvaTo.Entities.Sys;
using AlvaTo.Models.Report;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;
using Xunit;

namespace Backend.Tests.EVMETOR
{
    // The SQL and parameters the project's entity mappings give, the @parameter scan and the row
    // mapping that the services' data access rests on.
    public class DataMappingTests
    {
        private static readonly MsSqlHelper Helper = new MsSqlHelper("Data Source=.;Initial Catalog=test");

        static DataMappingTests()
        {
            // As EntityMappingConfigTask does: find the project's mapping configurations and construct them.
            foreach (var type in new global::EVMETOR.Core.AppDomainTypeFinder().FindClassesOfType(typeof(EntityMappingConfiguration<>), true))
                Activator.CreateInstance(type, true);
        }

        [Fact]
        public void ReportWebMapGeneratesItsSql()
        {
            var mapping = EntityMappingCollection.Mappings[typeof(ReportWeb).FullName];
            const string columns = "[flow_id], [report_name], [gr_xcolumn], [gr_ycolumn], [query_condition], [query_day], [exe_url], [exe_procedure], [is_page]";

            Assert.Equal("t_sys_report_web", mapping.TableName);
            Assert.Equal("SELECT " + columns + " FROM [t_sys_report_web]", mapping.SelectSql);
            Assert.Equal(mapping.SelectSql + " WHERE [flow_id] = @flow_id", mapping.SelectUniqueSql);
            Assert.Equal("INSERT INTO [t_sys_report_web] (" + columns + ") VALUES (@flow_id, @report_name, @gr_xcolumn, @gr_ycolumn, @query_condition, @query_day, @exe_url, @exe_procedure, @is_page)", mapping.InsertSql);
            Assert.Equal("UPDATE [t_sys_report_web] SET [report_name] = @report_name, [gr_xcolumn] = @gr_xcolumn, [gr_ycolumn] = @gr_ycolumn, [query_condition] = @query_condition, [query_day] = @query_day, [exe_url] = @exe_url, [exe_procedure] = @exe_procedure, [is_page] = @is_page WHERE [flow_id] = @flow_id", mapping.GetUpdateSql());
            Assert.Equal("DELETE FROM [t_sys_report_web] WHERE [flow_id] = @flow_id", mapping.DeleteSql);
            Assert.Null(EntityMappingCollection.Mappings["No.Such.Entity"]);
        }

        [Fact]
        public void EntityParametersFollowTheSqlTokens()
        {
            var mapping = EntityMappingCollection.Mappings[typeof(WebUser).FullName];
            var sql = mapping.GetUpdateSql();

            var parameters = Helper.GetParametersFromEntity(new WebUser { WebId = "0001", WebName = "admin", LoginSupcust = "" }, sql);

            Assert.Equal(MsSqlHelper.FindQueryParmeters(sql), parameters.Select(p => p.ParameterName).ToList());
            Assert.Equal("0001", parameters.Single(p => p.ParameterName == "@web_id").Value);
            Assert.Equal("admin", parameters.Single(p => p.ParameterName == "@web_name").Value);
            // ValueOnEmptyString(null): an empty string is stored as NULL.
            Assert.Equal(DBNull.Value, parameters.Single(p => p.ParameterName == "@login_supcust").Value);
        }

        [Fact]
        public void QueryBuilderSelectsByPropertyAndBindsTheSample()
        {
            // The chain of ReportWebService.GetModelByUrl.
            var query = new FromClause()
                .From<ReportWeb>(c => c).MakeJoin()
                .MakeSelect()
                .Select<ReportWeb>(c => c)
                .Select(c => c.ReportName, "ReportShowName")
                .MakeWhere(Helper)
                .Where(c => c.ExeUrl, new ReportWeb { ExeUrl = "/Report/Sale" });

            Assert.Equal("SELECT [flow_id] AS [FlowId], [report_name] AS [ReportName], [gr_xcolumn] AS [GrXcolumn], [gr_ycolumn] AS [GrYcolumn], "
                + "[query_condition] AS [QueryCondition], [query_day] AS [QueryDay], [exe_url] AS [ExeUrl], [exe_procedure] AS [ExeProcedure], "
                + "[is_page] AS [EnablePage], [report_name] AS [ReportShowName] FROM [t_sys_report_web] WHERE [exe_url] = @p0", query.ToString());
            Assert.Equal("@p0", query.Parameters.Single().ParameterName);
            Assert.Equal("/Report/Sale", query.Parameters.Single().Value);
        }

        [Theory]
        [InlineData("UPDATE t SET a = @a, b = @b WHERE k = @k AND a <> @A", "@a|@b|@k")]
        [InlineData("SELECT '@x', [@y], @@ROWCOUNT -- @z\n FROM t /* @w */ WHERE c = @c_1", "@c_1")]
        public void FindQueryParmetersGivesEachTokenOnceInOrder(string sql, string expected)
        {
            Assert.Equal(expected, string.Join("|", MsSqlHelper.FindQueryParmeters(sql)));
        }

        [Fact]
        public void RowsMapToMappedColumnsOrSameNamedProperties()
        {
            // Entities by their mapped column names (select * from t_sys_system).
            var system = new DataTable();
            system.Columns.Add("sys_var_id", typeof(string));
            system.Columns.Add("SYS_VAR_VALUE", typeof(string));
            system.Columns.Add("sys_var_name", typeof(string));
            system.Rows.Add("DataBase_Version", "20190313", DBNull.Value);

            // View models by property name, case-insensitively; unmatched columns (nums) are skipped.
            var reports = new DataTable();
            reports.Columns.Add("nums", typeof(long));
            reports.Columns.Add("FlowId", typeof(long));
            reports.Columns.Add("reportshowname", typeof(string));
            reports.Columns.Add("QueryDay", typeof(string));
            reports.Rows.Add(1L, 7L, "Sales", "30");

            var parameter = system.ToList<SysParameter>().Single();
            var report = reports.ToList<ReportWebModel>().Single();

            Assert.Equal(new[] { "DataBase_Version", "20190313", null }, new[] { parameter.Parameter, parameter.Value, parameter.Explain });
            Assert.Equal(7m, report.FlowId);
            Assert.Equal("Sales", report.ReportShowName);
            Assert.Equal(30m, report.QueryDay);
        }
    }
}
