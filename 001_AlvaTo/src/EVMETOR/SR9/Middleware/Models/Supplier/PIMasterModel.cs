using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;

using EVMETOR.SR9.Middleware.Models.Supplier;

namespace EVMETOR.SR9.Middleware.Models.Supplier
{
    /// <summary>
    /// A standalone sheet header that does not derive from SheetMasterModel. Its dates and amounts
    /// are non-nullable.
    /// </summary>
    public class PIMasterModel 
	{	
	
		/// <summary>
		/// 单据号
		/// </summary>
		public virtual string sheet_no
		{
			get;
			set;
		}

		/// <summary>
		/// 操作类型
		/// </summary>
		public virtual string trans_no
		{
			get;
			set;
		}

		/// <summary>
		/// 仓库代码
		/// </summary>
		public virtual string db_no
		{
			get;
			set;
		}

		/// <summary>
		/// 机构号
		/// </summary>
		public virtual string branch_no
		{
			get;
			set;
		}

		/// <summary>
		/// D机构号
		/// </summary>
		public virtual string d_branch_no
		{
			get;
			set;
		}

		/// <summary>
		/// 凭证号
		/// </summary>
		public virtual string voucher_no
		{
			get;
			set;
		}

		/// <summary>
		/// 往来单位代码
		/// </summary>
		public virtual string supcust_no
		{
			get;
			set;
		}

		/// <summary>
		/// 币种
		/// </summary>
		public virtual string coin_no
		{
			get;
			set;
		}

		/// <summary>
		/// 付款方式
		/// </summary>
		public virtual string pay_way
		{
			get;
			set;
		}

		/// <summary>
		/// 付款日期
		/// </summary>
		public virtual System.DateTime pay_date
		{
			// Non-nullable, so it reads DateTime.MinValue when never set.
			get;
			set;
		}

		/// <summary>
		/// 部门标志
		/// </summary>
		public virtual string dept_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 审批标志
		/// </summary>
		public virtual string approve_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 操作日期
		/// </summary>
		public virtual System.DateTime oper_date
		{
			// Like the other dates here, it cannot hold null and reads DateTime.MinValue when
			// unset.
			get;
			set;
		}

		/// <summary>
		/// 业务日期
		/// </summary>
		public virtual System.DateTime work_date
		{
			get;
			set;
		}

		/// <summary>
		/// 生效日期
		/// </summary>
		public virtual System.DateTime valid_date
		{
			get;
			set;
		}

		/// <summary>
		/// 订购合计金额
		/// </summary>
		public virtual decimal order_amt
		{
			// Non-nullable, so an unset amount reads as 0 rather than null.
			get;
			set;
		}

		/// <summary>
		/// 单据状态
		/// </summary>
		public virtual string order_status
		{
			get;
			set;
		}

		/// <summary>
		/// 下单人
		/// </summary>
		public virtual string order_man
		{
			get;
			set;
		}

		/// <summary>
		/// 操作员
		/// </summary>
		public virtual string oper_id
		{
			get;
			set;
		}

		/// <summary>
		/// 确认人
		/// </summary>
		public virtual string confim_man
		{
			// Bound by this exact name, confim_man.
			get;
			set;
		}

		/// <summary>
		/// 部门代码
		/// </summary>
		public virtual string dept_id
		{
			get;
			set;
		}

		/// <summary>
		/// 销售方式
		/// </summary>
		public virtual string sale_way
		{
			get;
			set;
		}

		/// <summary>
		/// 冲帐标志
		/// </summary>
		public virtual string reverse_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 原单号
		/// </summary>
		public virtual string reverse_sheet
		{
			get;
			set;
		}

		/// <summary>
		/// 直送标识
		/// </summary>
		public virtual string direct_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 传输标志
		/// </summary>
		public virtual string trans_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 板帐产生标志
		/// </summary>
		public virtual string acct_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 其它1(TEL)
		/// </summary>
		public virtual string other1
		{
			get;
			set;
		}

		/// <summary>
		/// 其它2
		/// </summary>
		public virtual string other2
		{
			get;
			set;
		}

		/// <summary>
		/// 其它3
		/// </summary>
		public virtual string other3
		{
			get;
			set;
		}

		/// <summary>
		/// 单据金额
		/// </summary>
		public virtual decimal sheet_amt
		{
			// Reads 0 when unset, as do num1 and num2.
			get;
			set;
		}

		/// <summary>
		/// 传输机构标志
		/// </summary>
		public virtual string branch_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 中央库传输标志
		/// </summary>
		public virtual string com_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 数量合计1
		/// </summary>
		public virtual decimal num1
		{
			get;
			set;
		}

		/// <summary>
		/// 数量合计2
		/// </summary>
		public virtual decimal num2
		{
			get;
			set;
		}

		/// <summary>
		/// 关联进货订单号
		/// </summary>
		public virtual string relate_sheet_no
		{
			get;
			set;
		}

		/// <summary>
		/// 是否形成厂商首营
		/// </summary>
		public virtual string first_cx
		{
			get;
			set;
		}

		/// <summary>
		/// 考虑返利标志
		/// </summary>
		public virtual string rebate_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 数码单标志
		/// </summary>
		public virtual string mp_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 磅码单标志
		/// </summary>
		public virtual string bl_flag
		{
			get;
			set;
		}

		/// <summary>
		/// 单据明细
		/// </summary>
        public virtual System.Collections.Generic.IList<AlvaTo.Models.Supplier.PIRODetailModel> Details
		{
			// Typed as PIRODetailModel lines. The property is not initialised, so it is null until
			// it is assigned.
			get;
			set;
		}


    }
}
