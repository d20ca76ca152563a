using System;
using System.ComponentModel.DataAnnotations;

namespace AlvaTo.Models.Order
{
    /// <summary>
    /// 盘点单明细
    /// </summary>
    public class CheckDetailModel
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
        /// 盘点时间
        /// </summary>
        public virtual DateTime? check_date { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public virtual decimal? in_price { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        public virtual decimal? sale_price { get; set; }

        /// <summary>
        /// 盘点数量
        /// </summary>
        public virtual decimal real_qty { get; set; }

        /// <summary>
        /// 复盘数量
        /// </summary>
        public virtual decimal recheck_qty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public virtual string memo { get; set; }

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

        #region 商品属性
        /// <summary>
        /// Item fields filled from the item data when the sheet is read. They are not stored on the
        /// count line itself.
        /// </summary>
        public virtual string item_name { get; set; }
        public virtual string item_size { get; set; }
        public virtual string unit_no { get; set; }
        public virtual string item_clsno { get; set; }
        public virtual string item_clsname { get; set; }
        public virtual string item_brand
        {
            get;
            set;
        } 
        public virtual string item_brand_name
        {
            get;
            set;
        }
        /// <summary>
        /// Non-nullable, so it reads 0 when the source has no value.
        /// </summary>
        public virtual decimal purchase_spec { get; set; }
        #endregion
    }
}
