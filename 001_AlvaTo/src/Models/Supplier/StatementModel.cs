using System;
using System.Collections.Generic;

namespace AlvaTo.Models.Supplier
{
    /// <summary>
    /// Header of a supplier account statement; sheet_no and trans_no together form the key.
    /// </summary>
    public class StatementModel
    {
        /// <summary>
        /// 单号（主键）
        /// </summary>
        public virtual string sheet_no { get; set; }

        /// <summary>
        /// 供应商编码（主键）
        /// </summary>
        public virtual string trans_no { get; set; }

        /// <summary>
        /// 复核标志
        /// </summary>
        public virtual string approve_flag { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        public virtual string sup_no { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public virtual string sup_name { get; set; }

        /// <summary>
        /// 店名称
        /// </summary>
        public virtual string branch_name { get; set; }

        /// <summary>
        /// 录入人
        /// </summary>
        public virtual string oper_id { get; set; }

        /// <summary>
        /// 记录人员名称
        /// </summary>
        public virtual string oper_name { get; set; }

        /// <summary>
        /// 记录日期
        /// </summary>
        public virtual DateTime oper_date { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public virtual DateTime start_date { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public virtual DateTime end_date { get; set; }

        /// <summary>
        /// 结帐标志
        /// </summary>
        public virtual string check_out_flag { get; set; }

        /// <summary>
        /// 结帐日
        /// </summary>
        public virtual decimal check_out_day { get; set; }

        /// <summary>
        /// 营业日期
        /// </summary>
        public virtual DateTime? work_date { get; set; }

        /// <summary>
        /// 货款
        /// </summary>
        public virtual decimal Goods_amt { get; set; }

        /// <summary>
        /// 促销费
        /// </summary>
        public virtual decimal Expenses_amt { get; set; }

        /// <summary>
        /// 供应商帐号
        /// </summary>
        public virtual string sup_acct_no { get; set; }

        /// <summary>
        /// 返利
        /// </summary>
        public virtual decimal Rebate_amt { get; set; }

        /// <summary>
        /// 货款扣回
        /// </summary>
        public virtual decimal payment_advance { get; set; }

        /// <summary>
        /// 货款扣回3
        /// </summary>
        public virtual decimal get_amt_sub3 { get; set; }

        /// <summary>
        /// 专柜返款
        /// </summary>
        public virtual decimal Buckle_up_amt { get; set; }

        /// <summary>
        /// 其他费用
        /// </summary>
        public virtual decimal other_amt { get; set; }

        /// <summary>
        /// 促销员工费
        /// </summary>
        public virtual decimal sale_cost_amt { get; set; }

        /// <summary>
        /// 分店数
        /// </summary>
        public virtual string other1 { get; set; }

        /// <summary>
        /// 是否确认对帐
        /// </summary>
        public virtual string confirm_flag { get; set; }

        /// <summary>
        /// 确认状态名称
        /// </summary>
        public virtual string confirm_flagName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public virtual string comments { get; set; }

        /// <summary>
        /// 付款状态
        /// </summary>
        public virtual string pay_status { get; set; }

        /// <summary>
        /// 供应商地址（邮发地址）
        /// </summary>
        public virtual string sup_addr { get; set; }

        /// <summary>
        /// 子表信息（明细表）
        /// </summary>
        public virtual IList<StatementDetailModel> Details { get; set; }
    }
}
