using System;


namespace AlvaTo.Models.Order
{
    /// <summary>
    /// 单据明细
    /// </summary>
    public class SheetDetailModel
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public virtual decimal flow_id { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public virtual string sheet_no { get; set; }

        /// <summary>
        /// 商品货号
        /// </summary>
        public virtual string item_no { get; set; }

        /// <summary>
        /// 订购数量
        /// </summary>
        public virtual decimal order_qty { get; set; }

        /// <summary>
        /// 成交数量
        /// </summary>
        public virtual decimal real_qty { get; set; }

        /// <summary>
        /// 大包装数量
        /// </summary>
        public virtual decimal large_qty { get; set; }

        /// <summary>
        /// 原单价
        /// </summary>
        public virtual decimal orgi_price { get; set; }

        /// <summary>
        /// 入账价
        /// </summary>
        public virtual decimal valid_price { get; set; }

        /// <summary>
        /// 进价金额
        /// </summary>
        public virtual decimal sub_amt { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public virtual decimal tax { get; set; }

        /// <summary>
        /// 失效期
        /// </summary>
        public virtual DateTime valid_date { get; set; }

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
        /// 其它4
        /// </summary>
        public virtual decimal num1 { get; set; }

        /// <summary>
        /// 其它5
        /// </summary>
        public virtual decimal num2 { get; set; }

        /// <summary>
        /// 其它6
        /// </summary>
        public virtual decimal num3 { get; set; }

        /// <summary>
        /// 叨货机构
        /// </summary>
        public virtual string dh_branch_no { get; set; }

        /// <summary>
        /// 派车数量
        /// </summary>
        public virtual decimal route_qty { get; set; }

        /// <summary>
        /// 已验数量
        /// </summary>
        public virtual decimal yh_qty { get; set; }

        /// <summary>
        /// 停用标志
        /// </summary>
        public virtual string stop_flag { get; set; }

        /// <summary>
        /// FK_流水号
        /// </summary>
        public virtual decimal fk_flow_id { get; set; }

        /// <summary>
        /// 商品助记码
        /// </summary>
        public virtual string item_subno { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public virtual string item_name { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        public virtual string item_size { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public virtual string unit_no { get; set; }

        /// <summary>
        /// 进价税金
        /// </summary>
        public virtual decimal total_tax { get; set; }

        /// <summary>
        /// 售价金额
        /// </summary>
        public virtual decimal sale_amount { get; set; }

        /// <summary>
        /// 毛利率
        /// </summary>
        public virtual decimal profit_rate { get; set; }
        /// <summary>
        /// 数量规格
        /// </summary>
        public virtual decimal purchase_spec { get; set; }
    }
}
