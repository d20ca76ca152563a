/*
 * Reads member lookup data through the injected database helper. Member types come from the vip
 * type table, with the id and name trimmed and sale_way turned into a label. The member statuses
 * are a fixed list of eight codes built inline in SQL, optionally narrowed to one code.
 */
using System;
using System.Collections.Generic;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models.Supplier;
using AlvaTo.VipMember;
using AlvaTo.Models.BaseData;
using System.Data;
using System.Data.Common;

namespace MimeLio.VipMember
{
    public class VCommonService : IVCommonService
    {
        /// <summary>
        /// Every query in this class runs through this helper, which the constructor sets once.
        /// </summary>
        private IDatabaseHelper _helper;
        public VCommonService( IDatabaseHelper dbHelper)
        {
            this._helper = dbHelper;
        }
        /// <summary>
        /// 获取会员类型
        /// </summary>
        /// <returns></returns>
        public IList<MemberTypeModel> GetMemberTypeAll()
        {
            // A sale_way of 1 yields the member-price label, and any other value, NULL included,
            // yields the discount label.
            string sql = @"SELECT LTRIM(RTRIM([type_id])) AS [No],LTRIM(RTRIM([type_name])) AS Name,case sale_way WHEN 1 THEN '会员价' ELSE '折扣' END as [Type],discount,memo FROM t_rm_vip_type ";
            IList<MemberTypeModel> list = _helper.ExecuteQueryAsList<MemberTypeModel>(sql, CommandType.Text);
            return list;
        }
        /// <summary>
        /// 获取会员状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IList<CommonDataModel> GetMemberStatusAll(int id=0)
        {
            string condition = string.Empty;
            // An id of 0 adds no filter, so status 0 can never be asked for alone. For id 3 the
            // WHERE becomes "1=1 AND No=3" and one row comes back.
            if (id != 0)
                condition += " AND No=" + id;
            string SqlText = @"
                SELECT * FROM (
	                SELECT '0' AS No,'正常' AS Name UNION ALL 
	                SELECT '1' AS No,'无效' AS Name UNION ALL
	                SELECT '2' AS No,'挂失' AS Name UNION ALL
	                SELECT '3' AS No,'作废' AS Name UNION ALL
	                SELECT '4' AS No,'黑名单' AS Name UNION ALL
	                SELECT '5' AS No,'初始化' AS Name UNION ALL
	                SELECT '6' AS No,'已入库' AS Name UNION ALL
	                SELECT '7' AS No,'已领用' AS name
                )a WHERE 1=1 {0}
            ";
            IList<CommonDataModel> list = _helper.ExecuteQueryAsList<CommonDataModel>(string.Format(SqlText, condition),CommandType.Text);
            return list;
        }
    }
}
