/*
 * Checks the member card service against a fresh database in which card V0001's stored balance is
 * set to NULL before each test. Searching that card must still succeed and report the balance as
 * an empty string. Copying its details to a card number that does not exist must fail with the
 * service's not-found message.
 */
using System;
using System.Data;
using AlvaTo.Models.VipMember;
using Backend.Tests.SqlServer;
using EVMETOR.Core.Data;
using MimeLio.VipMember.Business;
using Xunit;

namespace Backend.Tests.Areas.Site
{
    // The member card service on a fresh stand-in database, with card V0001's stored balance empty (NULL).
    public class MemberCardTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own database, released again
        /// in Dispose.
        /// </summary>
        private readonly FreshDatabase _db = new FreshDatabase();
        private readonly MemberListService _service;

        public MemberCardTests()
        {
            var helper = new MsSqlHelper(_db.ConnectionString);
            // Runs before the service is built, so both tests start from the NULL balance.
            helper.ExecuteQueryAsSingle("update t_rm_vip_info set residual_amt = null where card_id = 'V0001'", CommandType.Text);
            _service = new MemberListService(null, helper);
        }

        public void Dispose() => _db.Dispose();

        [Fact]
        public void ACardWithAnEmptyBalance_IsFound()
        {
            var found = _service.SearchCardById("V0001");
            Assert.True(found.Success, found.Message);
            Assert.Equal("", ((RmVipInfoModel)found.Data).residual_amt);
        }

        [Fact]
        public void CopyingToACardThatDoesNotExist_IsRefused()
        {
            var copy = _service.UpdCardInfo("V0001", "V9999");
            Assert.False(copy.Success);
            Assert.Equal("卡号[V9999]不存在！", copy.Message);
        }
    }
}
