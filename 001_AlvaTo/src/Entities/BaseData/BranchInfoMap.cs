/*
 * Describes how the branch entity is stored. The constructor names table t_bd_branch_info, then
 * builds one chain per property that sets its snake_case column name, whether a value is required
 * and a maximum length, and ends each chain with AddToEntityMapping. Only branch_no is marked as a
 * primary key, so a branch row is identified by that six-character code alone. The constructor
 * closes with a parameterless AddToEntityMapping call, placed after every property chain has run.
 */
using EVMETOR.Core.Data.Mapping;
using System.Linq;

namespace AlvaTo.Entities.BaseData
{
    /// <summary>
    /// The generic argument ties the lambdas below to BranchInfo's properties, so renaming a
    /// property there makes the matching lambda here fail to compile instead of silently mapping
    /// the wrong column.
    /// </summary>
    public class BranchInfoMap : EntityMappingConfiguration<BranchInfo>
    {
        /// <summary>
        /// All mapping is declared inside the constructor, so it is built again each time a
        /// BranchInfoMap is created.
        /// </summary>
        public BranchInfoMap()
        {

            // The map names no other table, so every column named below is read against this one.
            Table("t_bd_branch_info");
            // com_no is required and limited to five characters, but it is not marked as a key, so
            // nothing in this map makes it unique across branches.
            this.Property(entity => entity.ComNo).HasColumnName("com_no").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            // This is the only column marked as primary key. Its required flag is false, as it is
            // for branch_name and display_flag; every other column in this map is flagged
            // required.
            this.Property(entity => entity.BranchNo).HasColumnName("branch_no").HasRequired(false).HasMaxLength(6).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.BranchName).HasColumnName("branch_name").HasRequired(false).HasMaxLength(30).AddToEntityMapping();
            this.Property(entity => entity.Property).HasColumnName("property").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.BranchMan).HasColumnName("branch_man").HasRequired(true).HasMaxLength(16).AddToEntityMapping();
            this.Property(entity => entity.Address).HasColumnName("address").HasRequired(true).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.Zip).HasColumnName("zip").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            this.Property(entity => entity.BranchEmail).HasColumnName("branch_email").HasRequired(true).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.BranchTel).HasColumnName("branch_tel").HasRequired(true).HasMaxLength(18).AddToEntityMapping();
            this.Property(entity => entity.BranchFax).HasColumnName("branch_fax").HasRequired(true).HasMaxLength(18).AddToEntityMapping();
            this.Property(entity => entity.DisplayFlag).HasColumnName("display_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Other1).HasColumnName("other1").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.Other2).HasColumnName("other2").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.Other3).HasColumnName("other3").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.SheetTag).HasColumnName("sheet_tag").HasRequired(true).HasMaxLength(2).AddToEntityMapping();
            this.Property(entity => entity.Area).HasColumnName("area").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.TradeType).HasColumnName("trade_type").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ComGrant).HasColumnName("com_grant").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Account).HasColumnName("account").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ComInit).HasColumnName("com_init").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.InitDate).HasColumnName("init_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.IndepBal).HasColumnName("indep_bal").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            // dc_no, check_branch_no and yh_branch_no share the six-character width of branch_no,
            // so any branch_no value fits in them.
            this.Property(entity => entity.DcNo).HasColumnName("dc_no").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.ComDateUp).HasColumnName("com_date_up").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.ComDateDown).HasColumnName("com_date_down").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.ComOperUp).HasColumnName("com_oper_up").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.ComOperDown).HasColumnName("com_oper_down").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.CheckFlag).HasColumnName("check_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.CheckSheetNo).HasColumnName("check_sheet_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.CheckBranchNo).HasColumnName("check_branch_no").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.PriceType).HasColumnName("price_type").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.PriceRate).HasColumnName("price_rate").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.YhBranchNo).HasColumnName("yh_branch_no").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            // tran_flag allows twenty characters, unlike the one-character flag columns such as
            // check_flag and display_flag.
            this.Property(entity => entity.TranFlag).HasColumnName("tran_flag").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.DjYw).HasColumnName("dj_yw").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.BranchIp).HasColumnName("branch_ip").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.DmCost).HasColumnName("dm_cost").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            
            // This parameterless call comes after every property chain. To add a column, insert
            // another chain above it so that this call stays last.
            this.AddToEntityMapping();
        }
    }
}
