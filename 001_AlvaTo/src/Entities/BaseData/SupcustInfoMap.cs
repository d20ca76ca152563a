/*
 * Binds SupcustInfo to table t_bd_supcust_info inside the constructor. After the table name, one
 * chain per property sets the column name, the required flag and a maximum length, and ends with
 * AddToEntityMapping. A final parameterless AddToEntityMapping follows all the chains. supcust_no
 * is the only primary key column. Column names are the snake_case form of the property names,
 * except where a chain spells them differently, as for fm_s_date and fm_e_date.
 */
using EVMETOR.Core.Data.Mapping;
using System.Linq;


namespace AlvaTo.Entities.BaseData
{
    /// <summary>
    /// The generic argument binds these lambdas to SupcustInfo, so a renamed property fails to
    /// compile here rather than mapping to a stale column.
    /// </summary>
    public class SupcustInfoMap : EntityMappingConfiguration<SupcustInfo>
    {
        /// <summary>
        /// The chains follow the same order as the properties in SupcustInfo, which makes a
        /// property without a column easy to spot when comparing the two files.
        /// </summary>
        public SupcustInfoMap()
        {
            Table("t_bd_supcust_info");
            // This is the sole primary key, eight characters wide, yet it is declared not
            // required, as are supcust_flag, sup_name and check_out_flag. Every other column in
            // this map is flagged required.
            this.Property(entity => entity.SupcustNo).HasColumnName("supcust_no").HasRequired(false).HasMaxLength(8).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.SupcustFlag).HasColumnName("supcust_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.SupName).HasColumnName("sup_name").HasRequired(false).HasMaxLength(60).AddToEntityMapping();
            this.Property(entity => entity.RegionNo).HasColumnName("region_no").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.SupType).HasColumnName("sup_type").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.SupMan).HasColumnName("sup_man").HasRequired(true).HasMaxLength(18).AddToEntityMapping();
            this.Property(entity => entity.SupAddr).HasColumnName("sup_addr").HasRequired(true).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.Zip).HasColumnName("zip").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            this.Property(entity => entity.SupEmail).HasColumnName("sup_email").HasRequired(true).HasMaxLength(30).AddToEntityMapping();
            this.Property(entity => entity.SupTel).HasColumnName("sup_tel").HasRequired(true).HasMaxLength(18).AddToEntityMapping();
            this.Property(entity => entity.SupFax).HasColumnName("sup_fax").HasRequired(true).HasMaxLength(18).AddToEntityMapping();
            // At a hundred characters, sup_acct_back is the widest column in this map; the three
            // other columns allow eighty each.
            this.Property(entity => entity.SupAcctBack).HasColumnName("sup_acct_back").HasRequired(true).HasMaxLength(100).AddToEntityMapping();
            this.Property(entity => entity.SupAcctNo).HasColumnName("sup_acct_no").HasRequired(true).HasMaxLength(50).AddToEntityMapping();
            this.Property(entity => entity.SupTaxNo).HasColumnName("sup_tax_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.DisplayFlag).HasColumnName("display_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.CheckOutFlag).HasColumnName("check_out_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            // HasMaxLength is applied to decimal properties here, and further down to int and
            // DateTime ones, in the same way as to strings. check_out_date and check_out_day get
            // five, and credit_amt gets nine.
            this.Property(entity => entity.CheckOutDate).HasColumnName("check_out_date").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.CheckOutDay).HasColumnName("check_out_day").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.CreditAmt).HasColumnName("credit_amt").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.Other1).HasColumnName("other1").HasRequired(true).HasMaxLength(80).AddToEntityMapping();
            this.Property(entity => entity.Other2).HasColumnName("other2").HasRequired(true).HasMaxLength(80).AddToEntityMapping();
            this.Property(entity => entity.Other3).HasColumnName("other3").HasRequired(true).HasMaxLength(80).AddToEntityMapping();
            this.Property(entity => entity.SubNo).HasColumnName("sub_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.PayFlag).HasColumnName("pay_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.OrderFlag).HasColumnName("order_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            // purchase_day and po_cycle back int properties and are given a width of four each.
            this.Property(entity => entity.PurchaseDay).HasColumnName("purchase_day").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.PoCycle).HasColumnName("po_cycle").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.AccLevel).HasColumnName("acc_level").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.RegType).HasColumnName("reg_type").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.OperId).HasColumnName("oper_id").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.PurchaseWeek).HasColumnName("purchase_week").HasRequired(true).HasMaxLength(7).AddToEntityMapping();
            this.Property(entity => entity.SaleWay).HasColumnName("sale_way").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Shopcard).HasColumnName("shopcard").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            // modify_date backs a DateTime and is given a width of eight, as are valid_date,
            // fm_s_date and fm_e_date.
            this.Property(entity => entity.ModifyDate).HasColumnName("modify_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            // settle_branch is six characters wide, the same width BranchInfoMap gives branch_no,
            // so a branch_no value fits here.
            this.Property(entity => entity.SettleBranch).HasColumnName("settle_branch").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.ComFlag).HasColumnName("com_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Mobile).HasColumnName("mobile").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.SupLyAmt).HasColumnName("sup_ly_amt").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.CustClsno).HasColumnName("cust_clsno").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            this.Property(entity => entity.SupLyRate).HasColumnName("sup_ly_rate").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.ValidDate).HasColumnName("valid_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.Status).HasColumnName("status").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            // These two column names are not the plain snake_case of FmsDate and FmeDate. Renaming
            // either column means editing these strings by hand.
            this.Property(entity => entity.FmsDate).HasColumnName("fm_s_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.FmeDate).HasColumnName("fm_e_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.FkFlag).HasColumnName("fk_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.RebateWay).HasColumnName("rebate_way").HasRequired(true).HasMaxLength(1).AddToEntityMapping();

            // This parameterless call runs after every property chain. New chains belong above it.
            this.AddToEntityMapping();
        }
    }
}
