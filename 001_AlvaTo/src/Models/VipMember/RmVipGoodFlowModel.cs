using System;

namespace AlvaTo.Models.VipMember
{
    /// <summary>
    /// 会员积分流水(t_rm_vip_good_flow)
    /// </summary>
    public class RmVipGoodFlowModel
    {
        /// <summary>
        /// 门店
        /// </summary>
        public virtual string Vgf_branch_no { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public virtual string Vgf_vip_no { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public virtual decimal Vgf_vip_num { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public virtual string Vgf_oper { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public virtual DateTime Vgf_date { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Memo { get; set; }
    }
}
