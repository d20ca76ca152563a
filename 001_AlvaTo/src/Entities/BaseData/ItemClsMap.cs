/*
 * Binds ItemCls to table t_bd_item_cls, giving each property its column name, required flag and
 * maximum length in the constructor. Two columns, item_clsno and item_flag, are marked as primary
 * key, so a row is identified by the pair and a class code may appear once per item_flag value.
 */
using EVMETOR.Core.Data.Mapping;


namespace AlvaTo.Entities.BaseData
{
    public class ItemClsMap : EntityMappingConfiguration<ItemCls>
    {
        public ItemClsMap()
        {
            Table("t_bd_item_cls");
            this.Property(entity => entity.ItemClsno).HasColumnName("item_clsno").HasRequired(false).HasMaxLength(12).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.ItemClsname).HasColumnName("item_clsname").HasRequired(false).HasMaxLength(20).AddToEntityMapping();
            // This is the second primary key column. For example, code 01 with flag A and code 01
            // with flag B are distinct rows.
            this.Property(entity => entity.ItemFlag).HasColumnName("item_flag").HasRequired(false).HasMaxLength(1).HasPrimaryKey().AddToEntityMapping();
            // cls_parent has the same twelve-character width as item_clsno, so any class code fits
            // as a parent.
            this.Property(entity => entity.ClsParent).HasColumnName("cls_parent").HasRequired(true).HasMaxLength(12).AddToEntityMapping();
            this.Property(entity => entity.DisplayFlag).HasColumnName("display_flag").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ProfitRate).HasColumnName("profit_rate").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.CompRate).HasColumnName("comp_rate").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.TransFlag).HasColumnName("trans_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();

            this.AddToEntityMapping();
        }
    }
}
