/*
 * Models the header row of a stock-check sheet and declares its mapping onto the t_im_check_master
 * table. CheckMaster carries identifiers, operator and date fields, flags, amounts and spare
 * columns. Nearly all of them are nullable or reference types, so only what the caller sets is
 * present. CheckMasterMap lists all 24 properties in declaration order, each with a column name,
 * required flag and maximum length, and marks sheet_no as the single primary key. The detail lines
 * in t_im_check_detail carry the same sheet_no field, which is the shared value between header and
 * lines.
 */
using System;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Order
{
    [Serializable]
    public class CheckMaster : BaseEntity
    {
        /// <summary>
        /// Header key; detail rows hold a sheet_no property with the same name and a maximum length
        /// of 20.
        /// </summary>
        public virtual string sheet_no { get; set; }
        public virtual string check_no { get; set; }
        public virtual string trans_no { get; set; }
        public virtual string branch_no { get; set; }
        /// <summary>
        /// oper_range, dup_process, approve_flag and com_flag are mapped with a maximum length of
        /// 1, so each holds a single-character code.
        /// </summary>
        public virtual string oper_range { get; set; }
        public virtual string dup_process { get; set; }
        public virtual string oper_id { get; set; }
        /// <summary>
        /// oper_date and work_date are nullable, so a header can exist before either date is
        /// recorded.
        /// </summary>
        public virtual DateTime? oper_date { get; set; }
        public virtual string confirm_man { get; set; }
        public virtual DateTime? work_date { get; set; }
        public virtual string approve_flag { get; set; }
        public virtual string dept_id { get; set; }
        public virtual string check_cls { get; set; }
        /// <summary>
        /// The property and its column are both spelled meno. Renaming the property in code leaves
        /// the column string passed to HasColumnName unchanged, so the two are kept in step by
        /// hand.
        /// </summary>
        public virtual string meno { get; set; }
        public virtual string other1 { get; set; }
        public virtual string other2 { get; set; }
        public virtual decimal? other3 { get; set; }
        public virtual decimal? other4 { get; set; }
        /// <summary>
        /// Nullable here, unlike sheet_amt on WmSheetMaster, so an unsaved header may have no
        /// total.
        /// </summary>
        public virtual decimal? sheet_amt { get; set; }
        public virtual string branch_flag { get; set; }
        public virtual string com_flag { get; set; }
        public virtual decimal? num1 { get; set; }
        public virtual decimal? num2 { get; set; }
        public virtual string shelf_no { get; set; }
    }
    
    public class CheckMasterMap : EntityMappingConfiguration<CheckMaster>
    {
        public CheckMasterMap()
        {
            this.Table("t_im_check_master");

			// sheet_no is the only primary-key column. check_no, trans_no and branch_no, on the
			// lines after it, are the other required fields.
			this.Property(entity => entity.sheet_no).HasColumnName("sheet_no").HasRequired(true).HasMaxLength(20).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.check_no).HasColumnName("check_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            // trans_no is limited to 2 characters and branch_no to 6. Longer values exceed the
            // declared widths.
            this.Property(entity => entity.trans_no).HasColumnName("trans_no").HasRequired(true).HasMaxLength(2).AddToEntityMapping();
            this.Property(entity => entity.branch_no).HasColumnName("branch_no").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.oper_range).HasColumnName("oper_range").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.dup_process).HasColumnName("dup_process").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.oper_id).HasColumnName("oper_id").HasRequired(false).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.oper_date).HasColumnName("oper_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.confirm_man).HasColumnName("confirm_man").HasRequired(false).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.work_date).HasColumnName("work_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.approve_flag).HasColumnName("approve_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.dept_id).HasColumnName("dept_id").HasRequired(false).HasMaxLength(4).AddToEntityMapping();
            // At 256, check_cls is the widest column in this map, wider than the 40 allowed for
            // meno and the other1 and other2 columns.
            this.Property(entity => entity.check_cls).HasColumnName("check_cls").HasRequired(false).HasMaxLength(256).AddToEntityMapping();
            this.Property(entity => entity.meno).HasColumnName("meno").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.other1).HasColumnName("other1").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.other2).HasColumnName("other2").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.other3).HasColumnName("other3").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.other4).HasColumnName("other4").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.sheet_amt).HasColumnName("sheet_amt").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            // branch_flag shares the 6-character width of branch_no, while com_flag right after it
            // is a single character.
            this.Property(entity => entity.branch_flag).HasColumnName("branch_flag").HasRequired(false).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.com_flag).HasColumnName("com_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.num1).HasColumnName("num1").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.num2).HasColumnName("num2").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.shelf_no).HasColumnName("shelf_no").HasRequired(false).HasMaxLength(20).AddToEntityMapping();

            // Final registration, made after all 24 property chains above.
            this.AddToEntityMapping();
        }
    }
}
