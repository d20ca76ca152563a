/*
 * Defines the PriceFlowMaster entity and its mapping onto t_pc_price_flow_master. PriceFlowMaster
 * is a serializable BaseEntity made only of virtual auto-properties: string codes, DateTime dates
 * and decimal amounts. tPcPriceFlowMasterMap gives each of its thirty properties one Property
 * chain with a column name, a required flag and a maximum length, then calls AddToEntityMapping on
 * itself last. Column names match property names character for character. Most columns are
 * HasRequired(true), while the key column sheet_no is HasRequired(false).
 */
using System;
using EVMETOR.Core;
using EVMETOR.Core.Utils;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;
using AlvaTo.Entities.Supplier;

namespace AlvaTo.Entities.Supplier
{
    /// <summary>
    /// [Serializable] marks the type for .NET runtime serialization, and because every property is
    /// virtual, a subclass can override each accessor.
    /// </summary>
    [Serializable]
    public class PriceFlowMaster : BaseEntity
    {
        #region Model

        /// <summary>
        /// 方案编码
        /// </summary>
        public virtual string sheet_no { get; set; }
        /// <summary>
        /// 店号
        /// </summary>
        public virtual string branch_no { get; set; }
        /// <summary>
        /// 方案类型
        /// </summary>
        public virtual string trans_no { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public virtual DateTime oper_date { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public virtual string oper_id { get; set; }
        /// <summary>
        /// 确认人
        /// </summary>
        public virtual string confirm_man { get; set; }
        /// <summary>
        /// 工作日期
        /// </summary>
        public virtual DateTime work_date { get; set; }
        /// <summary>
        /// 经营部门
        /// </summary>
        public virtual string dept_id { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public virtual DateTime valid_date { get; set; }
        /// <summary>
        /// 是否有效
        /// </summary>
        public virtual string valid_flag { get; set; }
        /// <summary>
        /// 审核标志
        /// </summary>
        public virtual string approve_flag { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public virtual string supcust_no { get; set; }
        /// <summary>
        /// 销售形式
        /// </summary>
        public virtual string sale_way { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public virtual string memo { get; set; }
        /// <summary>
        /// 备用一
        /// </summary>
        public virtual string other1 { get; set; }
        /// <summary>
        /// 备用二
        /// </summary>
        public virtual string other2 { get; set; }
        /// <summary>
        /// 备用三
        /// </summary>
        public virtual string other3 { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public virtual decimal sheet_amt { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public virtual DateTime end_date { get; set; }
        /// <summary>
        /// 开始日期2
        /// </summary>
        public virtual DateTime start_date1 { get; set; }
        /// <summary>
        /// 结束日期2
        /// </summary>
        public virtual DateTime end_date1 { get; set; }
        /// <summary>
        /// 全单店标志
        /// </summary>
        public virtual string branch_flag { get; set; }
        /// <summary>
        /// 周
        /// </summary>
        public virtual string week { get; set; }
        /// <summary>
        /// 是否分公司处理
        /// </summary>
        public virtual string com_flag { get; set; }
        /// <summary>
        /// 数字一
        /// </summary>
        public virtual decimal num1 { get; set; }
        /// <summary>
        /// 数字二
        /// </summary>
        public virtual decimal num2 { get; set; }

        /// <summary>
        /// chgtype, like the three list properties after it, has no XML summary. Its only
        /// constraints are in the map below: a 10-character limit and HasRequired(false). It is the
        /// only one of these four that is not required.
        /// </summary>
        public virtual string chgtype { get; set; }

        /// <summary>
        /// branchlist maps to a required column of up to 255 characters.
        /// </summary>
        public virtual string branchlist { get; set; }

        /// <summary>
        /// cls_brand_list has the same required 255-character column as branchlist.
        /// </summary>
        public virtual string cls_brand_list { get; set; }

        /// <summary>
        /// noitem_list has the largest limit in this map, 1000 characters, against 255 for the
        /// other two list columns.
        /// </summary>
        public virtual string noitem_list { get; set; }

        #endregion Model
    }

		
      /// <summary>
      /// This map's name differs from the entity's name, so it is the generic argument
      /// PriceFlowMaster that ties the two together; search by that type when looking for this
      /// entity's mapping.
      /// </summary>
      public class tPcPriceFlowMasterMap : EntityMappingConfiguration<PriceFlowMaster>
        {
         
            public tPcPriceFlowMasterMap()
            {
                // Literal table name; it must match the database table exactly.
                this.Table("t_pc_price_flow_master");
		        		
		        // sheet_no is the sole HasPrimaryKey column and is configured HasRequired(false).
		        // Only four columns are not marked required: sheet_no, branch_no, oper_id and
		        // chgtype.
		        Property( entity => entity.sheet_no)
		        .HasColumnName("sheet_no")
		        .HasRequired(false)
		        .HasMaxLength(20)
				.HasPrimaryKey()
		        .AddToEntityMapping();
		        
		        Property( entity => entity.branch_no)
		        .HasColumnName("branch_no")
		        .HasRequired(false)
		        .HasMaxLength(6)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.trans_no)
		        .HasColumnName("trans_no")
		        .HasRequired(true)
		        .HasMaxLength(2)
		        .AddToEntityMapping();
		        
		        // oper_date, work_date, valid_date, end_date, start_date1 and end_date1 are
		        // non-nullable DateTime on the entity, so an unset one holds DateTime.MinValue
		        // rather than null. Each is mapped as required with length 8.
		        Property( entity => entity.oper_date)
		        .HasColumnName("oper_date")
		        .HasRequired(true)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.oper_id)
		        .HasColumnName("oper_id")
		        .HasRequired(false)
		        .HasMaxLength(4)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.confirm_man)
		        .HasColumnName("confirm_man")
		        .HasRequired(true)
		        .HasMaxLength(4)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.work_date)
		        .HasColumnName("work_date")
		        .HasRequired(true)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.dept_id)
		        .HasColumnName("dept_id")
		        .HasRequired(true)
		        .HasMaxLength(4)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.valid_date)
		        .HasColumnName("valid_date")
		        .HasRequired(true)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.valid_flag)
		        .HasColumnName("valid_flag")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.approve_flag)
		        .HasColumnName("approve_flag")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.supcust_no)
		        .HasColumnName("supcust_no")
		        .HasRequired(true)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.sale_way)
		        .HasColumnName("sale_way")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        // memo allows 255 characters, while other1, other2 and other3 below allow only 20
		        // each.
		        Property( entity => entity.memo)
		        .HasColumnName("memo")
		        .HasRequired(true)
		        .HasMaxLength(255)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.other1)
		        .HasColumnName("other1")
		        .HasRequired(true)
		        .HasMaxLength(20)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.other2)
		        .HasColumnName("other2")
		        .HasRequired(true)
		        .HasMaxLength(20)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.other3)
		        .HasColumnName("other3")
		        .HasRequired(true)
		        .HasMaxLength(20)
		        .AddToEntityMapping();
		        
		        // sheet_amt, num1 and num2 are decimal on the entity and default to 0 when never
		        // set; each is mapped with length 9.
		        Property( entity => entity.sheet_amt)
		        .HasColumnName("sheet_amt")
		        .HasRequired(true)
		        .HasMaxLength(9)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.end_date)
		        .HasColumnName("end_date")
		        .HasRequired(true)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.start_date1)
		        .HasColumnName("start_date1")
		        .HasRequired(true)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.end_date1)
		        .HasColumnName("end_date1")
		        .HasRequired(true)
		        .HasMaxLength(8)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.branch_flag)
		        .HasColumnName("branch_flag")
		        .HasRequired(true)
		        .HasMaxLength(6)
		        .AddToEntityMapping();
		        
		        // week is the only column in this map with a limit of 7.
		        Property( entity => entity.week)
		        .HasColumnName("week")
		        .HasRequired(true)
		        .HasMaxLength(7)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.com_flag)
		        .HasColumnName("com_flag")
		        .HasRequired(true)
		        .HasMaxLength(1)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.num1)
		        .HasColumnName("num1")
		        .HasRequired(true)
		        .HasMaxLength(9)
		        .AddToEntityMapping();
		        
		        Property( entity => entity.num2)
		        .HasColumnName("num2")
		        .HasRequired(true)
		        .HasMaxLength(9)
		        .AddToEntityMapping();

		        Property(entity => entity.chgtype)
		        .HasColumnName("chgtype")
		        .HasRequired(false)
		        .HasMaxLength(10)
		        .AddToEntityMapping();

                Property(entity => entity.branchlist)
                .HasColumnName("branchlist")
                .HasRequired(true)
                .HasMaxLength(255)
                .AddToEntityMapping();

                Property(entity => entity.cls_brand_list)
                .HasColumnName("cls_brand_list")
                .HasRequired(true)
                .HasMaxLength(255)
                .AddToEntityMapping();

                Property(entity => entity.noitem_list)
                .HasColumnName("noitem_list")
                .HasRequired(true)
                .HasMaxLength(1000)
                .AddToEntityMapping();

                // Runs after all thirty Property chains; new columns are added above it in the
                // same form as the others.
                this.AddToEntityMapping(); 
            } 
       }
}
