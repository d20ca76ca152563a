/*
 * Holds one detail line of a supplier sheet, keyed by sheet_no and flow_id. It carries item,
 * quantity, price, amount and tax columns, plus item descriptors and sales and stock figures. It
 * has no behaviour of its own, so every value is set by whoever fills it.
 */
using System;

namespace AlvaTo.Models.Supplier
{
    public class PIRODetailModel
    {
        public virtual decimal flow_id { get; set; } //序号

        public virtual string sheet_no { get; set; } //单号

        public virtual string item_no { get; set; } //商品编码

        public virtual decimal order_qty { get; set; } //订货量

        public virtual decimal real_qty { get; set; } //配送量

        public virtual decimal large_qty { get; set; } //转换量

        public virtual decimal orgi_price { get; set; } //原单价(含税)

        public virtual decimal valid_price { get; set; } //生效单价(含税)

        public virtual decimal sub_amt { get; set; } //金额

        public virtual decimal tax { get; set; } //税金

        /// <summary>
        /// This is a non-nullable DateTime, so a row whose date is never set reads
        /// DateTime.MinValue rather than null.
        /// </summary>
        public virtual DateTime valid_date { get; set; } //有效期

        public virtual string other1 { get; set; } //商品位置

        public virtual string other2 { get; set; } //其他内容2

        public virtual string other3 { get; set; } //其他内容3

        public virtual decimal num1 { get; set; } //其他数值1

        public virtual decimal num2 { get; set; } //其他数值2

        public virtual decimal num3 { get; set; } //其他数值3

        public virtual string dh_branch_no { get; set; } //退货机构

        public virtual decimal route_qty { get; set; } //调拨数量

        public virtual decimal yh_qyt { get; set; } //验货数量

        public virtual string stop_flag { get; set; } //强制结束标记

        public virtual decimal fk_flow_id { get; set; } //关联序号

        public virtual string item_name { get; set; } //商品名称

        public virtual string item_size { get; set; } //规格

        public virtual string unit_no { get; set; } //单位

        public virtual decimal sale_amount { get; set; } //商品售价

        public virtual string product_area { get; set; } //产地

        public virtual decimal purchase_spec { get; set; } //包装规格
        /// <summary>
        /// The members from here on carry no comments. Like the rest they are plain virtual get/set
        /// properties, so any relation between them, such as between a taxed and an untaxed amount,
        /// is kept by the caller and not by this class.
        /// </summary>
        public virtual decimal valid_price_nottax { get; set; }
        public virtual decimal sub_amt_nottax { get; set; }
        public virtual string item_subno { get; set; }
        public virtual string item_clsno { get; set; }
        public virtual string item_clsname { get; set; }
        public virtual decimal profit_rate { get; set; }
        public virtual decimal cur_month_saleqty { get; set; }
        public virtual decimal last_month_saleqty { get; set; }
        public virtual decimal stock_qty { get; set; }
        public virtual string place_name { get; set; }
    }
}
