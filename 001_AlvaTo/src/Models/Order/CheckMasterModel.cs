using System;
using System.Collections.Generic;


namespace AlvaTo.Models.Order
{
    /// <summary>
    /// 盘点单表头模型
    /// </summary>
    public class CheckMasterModel
    {
        /// <summary>
        /// 单据号
        /// </summary>
        public virtual string sheet_no { get; set; }

        /// <summary>
        /// 盘点单号
        /// </summary>
        public virtual string check_no { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public virtual string trans_no { get; set; }

        /// <summary>
        /// 操作机构
        /// </summary>
        public virtual string branch_no { get; set; }

        /// <summary>
        /// 盘点范围
        /// </summary>
        public virtual string oper_range { get; set; }

        /// <summary>
        /// 处理方式
        /// </summary>
        public virtual string dup_process { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public virtual string oper_id { get; set; }

        /// <summary>
        /// 操作日期
        /// </summary>
        public virtual DateTime? oper_date { get; set; }

        /// <summary>
        /// 确认人
        /// </summary>
        public virtual string confirm_man { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public virtual DateTime? work_date { get; set; }

        /// <summary>
        /// 审批标志
        /// </summary>
        public virtual string approve_flag { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public virtual string dept_id { get; set; }

        /// <summary>
        /// 盘点方式
        /// </summary>
        public virtual string check_cls { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public virtual string meno { get; set; }

        /// <summary>
        /// 其它1
        /// </summary>
        public virtual string other1 { get; set; }

        /// <summary>
        /// 其它2
        /// </summary>
        public virtual string other2 { get; set; }

        /// <summary>
        /// 其它3
        /// </summary>
        public virtual decimal? other3 { get; set; }

        /// <summary>
        /// 其它4
        /// </summary>
        public virtual decimal? other4 { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        public virtual decimal? sheet_amt { get; set; }

        /// <summary>
        /// 传输机构标志
        /// </summary>
        public virtual string branch_flag { get; set; }

        /// <summary>
        /// 中央库传输标志
        /// </summary>
        public virtual string com_flag { get; set; }

        /// <summary>
        /// 数量合计1
        /// </summary>
        public virtual decimal? num1 { get; set; }

        /// <summary>
        /// 数量合计2
        /// </summary>
        public virtual decimal? num2 { get; set; }

        /// <summary>
        /// 柜组
        /// </summary>
        public virtual string shelf_no { get; set; }
        #region 表头表体信息
        /// <summary>
        /// 机构名称
        /// </summary>
        public virtual string branch_name
        {
            // Display names resolved for the header, kept alongside the stored codes.
            get;
            set;
        }
        /// <summary>
        /// 盘点范围名称
        /// </summary>
        public virtual string oper_range_name
        {
            get;
            set;
        }
        /// <summary>
        /// 确认人名称
        /// </summary>
        public virtual string confirm_name
        {
            get;
            set;
        }

        /// <summary>
        /// 单据明细
        /// </summary>
        public virtual IList<CheckDetailModel> Details
        {
            // Count lines belonging to this sheet_no. The property is not initialised, so it is
            // null until it is assigned.
            get;
            set;
        } 
        #endregion
    }
}
