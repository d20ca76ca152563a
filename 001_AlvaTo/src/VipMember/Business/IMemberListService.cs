using EVMETOR.Core;
using EVMETOR.Core.Data;
using System.Data.SqlClient;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.VipMember;

namespace AlvaTo.VipMember.Business
{
    /// <summary>
    /// 会员列表服务
    /// </summary>
    public interface IMemberListService
    {
        /// <summary>
        /// 根据 会员卡卡号 查询会员卡
        /// </summary>
        /// <param name="card_id"></param>
        /// <returns></returns>
        WebResponseModel SearchCardById(string card_id);


        /// <summary>
        /// 挂失换卡
        /// </summary>
        /// <param name="old_card_id"></param>
        /// <param name="new_card_id"></param>
        /// <returns></returns>
        WebResponseModel ChangeTowCard(string old_card_id,string new_card_id);


        /// <summary>
        /// 更换卡信息 如：持卡人，证件，卡类型，卡状态等信息
        /// </summary>
        /// <param name="old_card_id">源卡号</param>
        /// <param name="new_card_id">新卡号</param>
        WebResponseModel UpdCardInfo(string old_card_id, string new_card_id);


        /// <summary>
        /// 补卡 源卡号有效性验证
        /// </summary>
        /// <param name="old_card_id"></param>
        /// <returns></returns>
        WebResponseModel ReapplyCardValidate(string old_card_id);


        /// <summary>
        /// 补卡
        /// </summary>
        /// <param name="old_card_id"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        WebResponseModel ReapplyCard(string old_card_id, string password);


        /// <summary>
        /// 查找数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);

        /// <summary>
        /// 根据单号查询词会员卡信息
        /// </summary>
        /// <param name="sheetNo">单号</param>
        /// <returns></returns>
        RmVipInfoModel GetSheetInfo(string sheetNo);

        /// <summary>
        /// 新增会员卡
        /// </summary>
        /// <param name="model">会员卡信息</param>
        /// <returns>成功通报</returns>
        WebResponseModel AddMemberCard(RmVipInfoModel model);

        /// <summary>
        /// 更新会员卡
        /// </summary>
        /// <param name="model">会员卡信息</param>
        /// <returns></returns>
        WebResponseModel UpdateMemberCard(RmVipInfoModel model);

        /// <summary>
        /// 删除会员卡
        /// </summary>
        /// <param name="keyId">KeyId</param>
        /// <returns></returns>
        WebResponseModel DeleteMemberCard(string keyId);


        /// <summary>
        /// 验证会员卡信息是否可变更
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel IsExists(RmVipInfoModel model);

    }

}
