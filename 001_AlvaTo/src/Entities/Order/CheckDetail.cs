/*
 * Describes one line of a stock-check sheet as a persistable entity and declares how each property
 * maps onto a column of the t_im_check_detail table. CheckDetail holds the row values.
 * CheckDetailMap's constructor names the table first and then chains one Property call per field,
 * setting column name, required flag, maximum length and, for flow_id alone, the primary-key
 * marker. It ends with a class-level AddToEntityMapping call after all column chains.
 */
using System;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Order
{
    [Serializable]
    public class CheckDetail : BaseEntity
    {
        /// <summary>
        /// The only value-type property here that is not nullable, so a new instance holds 0 until
        /// it is assigned; every price, quantity and date below can stay null.
        /// </summary>
        public virtual decimal flow_id { get; set; }
        public virtual string sheet_no { get; set; }
        public virtual string item_no { get; set; }
        public virtual DateTime? check_date { get; set; }
        public virtual decimal? in_price { get; set; }
        public virtual decimal? sale_price { get; set; }
        public virtual decimal? real_qty { get; set; }
        /// <summary>
        /// Kept as a separate nullable value from real_qty, so a line can carry one count without
        /// the other.
        /// </summary>
        public virtual decimal? recheck_qty { get; set; }
        public virtual string memo { get; set; }
        public virtual string other1 { get; set; }
        public virtual string other2 { get; set; }
        public virtual decimal? other3 { get; set; }
        public virtual decimal? other4 { get; set; }
    }
    
    public class CheckDetailMap : EntityMappingConfiguration<CheckDetail>
    {
        public CheckDetailMap()
        {
            this.Table("t_im_check_detail");

			// flow_id is the only column marked as primary key, so two lines with the same
			// sheet_no and item_no are told apart by flow_id alone.
			this.Property(entity => entity.flow_id).HasColumnName("flow_id").HasRequired(true).HasMaxLength(9).HasPrimaryKey().AddToEntityMapping();
            // sheet_no and item_no are flagged as required in the mapping, but their string
            // properties still accept null in C#, so nothing in the entity stops an unset value.
            this.Property(entity => entity.sheet_no).HasColumnName("sheet_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.item_no).HasColumnName("item_no").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            // check_date is declared with a maximum length of 8, the same width used for date
            // columns in the other maps of this namespace.
            this.Property(entity => entity.check_date).HasColumnName("check_date").HasRequired(false).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.in_price).HasColumnName("in_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.sale_price).HasColumnName("sale_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.real_qty).HasColumnName("real_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.recheck_qty).HasColumnName("recheck_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.memo).HasColumnName("memo").HasRequired(false).HasMaxLength(255).AddToEntityMapping();
            this.Property(entity => entity.other1).HasColumnName("other1").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.other2).HasColumnName("other2").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.other3).HasColumnName("other3").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.other4).HasColumnName("other4").HasRequired(false).HasMaxLength(9).AddToEntityMapping();

            // Runs last, after the table name and every column chain have been declared in this
            // constructor.
            this.AddToEntityMapping();
        }
    }
}
