/*
 * Declares SheetDetailInfo, a serializable BaseEntity of string properties plus the decimal
 * Orderno, and SheetDetailInfoMap, which binds it to t_web_supp_sheet_detail_info. Property names
 * are PascalCase, while the columns carry vch_, ch_ or num_ prefixes. Because of this, no column
 * name follows from its property name, and each HasColumnName string must be kept in step by hand.
 * The map gives Property chains to eleven of the twenty-two properties, then calls
 * AddToEntityMapping on itself last.
 */
using System;
using EVMETOR.Core;
using EVMETOR.Core.Utils;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Sys
{
    /// <summary>
    /// 报表明细
    /// </summary>
    [Serializable]
    public class SheetDetailInfo : BaseEntity
    {
        #region Model

        /// <summary>
        /// 主报表
        /// </summary>
        public virtual string Mainname { get; set; }
        /// <summary>
        /// 报表模板
        /// </summary>
        public virtual string Templatename { get; set; }
        /// <summary>
        /// dw名称
        /// </summary>
        public virtual string Dwname { get; set; }
        /// <summary>
        /// 标题label名称
        /// </summary>
        public virtual string Titlelabel { get; set; }
        /// <summary>
        /// 列code
        /// </summary>
        public virtual string Columncode { get; set; }
        /// <summary>
        /// 列头名
        /// </summary>
        public virtual string Headname { get; set; }
        /// <summary>
        /// 列头code
        /// </summary>
        public virtual string Headcode { get; set; }
        /// <summary>
        /// 打印标记
        /// </summary>
        public virtual string Printflag { get; set; }
        /// <summary>
        /// 显示标记
        /// </summary>
        public virtual string Displayflag { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        public virtual decimal Orderno { get; set; }
        /// <summary>
        /// 是否主子报表
        /// </summary>
        public virtual string Masterdetailflag { get; set; }
        /// <summary>
        /// 可修改标记
        /// </summary>
        public virtual string Modifyflag { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public virtual string Typeflag { get; set; }
        /// <summary>
        /// x坐标
        /// </summary>
        public virtual string X { get; set; }
        /// <summary>
        /// y坐标
        /// </summary>
        public virtual string Y { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public virtual string Width { get; set; }
        /// <summary>
        /// 高度
        /// </summary>
        public virtual string Height { get; set; }
        /// <summary>
        /// 颜色
        /// </summary>
        public virtual string Color { get; set; }
        /// <summary>
        /// 字体
        /// </summary>
        public virtual string Font { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public virtual string Fontsize { get; set; }
        /// <summary>
        /// 其他
        /// </summary>
        public virtual string Otherproperty { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public virtual string Operid { get; set; }
        #endregion Model

    }

	/// <summary>
	/// 报表明细 
	///</summary>
   
      public class SheetDetailInfoMap : EntityMappingConfiguration<SheetDetailInfo>
        {
         
            public SheetDetailInfoMap()
            {
                this.Table("t_web_supp_sheet_detail_info");
		        
		        // Mainname, Templatename, Dwname, Columncode and Operid each carry HasPrimaryKey,
		        // so all five are key columns together, and none of the five calls HasRequired.
		        // For example, two rows that agree on the first four values but differ in Operid
		        // are different key values.
		        Property( entity => entity.Mainname)
		        .HasColumnName("vch_mainname")
		        .HasMaxLength(40)
				.HasPrimaryKey()
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Templatename)
		        .HasColumnName("vch_templatename")
		        .HasMaxLength(40)
				.HasPrimaryKey()
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Dwname)
		        .HasColumnName("vch_dwname")
		        .HasMaxLength(40)
				.HasPrimaryKey()
		        .AddToEntityMapping();
		        
		        // Titlelabel, Headcode, Printflag, Displayflag and Orderno are the non-key columns
		        // marked required; Headname is the only optional one.
		        Property( entity => entity.Titlelabel)
		        .HasColumnName("vch_titlelabel")
		        .HasRequired(true)
		        .HasMaxLength(40)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Columncode)
		        .HasColumnName("vch_columncode")
		        .HasMaxLength(50)
				.HasPrimaryKey()
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Headname)
		        .HasColumnName("vch_headname")
		        .HasRequired(false)
		        .HasMaxLength(40)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Headcode)
		        .HasColumnName("vch_headcode")
		        .HasRequired(true)
		        .HasMaxLength(50)
		        .AddToEntityMapping();
		        
		        // Printflag and Displayflag map to single-character ch_ columns, so each holds a
		        // one-character code even though the properties are typed string.
		        Property( entity => entity.Printflag)
		        .HasColumnName("ch_printflag")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.Displayflag)
		        .HasColumnName("ch_displayflag")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        // Orderno is a decimal on the entity, defaulting to 0 when unset, and its column
		        // is declared with length 5.
		        Property( entity => entity.Orderno)
		        .HasColumnName("num_orderno")
		        .HasRequired(true)
		        .HasMaxLength(5)
		        .AddToEntityMapping();

		        // Operid is the last key column and allows up to 8 characters.
		        Property( entity => entity.Operid)
		        .HasColumnName("ch_operid")
		        .HasMaxLength(8)
				.HasPrimaryKey()
		        .AddToEntityMapping();
                // Runs after all eleven Property chains and completes the mapping set up in this
                // constructor.
                this.AddToEntityMapping(); 
            } 
       }
}
