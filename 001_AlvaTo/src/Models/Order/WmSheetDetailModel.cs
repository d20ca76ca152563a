namespace AlvaTo.Models.Order
{
    /// <summary>
    /// 配货单明细
    /// </summary>
    public class WmSheetDetailModel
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
        /// 原单价
        /// </summary>
        public virtual decimal orgi_price { get; set; }

        /// <summary>
        /// 入账价
        /// </summary>
        public virtual decimal valid_price { get; set; }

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
        /// 金额小计
        /// </summary>
        public virtual decimal sub_amt { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public virtual decimal tax { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public virtual decimal cost_price { get; set; }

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
        /// 订货数量
        /// </summary>
        public virtual decimal num3 { get; set; }

        /// <summary>
        /// 扣率
        /// </summary>
        public virtual decimal sale_discount { get; set; }
        /// <summary>
        /// 数量规格
        /// </summary>
        public virtual decimal purchase_spec { get; set; }
        #region 商品信息
        /// <summary>
        /// Item description fields brought along for display. They sit outside the sheet-line
        /// values above.
        /// </summary>
        public virtual string item_subno { get; set; }
        public virtual string item_name { get; set; }
        public virtual string item_size { get; set; }
        /// <summary>
        /// Last of the item display fields. Like the others in this region, it is a string that
        /// stays null unless set.
        /// </summary>
        public virtual string unit_no { get; set; }  
        #endregion
    }
}
