using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace AlvaTo.Models.Order
{
    /// <summary>
    /// 配货单表头模型
    /// </summary>
    [Serializable()]
    public class WmSheetMasterModel
    {
        /// <summary>
        /// 单据号
        /// </summary>
        public virtual string sheet_no { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public virtual string trans_no { get; set; }

        /// <summary>
        /// 仓库代码
        /// </summary>
        public virtual string db_no { get; set; }

        /// <summary>
        /// 凭证号
        /// </summary>
        public virtual string voucher_no { get; set; }

        /// <summary>
        /// 机构代码
        /// </summary>
        public virtual string branch_no { get; set; }

        /// <summary>
        /// 往来单位代码
        /// </summary>
        public virtual string supcust_no { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public virtual string pay_way { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public virtual decimal? discount { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public virtual string coin_no { get; set; }

        /// <summary>
        /// 实收金额
        /// </summary>
        public virtual decimal? paid_amt { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public virtual string order_status { get; set; }

        /// <summary>
        /// 审批标志
        /// </summary>
        public virtual string approve_flag { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public virtual string oper_id { get; set; }

        /// <summary>
        /// 下单人
        /// </summary>
        public virtual string order_man { get; set; }

        /// <summary>
        /// 确认人
        /// </summary>
        public virtual string confirm_man { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public virtual string dept_id { get; set; }

        /// <summary>
        /// 业务日期
        /// </summary>
        public virtual DateTime oper_date { get; set; }

        /// <summary>
        /// 操作日期
        /// </summary>
        public virtual DateTime? work_date { get; set; }

        /// <summary>
        /// 合同到期日
        /// </summary>
        public virtual DateTime? valid_date { get; set; }

        /// <summary>
        /// 付款日期
        /// </summary>
        public virtual DateTime? pay_date { get; set; }

        /// <summary>
        /// 销售方式
        /// </summary>
        public virtual string sale_way { get; set; }

        /// <summary>
        /// 冲账标志
        /// </summary>
        public virtual string reverse_flag { get; set; }

        /// <summary>
        /// 原单单号
        /// </summary>
        public virtual string reverse_sheet { get; set; }

        /// <summary>
        /// 传输标志
        /// </summary>
        public virtual string trans_flag { get; set; }

        /// <summary>
        /// 板账产生标志
        /// </summary>
        public virtual string acct_flag { get; set; }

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
        public virtual string other3 { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        public virtual decimal sheet_amt { get; set; }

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
        public virtual decimal num1 { get; set; }

        /// <summary>
        /// 数量合计2
        /// </summary>
        public virtual decimal num2 { get; set; }

        /// <summary>
        /// 全部应付款(不含预付款)
        /// </summary>
        public virtual decimal all_s_pay { get; set; }

        /// <summary>
        /// 本期应付款
        /// </summary>
        public virtual decimal now_s_pay { get; set; }

        /// <summary>
        /// 本期应付预付款
        /// </summary>
        public virtual decimal now_a_pay { get; set; }

        /// <summary>
        /// 信用额度
        /// </summary>
        public virtual decimal credit_amt { get; set; }

        /// <summary>
        /// 报货单号
        /// </summary>
        public virtual string card_no { get; set; }

        /// <summary>
        /// 经营方式
        /// </summary>
        public virtual string mp_flag { get; set; }

        /// <summary>
        /// 下单来源-0：admin端；1：微信端
        /// </summary>
        public virtual string weixin_flag { get; set; }

        /// <summary>
        /// 其它4
        /// </summary>
        public virtual string other4 { get; set; }
        #region 自定义属性
        /// <summary>
        /// Unlike the columns above, the members in this region are not virtual.
        /// </summary>
        public string order_name { get; set; }
        public string supcust_name { get; set; }
        public string branch_name { get; set; }
        /// <summary>
        /// Defaults to false when unset.
        /// </summary>
        public bool sheet_new { get; set; }
        /// <summary>
        /// A string that stays null unless it is set.
        /// </summary>
        public string price_type { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<WmSheetDetailModel> Details { get; set; }
        #endregion
    }
}
