/*
 * Defines the Operator record and OperatorMap, which ties properties to columns of the
 * t_sys_operator table. The map's constructor sets the table, then runs one fluent chain per
 * property giving column name, required flag and maximum length. It ends with AddToEntityMapping
 * on the map itself. Several property names differ from their columns, so the column name in each
 * chain, not the property name, is what the table uses.
 */
using System;

namespace AlvaTo.Entities.Sys
{
    using EVMETOR.Core.Data;
    using EVMETOR.Core.Data.Mapping;
    
    /// <summary>
    /// 操作员对象
    /// </summary>
    [Serializable]
    public class Operator : BaseEntity
    {
        /// <summary>
        /// 操作员代码
        /// </summary>
        public virtual String OperId { get; set; }
        /// <summary>
        /// 操作员姓名
        /// </summary>
        public virtual String OperName { get; set; }
        /// <summary>
        /// 操作员密码
        /// </summary>
        public virtual String Password { get; set; }
        /// <summary>
        /// 操作员状态
        /// </summary>
        public virtual String OperStatus { get; set; }
        /// <summary>
        /// 操作员类型
        /// </summary>
        public virtual String OperType { get; set; }
        /// <summary>
        /// 最后操作时间
        /// </summary>
        public virtual DateTime LastTime { get; set; }
        /// <summary>
        /// 产量基数
        /// </summary>
        public virtual Decimal OutputRate { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public virtual String Branno { get; set; }
        /// <summary>
        /// 数据权限
        /// </summary>
        public virtual String DataGrant { get; set; }
        /// <summary>
        /// 确认密码
        /// </summary>
        public virtual String ConfirmPw { get; set; }
        /// <summary>
        /// 单据下放标志
        /// </summary>
        public virtual String SpFlag { get; set; }
        /// <summary>
        /// 打折范围
        /// </summary>
        public virtual String OperRange { get; set; }
        /// <summary>
        /// 系统类型
        /// </summary>
        public virtual String OperSystem { get; set; }
        /// <summary>
        /// 打折率
        /// </summary>
        public virtual Decimal Discount { get; set; }
    }

    /// <summary>
    /// 操作员对象映射
    /// </summary>
    public class OperatorMap : EntityMappingConfiguration<Operator>
    {
        public OperatorMap()
        {
            this.Table("t_sys_operator");

            // OperId is the primary key, at most four characters; unlike the other chains it makes
            // no HasRequired call.
            this.Property(entity => entity.OperId).HasColumnName("oper_id").HasMaxLength(4).HasPrimaryKey().AddToEntityMapping();
            this.Property(entity => entity.OperName).HasColumnName("oper_name").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            // Password is stored in column oper_pw with a ten-character limit, the same limit as
            // ConfirmPw on confirm_pw.
            this.Property(entity => entity.Password).HasColumnName("oper_pw").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            this.Property(entity => entity.OperStatus).HasColumnName("oper_status").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            // Discount goes to column save_discount and is declared before OperType, so chain
            // order here does not follow property order.
            this.Property(entity => entity.Discount).HasColumnName("save_discount").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.OperType).HasColumnName("oper_type").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            // LastTime is the only DateTime member mapped; its length is given as 8.
            this.Property(entity => entity.LastTime).HasColumnName("last_time").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.OutputRate).HasColumnName("output_rate").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            // Branno maps to branch_no with six characters.
            this.Property(entity => entity.Branno).HasColumnName("branch_no").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            // DataGrant is a single-character column.
            this.Property(entity => entity.DataGrant).HasColumnName("data_grant").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ConfirmPw).HasColumnName("confirm_pw").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            this.Property(entity => entity.OperRange).HasColumnName("oper_range").HasRequired(true).HasMaxLength(4).AddToEntityMapping();

            // Closes the mapping after all twelve property chains.
            this.AddToEntityMapping();
        }
    }
}
