using System;

namespace AlvaTo.Models.Supplier
{
    /// <summary>
    /// One payment row of a statement.
    /// </summary>
    public class StatementDetailModel
    {
        /// <summary>
        /// 分店名称
        /// </summary>
        public virtual string branch_name { get; set; }
        
        /// <summary>
        /// 单号
        /// </summary>
        public virtual string sheet_no { get; set; }

        /// <summary>
        /// 单据单号
        /// </summary>
        public virtual string voucher_no { get; set; }

        /// <summary>
        /// 应付金额
        /// </summary>
        public virtual decimal should_amt { get; set; }
        
        /// <summary>
        /// 已付金额
        /// </summary>
        public virtual decimal already_amt { get; set; }
        
        /// <summary>
        /// 本次付款
        /// </summary>
        public virtual decimal sheet_amt { get; set; }
        
        /// <summary>
        /// 其他费用
        /// </summary>
        public virtual decimal other_amt { get; set; }
        
        /// <summary>
        /// 记录日期
        /// </summary>
        public virtual DateTime oper_date { get; set; }
        
        /// <summary>
        /// 付款日期
        /// </summary>
        public virtual DateTime pay_date { get; set; }
        
        /// <summary>
        /// 其他内容3 (单据类型)
        /// </summary>
        public virtual string other3 { get; set; }
        
        /// <summary>
        /// 其他内容1 (备注)
        /// </summary>
        public virtual string other1 { get; set; }
    }
}
