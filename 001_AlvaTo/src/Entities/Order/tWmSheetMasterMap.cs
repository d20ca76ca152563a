/*
 * Declares how the WmSheetMaster entity maps onto the t_wm_sheet_master table. The constructor
 * names the table first, then registers one property at a time, giving each its column name,
 * whether it is required, its maximum length and, for the key, the primary-key marker. The whole
 * configuration is added last. Every column name here is identical to its property name.
 */
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Order
{
    /// <summary>
    /// Typed to WmSheetMaster, so each lambda below must name a member of that entity.
    /// </summary>
    public class tWmSheetMasterMap:EntityMappingConfiguration<WmSheetMaster>
    {
        public tWmSheetMasterMap()
	    {
        // The table name is set before any property is registered.
        this.Table("t_wm_sheet_master");
		    // sheet_no is both the primary key and one of only four required columns, with up to
		    // 20 characters. The others are branch_no, oper_id and weixin_flag.
		    this.Property(entity => entity.sheet_no).HasColumnName("sheet_no").HasRequired(true).HasMaxLength(20).HasPrimaryKey().AddToEntityMapping();
		    // Every property chain ends with its own AddToEntityMapping call. A property whose
		    // chain leaves that call out is not added.
		    this.Property(entity => entity.trans_no).HasColumnName("trans_no").HasRequired(false).HasMaxLength(2).AddToEntityMapping();
		    this.Property(entity => entity.db_no).HasColumnName("db_no").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    this.Property(entity => entity.voucher_no).HasColumnName("voucher_no").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
		    // branch_no is required, so a header without a branch cannot satisfy this mapping.
		    this.Property(entity => entity.branch_no).HasColumnName("branch_no").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
		    this.Property(entity => entity.supcust_no).HasColumnName("supcust_no").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
		    this.Property(entity => entity.pay_way).HasColumnName("pay_way").HasRequired(false).HasMaxLength(3).AddToEntityMapping();
		    // discount is capped at 5, while the money and quantity columns further down use 9.
		    this.Property(entity => entity.discount).HasColumnName("discount").HasRequired(false).HasMaxLength(5).AddToEntityMapping();
		    this.Property(entity => entity.coin_no).HasColumnName("coin_no").HasRequired(false).HasMaxLength(3).AddToEntityMapping();
		    this.Property(entity => entity.paid_amt).HasColumnName("paid_amt").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    this.Property(entity => entity.order_status).HasColumnName("order_status").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    this.Property(entity => entity.approve_flag).HasColumnName("approve_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    // oper_id is required and limited to 4 characters. This matches the size of the
		    // @oper_id parameter that SHParameterModel sends to report procedures.
		    this.Property(entity => entity.oper_id).HasColumnName("oper_id").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
		    this.Property(entity => entity.order_man).HasColumnName("order_man").HasRequired(false).HasMaxLength(4).AddToEntityMapping();
		    this.Property(entity => entity.confirm_man).HasColumnName("confirm_man").HasRequired(false).HasMaxLength(4).AddToEntityMapping();
		    this.Property(entity => entity.dept_id).HasColumnName("dept_id").HasRequired(false).HasMaxLength(4).AddToEntityMapping();
		    // The four date columns, oper_date, work_date, valid_date and pay_date, all take a
		    // maximum length of 8.
		    this.Property(entity => entity.oper_date).HasColumnName("oper_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
		    this.Property(entity => entity.work_date).HasColumnName("work_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
		    this.Property(entity => entity.valid_date).HasColumnName("valid_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
		    this.Property(entity => entity.pay_date).HasColumnName("pay_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
		    this.Property(entity => entity.sale_way).HasColumnName("sale_way").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    this.Property(entity => entity.reverse_flag).HasColumnName("reverse_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    this.Property(entity => entity.reverse_sheet).HasColumnName("reverse_sheet").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
		    this.Property(entity => entity.trans_flag).HasColumnName("trans_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    this.Property(entity => entity.acct_flag).HasColumnName("acct_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    // other1 allows 60 characters, while other2 and other3 allow 20 each.
		    this.Property(entity => entity.other1).HasColumnName("other1").HasRequired(false).HasMaxLength(60).AddToEntityMapping();
		    this.Property(entity => entity.other2).HasColumnName("other2").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
		    this.Property(entity => entity.other3).HasColumnName("other3").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
		    this.Property(entity => entity.sheet_amt).HasColumnName("sheet_amt").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    this.Property(entity => entity.branch_flag).HasColumnName("branch_flag").HasRequired(false).HasMaxLength(6).AddToEntityMapping();
		    this.Property(entity => entity.com_flag).HasColumnName("com_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    this.Property(entity => entity.num1).HasColumnName("num1").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    this.Property(entity => entity.num2).HasColumnName("num2").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    // all_s_pay, now_s_pay, now_a_pay and credit_amt all follow the same optional,
		    // length-9 pattern as the other amounts.
		    this.Property(entity => entity.all_s_pay).HasColumnName("all_s_pay").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    this.Property(entity => entity.now_s_pay).HasColumnName("now_s_pay").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    this.Property(entity => entity.now_a_pay).HasColumnName("now_a_pay").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    this.Property(entity => entity.credit_amt).HasColumnName("credit_amt").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
		    this.Property(entity => entity.card_no).HasColumnName("card_no").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
		    this.Property(entity => entity.mp_flag).HasColumnName("mp_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
		    // weixin_flag is the last required column. A header saved without it breaks the
		    // required rule.
		    this.Property(entity => entity.weixin_flag).HasColumnName("weixin_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
		    // other4 has the widest limit in the table, at 255 characters.
		    this.Property(entity => entity.other4).HasColumnName("other4").HasRequired(false).HasMaxLength(255).AddToEntityMapping();

        // This runs after every property line, so the mapping it adds already holds all the
        // registered columns.
        this.AddToEntityMapping();
	    }
    }
}
