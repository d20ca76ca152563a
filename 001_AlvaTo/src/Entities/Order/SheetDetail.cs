/*
 * Represents one item line of a sheet in t_pm_sheet_detail and declares the column mapping for it.
 * SheetDetail uses non-nullable decimals and a non-nullable DateTime throughout. An instance built
 * in code therefore holds 0 or DateTime.MinValue in any field not set, never null. SheetDetailMap
 * marks three columns as primary key, then maps the remaining fields as optional with their
 * maximum lengths. A class-level AddToEntityMapping call comes last.
 */
using System;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Order
{
    [Serializable]
    public class SheetDetail : BaseEntity
    {
        /// <summary>
        /// Every decimal in this class is non-nullable, although the mapping flags most of them as
        /// not required. A row read back with an empty column therefore has no null to land in.
        /// </summary>
        public virtual decimal flow_id { get; set; }
        public virtual string sheet_no { get; set; }
        public virtual string item_no { get; set; }
        public virtual decimal order_qty { get; set; }
        public virtual decimal real_qty { get; set; }
        public virtual decimal large_qty { get; set; }
        public virtual decimal orgi_price { get; set; }
        public virtual decimal valid_price { get; set; }
        /// <summary>
        /// sub_amt is a stored field next to real_qty and valid_price; nothing in this class
        /// computes it from them.
        /// </summary>
        public virtual decimal sub_amt { get; set; }
        public virtual decimal tax { get; set; }
        /// <summary>
        /// A DateTime that is never assigned keeps its default, DateTime.MinValue, rather than
        /// null.
        /// </summary>
        public virtual DateTime valid_date { get; set; }
        public virtual string other1 { get; set; }
        public virtual string other2 { get; set; }
        public virtual string other3 { get; set; }
        public virtual decimal num1 { get; set; }
        public virtual decimal num2 { get; set; }
        public virtual decimal num3 { get; set; }
        /// <summary>
        /// dh_branch_no is mapped with the same 6-character width as branch_no on the check header.
        /// </summary>
        public virtual string dh_branch_no { get; set; }
        public virtual decimal route_qty { get; set; }
        public virtual decimal yh_qty { get; set; }
        public virtual string stop_flag { get; set; }
        /// <summary>
        /// fk_flow_id is a plain decimal that is mapped as optional; no relation to another entity
        /// is declared for it here.
        /// </summary>
        public virtual decimal fk_flow_id { get; set; }
    }
    
    public class SheetDetailMap : EntityMappingConfiguration<SheetDetail>
    {
        public SheetDetailMap()
        {
            this.Table("t_pm_sheet_detail");

			// flow_id, sheet_no and item_no each call HasPrimaryKey, forming a three-part key.
			// This differs from CheckDetail and WmSheetDetail, where flow_id is the key on its
			// own.
			this.Property(entity => entity.flow_id).HasColumnName("flow_id").HasRequired(true).HasMaxLength(9).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.sheet_no).HasColumnName("sheet_no").HasRequired(true).HasMaxLength(20).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.item_no).HasColumnName("item_no").HasRequired(true).HasMaxLength(20).HasPrimaryKey().AddToEntityMapping();
            // Each chain from here down passes HasRequired(false), even where the C# property is a
            // value type.
            this.Property(entity => entity.order_qty).HasColumnName("order_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.real_qty).HasColumnName("real_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.large_qty).HasColumnName("large_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.orgi_price).HasColumnName("orgi_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.valid_price).HasColumnName("valid_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.sub_amt).HasColumnName("sub_amt").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            // tax is capped at 5, narrower than the 9 used for the other numeric columns.
            this.Property(entity => entity.tax).HasColumnName("tax").HasRequired(false).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.valid_date).HasColumnName("valid_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.other1).HasColumnName("other1").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.other2).HasColumnName("other2").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.other3).HasColumnName("other3").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.num1).HasColumnName("num1").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.num2).HasColumnName("num2").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.num3).HasColumnName("num3").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.dh_branch_no).HasColumnName("dh_branch_no").HasRequired(false).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.route_qty).HasColumnName("route_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.yh_qty).HasColumnName("yh_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            // stop_flag is a single-character code, mapped with a maximum length of 1.
            this.Property(entity => entity.stop_flag).HasColumnName("stop_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.fk_flow_id).HasColumnName("fk_flow_id").HasRequired(false).HasMaxLength(9).AddToEntityMapping();

            // Runs once, after the three key columns and the optional columns have all been
            // declared.
            this.AddToEntityMapping();
        }
    }
}
