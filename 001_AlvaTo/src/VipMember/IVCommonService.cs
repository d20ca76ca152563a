/*
 * Declares lookup lists for member cards: every card type, and the card statuses.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.BaseData;

namespace AlvaTo.VipMember
{
    /// <summary>
    /// Callers may omit the id argument of the status lookup; it then defaults to zero.
    /// </summary>
    public interface IVCommonService
    {
         /// <summary>
        /// 返回所有的卡类型列表
        /// </summary>
        /// <returns></returns>
        IList<MemberTypeModel> GetMemberTypeAll();


        /// <summary>
        /// 返回所有会员卡状态列表
        /// </summary>
        /// <returns></returns>
        IList<CommonDataModel> GetMemberStatusAll(int id = 0);
    }
}
