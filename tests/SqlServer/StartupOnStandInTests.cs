/*
 * Runs the project's database upgrade and web-user sign-in against a fresh database that
 * FreshDatabase creates for each test instance. The constructor saves the process-wide Config, the
 * joined system and the application version, then replaces them. Dispose restores them before
 * dropping the database, so later tests in the collection see the old values. The results are read
 * back through MsSqlHelper, mostly through Scalar.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using AlvaTo.Entities.Sys;
using AlvaTo.Utils;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using MimeLio;
using MimeLio.Common;
using MimeLio.Preparation;
using MimeLio.Supplier.Sys;
using MimeLio.Wholesale.Sys;
using Xunit;

namespace Backend.Tests.SqlServer
{
    // The project's own start-up upgrade and sign-in code on a fresh stand-in database (make-db.sh).
    // Config.Instance, SystemJoinContext.Current and EVMETORContext's versions are process-wide:
    // tests that set them share this collection.
    [Collection("MimeLio process-wide configuration")]
    public class StartupOnStandInTests : IDisposable
    {
        /// <summary>
        /// Field initializers run for each test instance, so each test gets its own database and
        /// server.
        /// </summary>
        private readonly FreshDatabase _db = new FreshDatabase();
        /// <summary>
        /// These three are read before the constructor body overwrites them, which is what lets
        /// Dispose put them back.
        /// </summary>
        private readonly Config _savedConfig = Singleton<Config>.Instance;
        private readonly SystemJoinType _savedSystem = SystemJoinContext.Current.System;
        private readonly AppVersion _savedAppVersion = EVMETORContext.AppVersion;

        public StartupOnStandInTests()
        {
            // Config as Web.config's DefaultConnection gives it once decrypted (the constructor reads the site's files).
            var config = (Config)FormatterServices.GetUninitializedObject(typeof(Config));
            // GetUninitializedObject skips Config's constructor, so every field keeps its default
            // except the connection string set here.
            config.DbConnectionString = _db.ConnectionString;
            Singleton<Config>.Instance = config;
            SystemJoinContext.Current.System = SystemJoinType.ISSYYTV3;
            EVMETORContext.AppVersion = AppVersion.TryParse("2.9.6.1", true);
        }

        public void Dispose()
        {
            // Restored before the database goes away, so nothing still holds a connection string
            // to a removed server.
            Singleton<Config>.Instance = _savedConfig;
            SystemJoinContext.Current.System = _savedSystem;
            EVMETORContext.AppVersion = _savedAppVersion;
            _db.Dispose();
        }

        /// <summary>
        /// Opens a new helper for each call and returns one value; the asserts expect count(*) to
        /// come back as a long.
        /// </summary>
        private object Scalar(string sql) =>
            new MsSqlHelper(_db.ConnectionString).ExecuteQueryAsSingle(sql, CommandType.Text);

        [Fact]
        public void DatabaseUpgradeTaskRunsOnAFreshDatabaseAndAgain()
        {
            // The first run starts from an empty schema.
            new DatabaseUpgradeTask().Execute();

            Assert.Equal("20190417", EVMETORContext.LastBaseVersion);
            // All five web tables must exist after the first run.
            Assert.Equal(5L, Scalar(@"select count(*) from sysobjects where type = 'U' and name in
                ('t_web_version_log', 't_web_supp_sheet_detail_info', 't_web_article', 't_web_article_read', 't_web_article_comment')"));
            Assert.Equal("2.09.06.1", Scalar("select sys_var_value from t_sys_system where sys_var_id = 'web_version'"));
            // More than one log row means several upgrade packages ran for this system.
            var logged = Convert.ToInt64(Scalar("select count(*) from t_web_version_log where web_sys_name = 'web_issyytv3'"));
            Assert.True(logged > 1);

            // Second start, from an older version: only the newest package runs again, through the ELSE branch of its
            // version batch, which logs the version it upgrades from.
            Scalar("update t_sys_system set sys_var_value = '2.09.06.0' where sys_var_id = 'web_version'");
            new DatabaseUpgradeTask().Execute();

            // LastUpdateVersion holds the version the database had before this run.
            Assert.Equal("2.09.06.0", EVMETORContext.LastUpdateVersion.ToString());
            // Exactly one new row, because only the newest package ran.
            Assert.Equal(logged + 1, Convert.ToInt64(Scalar("select count(*) from t_web_version_log")));
            Assert.Equal("2.09.06.0", Scalar("select top 1 prevVersionNo from t_web_version_log order by flowId desc"));
            Assert.Equal("2.09.06.1", Scalar("select sys_var_value from t_sys_system where sys_var_id = 'web_version'"));
        }

        /// <summary>
        /// One seeded web user for each login system, told apart by the first letter of the id.
        /// </summary>
        [Theory]
        [InlineData("S00001")]
        [InlineData("R00001")]
        [InlineData("W00001")]
        [InlineData("B00001")]
        [InlineData("F00001")]
        public void SeedUserSignsInAndHasTheOperatorOfItsSystem(string webId)
        {
            var helper = new MsSqlHelper(_db.ConnectionString);

            // The password is encrypted the same way SignedIn encrypts it; Data carries back the
            // web id.
            var login = new WebUserService(helper).ValidateLogin(webId, SIEncrypt.Encrypt("123456"));

            Assert.True(login.Success, login.Message);
            Assert.Equal(webId, login.Data);
            // the operator behind the web user, by the login_* column its login system reads (EVMETORContext.CurrentUser)
            var user = helper.ExecuteQueryAsDataTable("select * from t_sys_webuser where web_id = @web_id", CommandType.Text,
                new System.Data.SqlClient.SqlParameter("@web_id", webId) { SqlDbType = SqlDbType.VarChar, Size = 6 }).Rows[0];
            // Created before any Operator is read through the repository below.
            new OperatorMap();   // as EntityMappingConfigTask registers it
            var operators = new GenericAdoRepository<Operator>(_db.ConnectionString);
            // Each login system keeps its operator in its own login_* column and reads it through
            // its own service.
            switch (webId[0])
            {
                case 'S':
                    var supplier = new SOperatorService(operators, null, null).GetOperatorById((string)user["login_supcust"]);
                    // the class 'S' menus that the supplier's sale_way selects (SOperatorService.GetOperatorMenus)
                    var menus = new WebMenuService(helper).GetListByClass("S");
                    // At least one menu is top-level, which is marked by ParentId "-1".
                    Assert.Contains(menus, m => m.ParentId == "-1");
                    // Every class "S" menu lists the supplier's OperType in Other1.
                    Assert.All(menus, m => Assert.Contains(supplier.OperType, m.Other1));
                    break;
                case 'R':
                    // Report and sheet users are looked up by OperId in the operator table.
                    Assert.NotNull(operators.GetById(new Operator { OperId = (string)user["login_report"] }));
                    break;
                case 'B':
                    Assert.NotNull(operators.GetById(new Operator { OperId = (string)user["login_sheet"] }));
                    break;
                case 'W':
                    Assert.NotNull(new WOperatorService(null, helper).GetOperatorById((string)user["login_wholesale"]));
                    break;
                case 'F':
                    Assert.NotNull(new FOperatorService(null, helper).GetOperatorById((string)user["login_branch"]));
                    break;
            }
        }
    }
}
