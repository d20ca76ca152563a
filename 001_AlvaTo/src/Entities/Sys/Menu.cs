/*
 * Defines the Menu record and its MenuMap, which binds properties to columns of the t_sys_menu
 * table, each with a column name, a required flag and a maximum length. Menu is a plain set of
 * virtual auto-properties derived from BaseEntity. MenuMap does all its work in its constructor:
 * it declares the table first, then runs one fluent chain per property, then makes a last
 * AddToEntityMapping call on the map itself.
 */
using System;

namespace AlvaTo.Entities.Sys
{
    using EVMETOR.Core.Data;
    using EVMETOR.Core.Data.Mapping;
    
    /// <summary>
    /// 菜单对象
    /// </summary>
    [Serializable]
    public class Menu : BaseEntity
    {
        /// <summary>
        /// 菜单代码
        /// </summary>
        public virtual String MenuId { get; set; }
        /// <summary>
        /// 菜单名称
        /// </summary>
        public virtual String MenuName { get; set; }
        /// <summary>
        /// 菜单编码
        /// </summary>
        public virtual String MenuCode { get; set; }
        /// <summary>
        /// 菜单类型
        /// </summary>
        public virtual String MenuType { get; set; }
        /// <summary>
        /// 打开类型
        /// </summary>
        public virtual String OpenType { get; set; }
        /// <summary>
        /// 打开参数
        /// </summary>
        public virtual String OpenParameter { get; set; }
        /// <summary>
        /// 子单位可用标志
        /// </summary>
        public virtual String Branflag { get; set; }
        /// <summary>
        /// 直营单位可用标志
        /// </summary>
        public virtual String NormalFlag { get; set; }
        /// <summary>
        /// 扩充标志1
        /// </summary>
        public virtual String Flag1 { get; set; }
        /// <summary>
        /// 扩充标志2
        /// </summary>
        public virtual String Flag2 { get; set; }
        /// <summary>
        /// 扩充标志3
        /// </summary>
        public virtual String Flag3 { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual String Memo { get; set; }
        /// <summary>
        /// 菜单名称(用于KM)
        /// </summary>
        public virtual String MenuDfName { get; set; }
        /// <summary>
        /// 助记符
        /// </summary>
        public virtual String MenuRem { get; set; }
        /// <summary>
        /// 图标名称
        /// </summary>
        public virtual String IcoName { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public virtual Decimal SortNo { get; set; }
        /// <summary>
        /// 系统类型
        /// </summary>
        public virtual String SystemNo { get; set; }
    }
    
    /// <summary>
    /// 菜单对象映射
    /// </summary>
    public class MenuMap : EntityMappingConfiguration<Menu>
    {
        public MenuMap()
        {
            this.Table("t_sys_menu");
            
            // MenuId is the property marked as primary key, with a maximum length of four, so menu
            // codes longer than that do not fit the declared column.
            this.Property(entity => entity.MenuId).HasColumnName("menu_id").HasRequired(false).HasMaxLength(4).HasPrimaryKey().AddToEntityMapping();
            // Only MenuId and MenuName are declared not required; every later chain passes
            // HasRequired(true).
            this.Property(entity => entity.MenuName).HasColumnName("menu_name").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            this.Property(entity => entity.MenuCode).HasColumnName("menu_code").HasRequired(true).HasMaxLength(80).AddToEntityMapping();
            this.Property(entity => entity.MenuType).HasColumnName("menu_type").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            // OpenType, NormalFlag, Flag1 and Flag3 are single-character columns (length 1), while
            // Flag2 allows ten.
            this.Property(entity => entity.OpenType).HasColumnName("open_type").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.OpenParameter).HasColumnName("open_parameter").HasRequired(true).HasMaxLength(80).AddToEntityMapping();
            // Property Branflag maps to column branch_flag, so a search by either spelling finds
            // only one side of the pair.
            this.Property(entity => entity.Branflag).HasColumnName("branch_flag").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.NormalFlag).HasColumnName("normal_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Flag1).HasColumnName("flag1").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Flag2).HasColumnName("flag2").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            this.Property(entity => entity.Flag3).HasColumnName("flag3").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            // Memo allows 255 characters, the longest limit in this map.
            this.Property(entity => entity.Memo).HasColumnName("memo").HasRequired(true).HasMaxLength(255).AddToEntityMapping();
            this.Property(entity => entity.MenuRem).HasColumnName("menu_rem").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            // SortNo is the one non-string member mapped here, a Decimal given a length limit of
            // 9.
            this.Property(entity => entity.SortNo).HasColumnName("sort_no").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.SystemNo).HasColumnName("system_no").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            
            // Runs after all fifteen property chains, as the last step of the mapping.
            this.AddToEntityMapping();
        }
    }
}
