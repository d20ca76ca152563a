using System;

using EVMETOR.Core.Data;

namespace AlvaTo.Entities.Order
{
    #region 实体类

    /// <summary>
    ///
    /// 实体类
    /// </summary>

    [Serializable]
    public class SheetMaster : BaseEntity
    {
        #region Model

        /// <summary>
        ///
        /// 单据编号
        /// </summary>
        public virtual string sheet_no { get; set; }

        /// <summary>
        ///
        /// 业务类别代码
        /// </summary>
        public virtual string trans_no { get; set; }

        /// <summary>
        ///
        /// 管制库
        /// </summary>
        public virtual string db_no { get; set; }

        /// <summary>
        ///
        /// 门店编号
        /// </summary>
        public virtual string branch_no { get; set; }

        /// <summary>
        ///
        /// 调入门店
        /// </summary>
        public virtual string d_branch_no { get; set; }

        /// <summary>
        ///
        /// 凭证编号
        /// </summary>
        public virtual string voucher_no { get; set; }

        /// <summary>
        ///
        /// 供应商编号
        /// </summary>
        public virtual string supcust_no { get; set; }

        /// <summary>
        ///
        /// 币别编码
        /// </summary>
        public virtual string coin_no { get; set; }

        /// <summary>
        ///
        /// 付款方式
        /// </summary>
        public virtual string pay_way { get; set; }

        /// <summary>
        ///
        /// 付款日期
        /// </summary>
        public virtual DateTime? pay_date { get; set; }

        /// <summary>
        ///
        /// 订货部门签核否
        /// </summary>
        public virtual string dept_flag { get; set; }

        /// <summary>
        ///
        /// 单据审核否
        /// </summary>
        public virtual string approve_flag { get; set; }

        /// <summary>
        ///
        /// 建档日期
        /// </summary>
        public virtual DateTime? oper_date { get; set; }

        /// <summary>
        ///
        /// 交货日期
        /// </summary>
        public virtual DateTime? work_date { get; set; }

        /// <summary>
        ///
        /// 订单有效日期
        /// </summary>
        public virtual DateTime? valid_date { get; set; }

        /// <summary>
        ///
        /// 单据金额
        /// </summary>
        public virtual decimal? order_amt { get; set; }

        /// <summary>
        ///
        /// 单据的状态
        /// </summary>
        public virtual string order_status { get; set; }

        /// <summary>
        ///
        /// 订货人
        /// </summary>
        public virtual string order_man { get; set; }

        /// <summary>
        ///
        /// 建档人
        /// </summary>
        public virtual string oper_id { get; set; }

        /// <summary>
        ///
        /// 签核人
        /// </summary>
        public virtual string confirm_man { get; set; }

        /// <summary>
        ///
        /// 订货部门
        /// </summary>
        public virtual string dept_id { get; set; }

        /// <summary>
        ///
        /// 销售方式
        /// </summary>
        public virtual string sale_way { get; set; }

        /// <summary>
        ///
        /// 冲销否
        /// </summary>
        public virtual string reverse_flag { get; set; }

        /// <summary>
        ///
        /// 冲销单号
        /// </summary>
        public virtual string reverse_sheet { get; set; }

        /// <summary>
        ///
        /// 直送否
        /// </summary>
        public virtual string direct_flag { get; set; }

        /// <summary>
        ///
        /// 配送否
        /// </summary>
        public virtual string trans_flag { get; set; }

        /// <summary>
        ///
        /// 结单否
        /// </summary>
        public virtual string acct_flag { get; set; }

        /// <summary>
        ///
        /// 备注一
        /// </summary>
        public virtual string other1 { get; set; }

        /// <summary>
        ///
        /// 备注二
        /// </summary>
        public virtual string other2 { get; set; }

        /// <summary>
        ///
        /// 备注三
        /// </summary>
        public virtual string other3 { get; set; }

        /// <summary>
        ///
        /// 订货量
        /// </summary>
        public virtual decimal? sheet_amt { get; set; }

        /// <summary>
        ///
        /// 分支机构标示
        /// </summary>
        public virtual string branch_flag { get; set; }

        /// <summary>
        ///
        /// 混合单否
        /// </summary>
        public virtual string com_flag { get; set; }

        /// <summary>
        ///
        /// 预留数字1
        /// </summary>
        public virtual decimal? num1 { get; set; }

        /// <summary>
        ///
        /// 预留数字2
        /// </summary>
        public virtual decimal? num2 { get; set; }

        /// <summary>
        ///
        /// 关联单据号
        /// </summary>
        public virtual string relate_sheet_no { get; set; }

        /// <summary>
        ///
        /// 继承促销单标记
        /// </summary>
        public virtual string first_cx { get; set; }

        /// <summary>
        ///
        /// 返端否
        /// </summary>
        public virtual string rebate_flag { get; set; }

        /// <summary>
        ///
        /// 周期单标记
        /// </summary>
        public virtual string mp_flag { get; set; }

        /// <summary>
        ///
        /// 零售标记
        /// </summary>
        public virtual string bl_flag { get; set; }

        /// <summary>
        ///
        /// 合作伙伴类型
        /// </summary>
        public virtual string other4 { get; set; }

        #endregion Model

        #region 构造函数

        /// <summary>
        ///
        /// 构造函数
        /// </summary>
        public SheetMaster()
        {
        }

        #endregion 构造函数
    }

    #endregion 实体类
}
