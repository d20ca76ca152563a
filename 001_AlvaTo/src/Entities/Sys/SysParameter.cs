/*
 * Defines SysParameter, one name-value row of the t_sys_system table, and SysParameterMap, which
 * ties each property to a column in its constructor. Parameter is the primary key, so each name
 * appears once. Value holds the setting as text of up to sixty characters. The remaining fields
 * are descriptive or flag columns mapped the same way.
 */
using System;

namespace AlvaTo.Entities.Sys
{
    using EVMETOR.Core.Data;
    using EVMETOR.Core.Data.Mapping;
    
    /// <summary>
    /// 系统参数对象
    /// </summary>
    [Serializable]
    public class SysParameter : BaseEntity
    {
        /// <summary>
        /// 名称
        /// </summary>
        public virtual String Parameter { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public virtual String Value { get; set; }
        /// <summary>
        /// 值说明
        /// </summary>
        public virtual String Explain { get; set; }
        /// <summary>
        /// 已修改
        /// </summary>
        public virtual String IsChanged { get; set; }
        /// <summary>
        /// 参数描述
        /// </summary>
        public virtual String SysVarDesc { get; set; }
        /// <summary>
        /// 专卖标志
        /// </summary>
        public virtual String SysVerFlag { get; set; }
        /// <summary>
        /// 已启用
        /// </summary>
        public virtual String SysInited { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual String Memo { get; set; }
        /// <summary>
        /// 文字超长
        /// </summary>
        public virtual String File { get; set; }
    }
    
    /// <summary>
    /// 系统参数对象映射
    /// </summary>
    public class SysParameterMap : EntityMappingConfiguration<SysParameter>
    {
        public SysParameterMap()
        {
            this.Table("t_sys_system");
            
            // Parameter maps to sys_var_id, up to twenty characters.
            this.Property(entity => entity.Parameter).HasColumnName("sys_var_id").HasMaxLength(20).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.Value).HasColumnName("sys_var_value").HasRequired(false).HasMaxLength(60).AddToEntityMapping();
            // Explain maps to sys_var_name rather than to a column named after the property, while
            // SysVarDesc maps to sys_var_desc.
            this.Property(entity => entity.Explain).HasColumnName("sys_var_name").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            // IsChanged is a two-character column; SysVerFlag and SysInited are one character
            // each.
            this.Property(entity => entity.IsChanged).HasColumnName("is_changed").HasRequired(true).HasMaxLength(2).AddToEntityMapping();
            this.Property(entity => entity.SysVarDesc).HasColumnName("sys_var_desc").HasRequired(true).HasMaxLength(100).AddToEntityMapping();
            this.Property(entity => entity.SysVerFlag).HasColumnName("sys_ver_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.SysInited).HasColumnName("sys_inited").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Memo).HasColumnName("memo").HasRequired(true).HasMaxLength(255).AddToEntityMapping();
            // File maps to vch_file with an 8000-character limit, by far the widest column in this
            // map.
            this.Property(entity => entity.File).HasColumnName("vch_file").HasRequired(true).HasMaxLength(8000).AddToEntityMapping();
            
            // Runs after the nine property chains.
            this.AddToEntityMapping();
        }
    }
}
