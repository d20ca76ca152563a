namespace AlvaTo.Models.VipMember
{
    /// <summary>
    /// 会员积分汇总(t_rm_vip_consume)
    /// </summary>
    public class RmVipConsumeModel
    {
        /// <summary>
        /// 门店
        /// </summary>
        public virtual string Branch_no { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        public virtual decimal Vip_acc_amount { get; set; }
        /// <summary>
        /// 当前可用积分
        /// </summary>
        public virtual decimal Vip_cur_acc_amount { get; set; }
        /// <summary>
        /// 已扣积分
        /// </summary>
        public virtual decimal Vip_minus_total { get; set; }
    }
}
