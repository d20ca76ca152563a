/*
 * Holds one item row of a price change sheet: the old and new purchase price, four old and four
 * new sale prices, the date and time window with a week string in which the change applies, and
 * quantity limits. Display-only columns for the grid follow.
 */
using System;

namespace AlvaTo.Models.Supplier
{
    public class PriceFlowDetailModel
    {
        public virtual decimal flow_id { get; set; } //序号

        public virtual string sheet_no { get; set; } //单号

        public virtual string item_no { get; set; } //商品编码

        public virtual string price_type { get; set; } //价格类型

        /// <summary>
        /// start_date and end_date are non-nullable DateTime values, while begin_time and end_time
        /// are kept as strings, so the time of day is stored in whatever text form the caller
        /// supplies.
        /// </summary>
        public virtual DateTime start_date { get; set; } //开始日期

        public virtual DateTime end_date { get; set; } //结束日期

        public virtual string begin_time { get; set; } //开始时间

        public virtual string end_time { get; set; } //结束时间

        public virtual string week { get; set; } //星期

        public virtual decimal old_price { get; set; } //原进价

        public virtual decimal new_price { get; set; } //新进价

        public virtual decimal old_price1 { get; set; } //原售价1

        public virtual decimal old_price2 { get; set; } //原售价2

        public virtual decimal old_price3 { get; set; } //原售价3

        public virtual decimal old_price4 { get; set; } //原售价4

        public virtual decimal new_price1 { get; set; } //新售价1

        public virtual decimal new_price2 { get; set; } //新售价2

        public virtual decimal new_price3 { get; set; } //新售价3

        public virtual decimal new_price4 { get; set; } //新售价4

        public virtual decimal discount { get; set; } //折扣率

        public virtual decimal buy_qty { get; set; } //购进量(含赠品)

        public virtual decimal limited_qty { get; set; } //限量

        public virtual decimal stock_qty { get; set; } //库存量

        public virtual decimal num1 { get; set; } //其他数值1

        public virtual decimal num2 { get; set; } //其他数值2

        public virtual string other1 { get; set; } //其他内容1

        public virtual string other2 { get; set; } //其他内容2

        public virtual string other3 { get; set; } //其他内容3

        public virtual string discount_flag { get; set; } //折扣属性

        public virtual string item_subno { get; set; } //商品货号

        #region ViewModel 模型属性
        /// <summary>
        /// 商品名称
        /// </summary>
        public virtual string item_name { get; set; }

        /// <summary>
        /// 商品单位
        /// </summary>
        public virtual string unit_no { get; set; }

        /// <summary>
        /// 商品进价（含税）
        /// </summary>
        public virtual decimal base_price { get; set; }

        /// <summary>
        /// profit_rate, price_diff and saleprice_diff are not computed here. Nothing in the class
        /// ties them to the old and new price fields, so the code that fills the row must set them
        /// consistently.
        /// </summary>
        public virtual decimal profit_rate { get; set; }

        public virtual decimal price_diff { get; set; }

        public virtual decimal saleprice_diff { get; set; }
        #endregion
    }
}
