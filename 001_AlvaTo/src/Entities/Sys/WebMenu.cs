/*
 * Declares WebMenu, a serializable BaseEntity of virtual auto-properties, and tWebMenuMap, which
 * binds all fifteen of its properties to snake_case columns of t_web_menu. For each property the
 * map sets a column name, a required flag and a length. It keys the table on menu_id alone and
 * calls AddToEntityMapping on itself after every chain.
 */
using System;
using EVMETOR.Core;
using EVMETOR.Core.Utils;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Sys
{
    /// <summary>
    /// 菜单表
    /// </summary>
    [Serializable]
    public class WebMenu : BaseEntity
    {
        #region Model

        /// <summary>
        /// 菜单编号
        /// </summary>
        public virtual string MenuId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public virtual string MenuName { get; set; }
        /// <summary>
        /// 分类标记：标题[1]超链接指title[2]
        /// </summary>
        public virtual string MenuType { get; set; }
        /// <summary>
        /// 菜单级次
        /// </summary>
        public virtual string MenuClass { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public virtual string MenuIcon { get; set; }
        /// <summary>
        /// url
        /// </summary>
        public virtual string MenuUrl { get; set; }
        /// <summary>
        /// 父编号
        /// </summary>
        public virtual string ParentId { get; set; }
        /// <summary>
        /// 是否显示页面
        /// </summary>
        public virtual bool IsShowPage { get; set; }
        /// <summary>
        /// 是否显示管理平台
        /// </summary>
        public virtual bool IsShowAdmin { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public virtual decimal SortNo { get; set; }
        /// <summary>
        /// 备用1
        /// </summary>
        public virtual string Other1 { get; set; }
        /// <summary>
        /// 备用2
        /// </summary>
        public virtual string Other2 { get; set; }
        /// <summary>
        /// 备用3
        /// </summary>
        public virtual string Other3 { get; set; }
        /// <summary>
        /// 备用4
        /// </summary>
        public virtual string Other4 { get; set; }
        /// <summary>
        /// 备用5
        /// </summary>
        public virtual string Other5 { get; set; }
        #endregion
    }


      /// <summary>
      /// The map's name differs from the WebMenu entity it configures; the generic argument is what
      /// ties the two together.
      /// </summary>
      public class tWebMenuMap : EntityMappingConfiguration<WebMenu>
        {
         
            public tWebMenuMap()
            {
                this.Table("t_web_menu");
		        		
		        // menu_id is the sole key column, required, with up to 10 characters. parent_id
		        // below uses the same 10-character limit and is also required, so every row must
		        // carry a parent value that fits the width of a menu id.
		        Property( entity => entity.MenuId)
		        .HasColumnName("menu_id")
		        .HasRequired(true)
		        .HasMaxLength(10)
				.HasPrimaryKey()
		        .AddToEntityMapping();
		        
		        Property( entity => entity.MenuName)
		        .HasColumnName("menu_name")
		        .HasRequired(true)
		        .HasMaxLength(100)
		        .AddToEntityMapping();
		        
		        // menu_type is a single required character.
		        Property( entity => entity.MenuType)
		        .HasColumnName("menu_type")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.MenuClass)
		        .HasColumnName("menu_class")
		        .HasRequired(true)
		        .HasMaxLength(5)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.MenuIcon)
		        .HasColumnName("menu_icon")
		        .HasRequired(false)
		        .HasMaxLength(30)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.MenuUrl)
		        .HasColumnName("menu_url")
		        .HasRequired(false)
		        .HasMaxLength(200)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.ParentId)
		        .HasColumnName("parent_id")
		        .HasRequired(true)
		        .HasMaxLength(10)
		        .AddToEntityMapping();
		        
		        // IsShowPage and IsShowAdmin are bool on the entity, but their columns are
		        // declared with length 1; both are required.
		        Property( entity => entity.IsShowPage)
		        .HasColumnName("is_show_page")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.IsShowAdmin)
		        .HasColumnName("is_show_admin")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        // SortNo is decimal, defaulting to 0 when unset, with length 5. menu_class above
		        // also uses length 5, although MenuClass is a string.
		        Property( entity => entity.SortNo)
		        .HasColumnName("sort_no")
		        .HasRequired(true)
		        .HasMaxLength(5)
		        .AddToEntityMapping();
		        
		        // Other1 to Other5 are all optional and capped at 30 characters each, so they can
		        // be filled or left empty independently.
		        Property( entity => entity.Other1)
		        .HasColumnName("other1")
		        .HasRequired(false)
		        .HasMaxLength(30)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Other2)
		        .HasColumnName("other2")
		        .HasRequired(false)
		        .HasMaxLength(30)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Other3)
		        .HasColumnName("other3")
		        .HasRequired(false)
		        .HasMaxLength(30)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Other4)
		        .HasColumnName("other4")
		        .HasRequired(false)
		        .HasMaxLength(30)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Other5)
		        .HasColumnName("other5")
		        .HasRequired(false)
		        .HasMaxLength(30)
		        .AddToEntityMapping();
                // Runs after all fifteen Property chains and completes the constructor's mapping.
                this.AddToEntityMapping(); 
            } 
       }

}
