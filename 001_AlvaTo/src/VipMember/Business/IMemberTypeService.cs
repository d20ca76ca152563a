using EVMETOR.Core;
using EVMETOR.Core.Data;
using System.Data.SqlClient;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.VipMember;

namespace AlvaTo.VipMember.Business
{
    /// <summary>
    /// 会员卡类型维护
    /// </summary>
    public interface IMemberTypeService
    {

        /// <summary>
        /// 查询会员卡类型
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
    }
}
