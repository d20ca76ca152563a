/*
 * Holds one line of a sheet stored in t_wm_sheet_detail, with prices, quantities, tax, cost and
 * discount as non-nullable decimals. The mapping class tWmSheetDetailMap names the table and
 * registers the columns through one chained Property call each. Only flow_id is the primary key,
 * and sale_discount is the only non-key column flagged as required. Because the numeric properties
 * are value types, an instance that is never filled in carries 0 in each of them.
 */
using System;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Order
{
    [Serializable]
    public class WmSheetDetail : BaseEntity
    {
        public virtual decimal flow_id { get; set; }
        public virtual string sheet_no { get; set; }
        public virtual string item_no { get; set; }
        /// <summary>
        /// orgi_price and valid_price are declared here ahead of the quantities, while SheetDetail
        /// lists them after. The mapping uses column names, so this order carries no meaning.
        /// </summary>
        public virtual decimal orgi_price { get; set; }
        public virtual decimal valid_price { get; set; }
        public virtual decimal order_qty { get; set; }
        public virtual decimal real_qty { get; set; }
        public virtual decimal large_qty { get; set; }
        public virtual decimal sub_amt { get; set; }
        public virtual decimal tax { get; set; }
        /// <summary>
        /// cost_price has no counterpart in SheetDetail and is mapped as an optional column with a
        /// maximum length of 9.
        /// </summary>
        public virtual decimal cost_price { get; set; }
        public virtual string other1 { get; set; }
        public virtual string other2 { get; set; }
        public virtual string other3 { get; set; }
        public virtual decimal num1 { get; set; }
        public virtual decimal num2 { get; set; }
        public virtual decimal num3 { get; set; }
        /// <summary>
        /// sale_discount is the one non-key column that the map below marks as required.
        /// </summary>
        public virtual decimal sale_discount { get; set; }
        public virtual decimal purchase_spec { get; set; }
    }
    
    /// <summary>
    /// The class name keeps its t prefix as written; it configures WmSheetDetail.
    /// </summary>
    public class tWmSheetDetailMap : EntityMappingConfiguration<WmSheetDetail>
    {
        public tWmSheetDetailMap()
        {
            this.Table("t_wm_sheet_detail");

            // flow_id alone is the primary key here. sheet_no and item_no on the next two lines
            // are required but not part of the key.
            this.Property(entity => entity.flow_id).HasColumnName("flow_id").HasRequired(true).HasMaxLength(9).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.sheet_no).HasColumnName("sheet_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.item_no).HasColumnName("item_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.orgi_price).HasColumnName("orgi_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.valid_price).HasColumnName("valid_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.order_qty).HasColumnName("order_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.real_qty).HasColumnName("real_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.large_qty).HasColumnName("large_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.sub_amt).HasColumnName("sub_amt").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            // tax keeps the 5-character cap used for the same column in SheetDetail.
            this.Property(entity => entity.tax).HasColumnName("tax").HasRequired(false).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.cost_price).HasColumnName("cost_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.other1).HasColumnName("other1").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.other2).HasColumnName("other2").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.other3).HasColumnName("other3").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.num1).HasColumnName("num1").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.num2).HasColumnName("num2").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.num3).HasColumnName("num3").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            // The required flag here matches the non-nullable decimal type of sale_discount.
            this.Property(entity => entity.sale_discount).HasColumnName("sale_discount").HasRequired(true).HasMaxLength(9).AddToEntityMapping();

            // Final call, made after all the column chains in this constructor.
            this.AddToEntityMapping();
        }
    }
}
