/*
 * Defines plain data classes for document headers and their line rows. AllMasterModel,
 * ChargeMasterModel, CutgoodsModel, OrderModel and PIROMasterModel each hold a Details list typed
 * to their own line class, giving a header-with-lines tree. No class has logic or constructors,
 * and every member is a virtual auto-property. Values are therefore exactly what callers assign,
 * and unset ones keep defaults: null for strings and lists, zero for Decimal and int,
 * DateTime.MinValue for dates. Names mostly use lower-case underscore spelling, which is the name
 * reflection-based binders and serializers see.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace AlvaTo.Models.Supplier
{
    /// <summary>
    /// Header class whose lines are AllDetailModel rows in Details; it carries dates, many Decimal
    /// amounts and flags, and text details such as names and account numbers.
    /// </summary>
    public class AllMasterModel
    {
        public virtual String sup_no { get; set; }
        /// <summary>
        /// start_date and end_date are non-nullable DateTime, so a header with no range set reads
        /// both as DateTime.MinValue rather than null.
        /// </summary>
        public virtual DateTime start_date { get; set; }
        public virtual DateTime end_date { get; set; }
        public virtual Decimal sum_amount { get; set; }
        public virtual Decimal dct_amount { get; set; }
        public virtual String confirm_man { get; set; }
        public virtual String oper_id { get; set; }
        public virtual DateTime work_date { get; set; }
        public virtual DateTime oper_date { get; set; }
        public virtual String approve_flag { get; set; }
        public virtual String sheet_no { get; set; }
        public virtual String trans_no { get; set; }
        public virtual DateTime settle_date { get; set; }
        public virtual String pay_way { get; set; }
        public virtual Decimal num1 { get; set; }
        public virtual Decimal num2 { get; set; }
        public virtual String other1 { get; set; }
        public virtual String other2 { get; set; }
        public virtual Decimal notax_amt { get; set; }
        public virtual Decimal tax_amt { get; set; }
        public virtual Decimal withtax_amt { get; set; }
        public virtual Decimal get_amt { get; set; }
        /// <summary>
        /// get_amt has three sub-amount fields next to it; nothing here sums them into get_amt or
        /// checks that they agree.
        /// </summary>
        public virtual Decimal get_amt_sub1 { get; set; }
        public virtual Decimal get_amt_sub2 { get; set; }
        public virtual Decimal get_amt_sub3 { get; set; }
        public virtual Decimal sub_amt { get; set; }
        public virtual Decimal sheet_amt { get; set; }
        public virtual String com_flag { get; set; }
        public virtual String branch_name { get; set; }
        public virtual String check_out_flag { get; set; }
        public virtual Decimal check_out_day { get; set; }
        public virtual Decimal ro_amt { get; set; }
        /// <summary>
        /// Period totals repeat five amounts each for month, season, halfyear and year. The year
        /// group spells three of them with a year_amt_ prefix (year_amt_sum_amount) but uses
        /// year_ro_amt for the fifth, so name-based lookups need these exact spellings.
        /// </summary>
        public virtual Decimal month_amt { get; set; }
        public virtual Decimal month_sum_amount { get; set; }
        public virtual Decimal month_tax_amt { get; set; }
        public virtual Decimal month_dec_amount { get; set; }
        public virtual Decimal month_ro_amt { get; set; }
        public virtual Decimal season_amt { get; set; }
        public virtual Decimal season_sum_amount { get; set; }
        public virtual Decimal season_tax_amt { get; set; }
        public virtual Decimal season_dec_amount { get; set; }
        public virtual Decimal season_ro_amt { get; set; }
        public virtual Decimal halfyear_amt { get; set; }
        public virtual Decimal halfyear_sum_amount { get; set; }
        public virtual Decimal halfyear_tax_amt { get; set; }
        public virtual Decimal halfyear_dec_amount { get; set; }
        public virtual Decimal halfyear_ro_amt { get; set; }
        public virtual Decimal year_amt { get; set; }
        public virtual Decimal year_amt_sum_amount { get; set; }
        public virtual Decimal year_amt_tax_amt { get; set; }
        public virtual Decimal year_amt_dec_amount { get; set; }
        public virtual Decimal year_ro_amt { get; set; }

        /// <summary>
        /// Rebate_amt, Expenses_amt, Buckle_up_amt and Goods_amt start with a capital letter,
        /// unlike the surrounding members, so a case-sensitive name match needs that spelling.
        /// </summary>
        public virtual Decimal init_amt { get; set; }
        public virtual Decimal Rebate_amt { get; set; }
        public virtual Decimal Expenses_amt { get; set; }
        public virtual Decimal Buckle_up_amt { get; set; }
        public virtual Decimal Goods_amt { get; set; }
        public virtual String other3 { get; set; }
        public virtual Decimal payment_advance { get; set; }
        public virtual Decimal other_amt { get; set; }
        public virtual Decimal sale_coset_amt { get; set; }
        /// <summary>
        /// The supplier name, address, tax and bank account fields are independent strings; setting
        /// sup_no does not fill any of them.
        /// </summary>
        public virtual String sup_name { get; set; }
        public virtual String oper_name { get; set; }
        public virtual String sup_addr { get; set; }
        public virtual String sup_tax_no { get; set; }
        public virtual String sup_acct_back { get; set; }
        public virtual String sup_acct_no { get; set; }
        public virtual String counter_name { get; set; }
        public virtual String contract_no { get; set; }
        public virtual Decimal fixed_rent { get; set; }
        public virtual Decimal fixed_amt { get; set; }
        public virtual Decimal rebate_amt_all { get; set; }
        /// <summary>
        /// Line items; null until a caller assigns a list, since no constructor creates one.
        /// </summary>
        public virtual IList<AllDetailModel> Details { get; set; }
    }
    /// <summary>
    /// Line class for AllMasterModel; each row carries a sheet_no of its own, which nothing here
    /// ties to the header's sheet_no.
    /// </summary>
    public class AllDetailModel
    {
        public virtual Decimal flow_id { get; set; }
        public virtual String sheet_no { get; set; }
        public virtual String voucher_no { get; set; }
        public virtual Decimal discount { get; set; }
        public virtual Decimal sheet_amt { get; set; }
        public virtual String coin_no { get; set; }
        /// <summary>
        /// sheet_amt_native sits beside sheet_amt and coin_no; neither amount is derived from the
        /// other in this class.
        /// </summary>
        public virtual Decimal sheet_amt_native{get;set;}
        public virtual String other1 { get; set; }
        public virtual String other2 { get; set; }
        public virtual String other3 { get; set; }
        public virtual String chr_selected { get; set; }
        public virtual Decimal num1 { get; set; }
        public virtual Decimal num2 { get; set; }
        public virtual Decimal other_amt { get; set; }
        public virtual Decimal already_amt { get; set; }
        /// <summary>
        /// already_amt, not_pait, pay_amt and should_amt are separate settable values; no member
        /// computes one from the others.
        /// </summary>
        public virtual Decimal not_pait { get; set; }
        public virtual Decimal pay_amt { get; set; }
        public virtual Decimal sale_amt { get; set; }
        public virtual String branch_no { get; set; }
        public virtual Decimal should_amt { get; set; }
        public virtual String item_no { get; set; }
        public virtual String item_name { get; set; }
        public virtual Decimal dx_qty { get; set; }
        public virtual Decimal al_qty { get; set; }
        public virtual Decimal cur_yj { get; set; }
        public virtual Decimal cur_qty { get; set; }
        public virtual Decimal in_price { get; set; }
        public virtual Decimal ac_amount { get; set; }
        public virtual Decimal tax { get; set; }
        public virtual Decimal tax_amt { get; set; }
        /// <summary>
        /// The row keeps an operation date both as text (oper_date_v6) and as DateTime (oper_date);
        /// the two are not kept in step.
        /// </summary>
        public virtual String oper_date_v6 { get; set; }
        public virtual DateTime oper_date { get; set; }
        public virtual String trans_no { get; set; }
        public virtual Decimal out_qty { get; set; }
        public virtual Decimal out_price { get; set; }
        public virtual Decimal out_amt { get; set; }
        public virtual String batch_no { get; set; }
        public virtual String item_subno { get; set; }
        public virtual Decimal sale_qty { get; set; }
        public virtual Decimal sale_amount { get; set; }
        public virtual Decimal rate { get; set; }

    }
    /// <summary>
    /// Header class whose lines are ChargeDetailModel rows in Details, with display names beside
    /// the supplier and branch codes.
    /// </summary>
    public class ChargeMasterModel
    {
        public virtual String sheet_no { get; set; }
        public virtual String supcust_no { get; set; }
        public virtual String voucher_no { get; set; }
        /// <summary>
        /// inout_flag is an int while inout_flags below is a string; the two are unrelated setters,
        /// so a caller that fills one must fill the other itself if both are read.
        /// </summary>
        public virtual int inout_flag { get; set; }
        public virtual String trans_no { get; set; }
        public virtual String memo { get; set; }
        public virtual String oper_id { get; set; }
        public virtual DateTime oper_date { get; set; }
        public virtual String approve_flag { get; set; }
        public virtual String confirm_man { get; set; }
        public virtual DateTime work_date { get; set; }
        public virtual DateTime pay_date { get; set; }
        public virtual String is_internal { get; set; }
        public virtual String other1 { get; set; }
        public virtual String other2 { get; set; }
        public virtual String other3 { get; set; }
        public virtual Decimal sheet_amt { get; set; }
        public virtual String com_flag { get; set; }
        public virtual String branch_no { get; set; }
        public virtual Decimal num1 { get; set; }
        public virtual Decimal num2 { get; set; }
        public virtual String con_no { get; set; }
        public virtual IList<ChargeDetailModel> Details { get; set; }

        /// <summary>
        /// supcust_name and branch_name are plain strings next to supcust_no and branch_no and are
        /// not looked up from them.
        /// </summary>
        public virtual String supcust_name { get; set; }
        public virtual String branch_name { get; set; }
        public virtual String inout_flags { get; set; }
    }
    /// <summary>
    /// Charge line; bdate and edate are strings, so any date text is carried unparsed and
    /// unchecked.
    /// </summary>
    public class ChargeDetailModel
    {
        public virtual Decimal flow_id { get; set; }
        public virtual String sheet_no { get; set; }
        public virtual String charge_no { get; set; }
        public virtual String charge_name { get; set; }
        public virtual Decimal sub_amt { get; set; }
        public virtual String remark { get; set; }
        public virtual String other1 { get; set; }
        public virtual String other2 { get; set; }
        public virtual String other3 { get; set; }
        public virtual Decimal num1 { get; set; }
        public virtual Decimal num2 { get; set; }
        public virtual Decimal num3 { get; set; }
        public virtual String bdate { get; set; }
        public virtual String edate { get; set; }
    }
    /// <summary>
    /// Header class with CutRevertModel rows in Details; begin_date, end_date and oper_date are
    /// DateTime and default to DateTime.MinValue when unset.
    /// </summary>
    public class CutgoodsModel
    {
        public virtual String sheet_no { get; set; }
        public virtual String item_no { get; set; }
        public virtual String item_size { get; set; }
        public virtual Decimal purchase_qty { get; set; }
        public virtual DateTime begin_date { get; set; }
        public virtual DateTime end_date { get; set; }
        public virtual DateTime oper_date { get; set; }
        /// <summary>
        /// delivery_cycle is a whole number (int), unlike the Decimal quantities such as
        /// purchase_qty.
        /// </summary>
        public virtual int delivery_cycle { get; set; }
        public virtual String approve_flag { get; set; }
        public virtual String oper_id { get; set; }
        public virtual String oper_name { get; set; }
        /// <summary>
        /// UserType is the one PascalCase name in this class.
        /// </summary>
        public virtual String UserType { get; set; }
        public virtual String memo { get; set; }
        public virtual String web_status { get; set; }
        public virtual String confirm_status { get; set; }
        public virtual String item_name { get; set; }
        public virtual IList<CutRevertModel> Details { get; set; }
    }
    /// <summary>
    /// Row class under CutgoodsModel; it has no sheet_no or item_no, so a row is tied to its header
    /// only by sitting in that header's Details list.
    /// </summary>
    public class CutRevertModel
    {
        public virtual Decimal purchase_price { get; set; }
        /// <summary>
        /// flag is an int and flag_name a separate string; nothing here derives the name from the
        /// number.
        /// </summary>
        public virtual int flag { get; set; }
        public virtual String promotion_flag { get; set; }
        public virtual String other1 { get; set; }
        public virtual String main_sup { get; set; }
        public virtual String sup_name { get; set; }
        public virtual String flag_name { get; set; }
        public virtual String confirm { get; set; }
    }
    /// <summary>
    /// Header class with OrderDetailModel rows; order_amt and sheet_amt are both plain Decimals,
    /// and neither is computed from the lines.
    /// </summary>
    public class OrderModel
    {
        public virtual String sheet_no { get; set; }
        public virtual String supcust_no { get; set; }
        public virtual String sup_name { get; set; }
        public virtual String branch_no { get; set; }
        public virtual String branch_name { get; set; }
        public virtual DateTime oper_date { get; set; }
        public virtual String order_man { get; set; }
        public virtual DateTime valid_date { get; set; }
        public virtual DateTime pay_date { get; set; }
        public virtual Decimal order_amt { get; set; }
        public virtual Decimal sheet_amt { get; set; }
        public virtual String memo { get; set; }
        public virtual String other1 { get; set; }
        public virtual String other2 { get; set; }
        public virtual String web_status { get; set; }
        public virtual IList<OrderDetailModel> Details { get; set; }
    }
    /// <summary>
    /// Order line; large_qty, real_qty and sub_amt each have a confirm_ counterpart
    /// (confirm_largeqty, confirm_qty, confirm_amt), and all are independent setters.
    /// </summary>
    public class OrderDetailModel
    {
        public virtual String item_no { get; set; }
        public virtual String item_subno { get; set; }
        public virtual String item_name { get; set; }
        public virtual String item_size { get; set; }
        public virtual String unit_no { get; set; }
        public virtual Decimal large_qty { get; set; }
        public virtual Decimal confirm_largeqty { get; set; }
        public virtual Decimal real_qty { get; set; }
        public virtual Decimal confirm_qty { get; set; }
        public virtual Decimal num2 { get; set; }
        public virtual Decimal num3 { get; set; }
        public virtual Decimal orgi_price { get; set; }
        public virtual Decimal valid_price { get; set; }
        /// <summary>
        /// sub_amt is not computed from real_qty and valid_price here; whatever the caller assigns
        /// is kept, so real_qty 3 and valid_price 2.50 still leave sub_amt 0 until it is set.
        /// </summary>
        public virtual Decimal sub_amt { get; set; }
        public virtual Decimal confirm_amt { get; set; }
        public virtual Decimal tax { get; set; }
        public virtual String other3 { get; set; }
        public virtual Decimal stock_qty { get; set; }
        public virtual Decimal purchase_spec { get; set; }
    }
    /// <summary>
    /// Header class with PIRODetailModel rows in Details, holding codes, dates, amounts and many
    /// flag strings.
    /// </summary>
    public class PIROMasterModel
    {
        public virtual String sheet_no { get; set; }
        public virtual String trans_no { get; set; }
        public virtual String db_no { get; set; }
        public virtual String branch_no { get; set; }
        /// <summary>
        /// branch_no and d_branch_no are two separate branch codes on one header.
        /// </summary>
        public virtual String d_branch_no { get; set; }
        public virtual String voucher_no { get; set; }
        public virtual String supcust_no { get; set; }
        public virtual String coin_no { get; set; }
        public virtual String pay_way { get; set; }
        public virtual DateTime pay_date { get; set; }
        public virtual String dept_flag { get; set; }
        public virtual String approve_flag { get; set; }
        public virtual DateTime oper_date { get; set; }
        public virtual DateTime work_date { get; set; }
        public virtual DateTime valid_date { get; set; }
        public virtual Decimal order_amt { get; set; }
        public virtual String order_status { get; set; }
        public virtual String order_man { get; set; }
        public virtual String oper_id { get; set; }
        public virtual String confirm_man { get; set; }
        public virtual String dept_id { get; set; }
        public virtual String sale_way { get; set; }
        /// <summary>
        /// reverse_flag and reverse_sheet, like relate_sheet_no, are plain strings; nothing here
        /// checks that a named sheet exists.
        /// </summary>
        public virtual String reverse_flag { get; set; }
        public virtual String reverse_sheet { get; set; }
        public virtual String direct_flag { get; set; }
        public virtual String trans_flag { get; set; }
        public virtual String acct_flag { get; set; }
        public virtual String other1 { get; set; }
        public virtual String other2 { get; set; }
        public virtual String other3 { get; set; }
        public virtual Decimal sheet_amt { get; set; }
        public virtual String branch_flag { get; set; }
        public virtual String com_flag { get; set; }
        public virtual Decimal num1 { get; set; }
        public virtual Decimal num2 { get; set; }
        public virtual String relate_sheet_no { get; set; }
        public virtual String first_cx { get; set; }
        public virtual String rebate_flag { get; set; }
        public virtual String mp_flag { get; set; }
        public virtual String bl_flag { get; set; }

        /// <summary>
        /// Display names placed after the other fields; they are filled only by whoever builds the
        /// model.
        /// </summary>
        public virtual String supcust_name { get; set; }
        public virtual String branch_name { get; set; }
        public virtual String code_name { get; set; }

        /// <summary>
        /// Null until assigned, as in every master class here.
        /// </summary>
        public virtual IList<PIRODetailModel> Details { get; set; }
    }
}
