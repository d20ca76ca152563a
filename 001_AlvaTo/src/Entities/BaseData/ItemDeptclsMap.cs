/*
 * Binds ItemDeptcls to t_bd_item_deptcls, with item_deptclsno as its single primary key column.
 */
using EVMETOR.Core.Data.Mapping;


namespace AlvaTo.Entities.BaseData
{
    public class ItemDeptclsMap : EntityMappingConfiguration<ItemDeptcls>
    {
        public ItemDeptclsMap()
        {
            Table("t_bd_item_deptcls");
            this.Property(entity => entity.ItemDeptclsno).HasColumnName("item_deptclsno").HasRequired(false).HasMaxLength(12).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.ItemDeptclsname).HasColumnName("item_deptclsname").HasRequired(true).HasMaxLength(50).AddToEntityMapping();
            // deptcls_parent matches the twelve-character width of item_deptclsno, so any key
            // value fits as a parent.
            this.Property(entity => entity.DeptclsParent).HasColumnName("deptcls_parent").HasRequired(true).HasMaxLength(12).AddToEntityMapping();

            this.AddToEntityMapping();
        }
    }
}
