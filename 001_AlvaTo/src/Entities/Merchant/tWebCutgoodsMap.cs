/*
 * Binds CutgoodsInfo to table t_web_chopgoods_info. That name differs from both the entity and the
 * map class, so the table is found only through the Table call. Each chain reuses the property
 * name as the column name, sets the required flag and maximum length, and ends with
 * AddToEntityMapping. A final parameterless call follows the last chain.
 */
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Merchant
{
    public class tWebCutgoodsMap : EntityMappingConfiguration<CutgoodsInfo>
    {
        /// <summary>
        /// Default constructor
        /// </summary> 
        public tWebCutgoodsMap()
        {
            Table("t_web_chopgoods_info");

            // sheet_no alone is the primary key, and item_no is not part of it.
            this.Property(entity => entity.sheet_no).HasColumnName("sheet_no").HasRequired(false).HasMaxLength(20).HasPrimaryKey().AddToEntityMapping();                          
            this.Property(entity => entity.item_no).HasColumnName("item_no").HasRequired(false).HasMaxLength(20).AddToEntityMapping();                                          
            this.Property(entity => entity.item_size).HasColumnName("item_size").HasRequired(true).HasMaxLength(20).AddToEntityMapping();                                       
            // sheet_no, item_no and purchase_qty are the columns declared not required; every
            // other column here is flagged required.
            this.Property(entity => entity.purchase_qty).HasColumnName("purchase_qty").HasRequired(false).HasMaxLength(9).AddToEntityMapping();                                 
            this.Property(entity => entity.begin_date).HasColumnName("begin_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();                                      
            this.Property(entity => entity.end_date).HasColumnName("end_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();                                          
            this.Property(entity => entity.oper_date).HasColumnName("oper_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();                                        
            // delivery_cycle is an int and the three date columns are DateTime, yet each is given
            // a maximum length just like the string columns.
            this.Property(entity => entity.delivery_cycle).HasColumnName("delivery_cycle").HasRequired(true).HasMaxLength(9).AddToEntityMapping();                              
            this.Property(entity => entity.approve_flag).HasColumnName("approve_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();                                   
            this.Property(entity => entity.oper_id).HasColumnName("oper_id").HasRequired(true).HasMaxLength(4).AddToEntityMapping();                                           
            this.Property(entity => entity.UserType).HasColumnName("UserType").HasRequired(true).HasMaxLength(1).AddToEntityMapping();                                          
            // At 255 characters, memo is the widest column in this map.
            this.Property(entity => entity.memo).HasColumnName("memo").HasRequired(true).HasMaxLength(255).AddToEntityMapping(); 
            this.AddToEntityMapping();
        }
    }
}
