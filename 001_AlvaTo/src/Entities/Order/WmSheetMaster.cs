/*
 * Defines the header-level entity for WmSheetMaster: sheet identifiers, branch and customer codes,
 * payment fields, status flags, dates and amounts. The file declares only the entity class and has
 * no mapping class alongside it. Nullability is mixed: some amounts and most dates are nullable,
 * while sheet_amt, the payment balances and oper_date are value types that default to 0 or
 * DateTime.MinValue.
 */
using System;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Order
{
    /// <summary>
    /// 来自中台的订单主表
    /// </summary>
    [Serializable]
    public class WmSheetMaster : BaseEntity
    {
        public virtual string sheet_no { get; set; }
        public virtual string trans_no { get; set; }
        public virtual string db_no { get; set; }
        public virtual string voucher_no { get; set; }
        public virtual string branch_no { get; set; }
        public virtual string supcust_no { get; set; }
        public virtual string pay_way { get; set; }
        /// <summary>
        /// discount and paid_amt are nullable, so an unpaid or undiscounted sheet can leave them
        /// empty, unlike sheet_amt further down.
        /// </summary>
        public virtual decimal? discount { get; set; }
        public virtual string coin_no { get; set; }
        public virtual decimal? paid_amt { get; set; }
        public virtual string order_status { get; set; }
        public virtual string approve_flag { get; set; }
        public virtual string oper_id { get; set; }
        public virtual string order_man { get; set; }
        public virtual string confirm_man { get; set; }
        public virtual string dept_id { get; set; }
        /// <summary>
        /// oper_date is the only non-nullable date on this header. work_date, valid_date and
        /// pay_date may stay null.
        /// </summary>
        public virtual DateTime oper_date { get; set; }
        public virtual DateTime? work_date { get; set; }
        public virtual DateTime? valid_date { get; set; }
        public virtual DateTime? pay_date { get; set; }
        public virtual string sale_way { get; set; }
        public virtual string reverse_flag { get; set; }
        public virtual string reverse_sheet { get; set; }
        public virtual string trans_flag { get; set; }
        public virtual string acct_flag { get; set; }
        public virtual string other1 { get; set; }
        public virtual string other2 { get; set; }
        public virtual string other3 { get; set; }
        /// <summary>
        /// sheet_amt, num1, num2 and the payment amounts after them are non-nullable decimals, so
        /// each reads 0 when not assigned.
        /// </summary>
        public virtual decimal sheet_amt { get; set; }
        public virtual string branch_flag { get; set; }
        public virtual string com_flag { get; set; }
        public virtual decimal num1 { get; set; }
        public virtual decimal num2 { get; set; }
        public virtual decimal all_s_pay { get; set; }
        public virtual decimal now_s_pay { get; set; }
        public virtual decimal now_a_pay { get; set; }
        public virtual decimal credit_amt { get; set; }
        /// <summary>
        /// card_no and the mp_flag and weixin_flag flags after it are plain strings with no length
        /// limit declared in this file.
        /// </summary>
        public virtual string card_no { get; set; }
        public virtual string mp_flag { get; set; }
        public virtual string weixin_flag { get; set; }
        public virtual string other4 { get; set; }
    }
}
