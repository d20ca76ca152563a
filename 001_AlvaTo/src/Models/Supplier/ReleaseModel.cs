/*
 * Holds one supplier application for an item: its description, promotion price and period,
 * delivery and reconciliation terms, approval state and picture. It also carries the supplier name
 * and gift-flag name for display.
 */
using System;

namespace AlvaTo.Models.Supplier
{
    public class ReleaseModel
    {
        public virtual string sheet_no { get; set; } // 申请编号

        public virtual string sup_no { get; set; } // 供应商编码

        public virtual string item_name { get; set; } // 商品名称

        public virtual string item_no { get; set; } // 商品编码

        public virtual string item_size { get; set; } // 规格

        public virtual string product_area { get; set; } // 产地

        /// <summary>
        /// shelf_life is a decimal count of months, so a fractional value can be stored.
        /// </summary>
        public virtual decimal shelf_life { get; set; } // 保质期（月）

        public virtual decimal popularize_price { get; set; } // 推广价

        public virtual decimal sale_price { get; set; } // 实际价格

        public virtual decimal purchase_qty { get; set; } // 进货数量

        /// <summary>
        /// The promotion dates are non-nullable DateTime values, so unset ones read
        /// DateTime.MinValue.
        /// </summary>
        public virtual DateTime promotion_begin { get; set; } // 推广开始日期

        public virtual DateTime promotion_end { get; set; } // 推广结束日期

        public virtual string item_sup_flag { get; set; } // 赠品标志

        /// <summary>
        /// delivery_cycle and check_out_day are int, unlike the decimal numeric fields elsewhere in
        /// this class, so a value with a fractional part cannot be stored in them.
        /// </summary>
        public virtual int delivery_cycle { get; set; } // 送货周期

        public virtual int check_out_day { get; set; } // 对帐日

        public virtual string delivery_mode { get; set; } // 运送方式

        public virtual DateTime oper_date { get; set; } // 操作日期

        public virtual string approve_flag { get; set; } // 复核

        public virtual string contact_mode { get; set; } // 联系方式
        public virtual string item_status { get; set; } // 商品状态

        public virtual string item_picture { get; set; } // 商品图片

        public virtual string read_men { get; set; } // 审核人

        public virtual string memo { get; set; } // 备注

        #region View Model 模型属性
        /// <summary>
        /// 供应商
        /// </summary>
        public virtual string sup_name { get; set; }

        /// <summary>
        /// 赠品标识名称
        /// </summary>
        public virtual string sup_flag_name { get; set; }
        #endregion
    }
}
