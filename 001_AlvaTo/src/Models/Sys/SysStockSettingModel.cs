using System.ComponentModel;

namespace AlvaTo.Models.Sys
{
    /// <summary>
    /// Stock settings; each Description gives the label shown for that option.
    /// </summary>
    public class SysStockSettingModel : BaseViewModel
    {
        #region 参数设置属性

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Description("供应商编码自动生成")]
        public string sys_store_providerno { get; set; }

        /// <summary>
        /// 进库单审核时用入库价更新采购价
        /// </summary>
        [Description("入库单审核时用入库价更新采购价")]
        public string sys_stock_price { get; set; }

        /// <summary>
        /// 进入库存管理时自动库存报警
        /// </summary>
        [Description("进入库存管理时自动库存报警")]
        public string sys_store_warm { get; set; }

        /// <summary>
        /// 库存单据录入方式
        /// </summary>
        [Description("库存单据录入方式")]
        public string store_conversion { get; set; }

        /// <summary>
        /// 未入过库的原料不参与盘点
        /// </summary>
        [Description("未入过库的原料不参与盘点")]
        public string material_pd { get; set; }

        /// <summary>
        /// 采购入库单审核后才能打印
        /// </summary>
        [Description("采购入库单审核后才能打印")]
        public string store_print { get; set; }

        /// <summary>
        /// 库存单据打印金额合计位置
        /// </summary>
        [Description("库存单据打印金额合计位置")]
        public string store_print_total { get; set; }

        /// <summary>
        /// 单据显示打印次数
        /// </summary>
        [Description("单据显示打印次数")]
        public string store_showprintnum { get; set; }

        /// <summary>
        /// 单据打印台头名称
        /// </summary>
        [Description("单据打印台头名称")]
        public string store_print_header { get; set; }

        /// <summary>
        /// 负库存情况下出库单不允许审核
        /// </summary>
        [Description("负库存情况下出库单不允许审核")]
        public string sys_store_nega { get; set; }

        /// <summary>
        /// 月结结转日
        /// </summary>
        [Description("月结结转日")]
        public string store_month_day { get; set; }

        /// <summary>
        /// 价格小数位
        /// </summary>
        [Description("价格小数位")]
        public int store_pricebit { get; set; }

        /// <summary>
        /// 数量小数位
        /// </summary>
        [Description("数量小数位")]
        public int store_numbit { get; set; }

        /// <summary>
        /// 金额小数位
        /// </summary>
        [Description("金额小数位")]
        public int store_amtbit { get; set; }

        /// <summary>
        /// 上次月结月份
        /// </summary>
        [Description("上次月结月份")]
        public virtual string sys_prev_monthly { get; set; }

        /// <summary>
        /// 下次月结月份
        /// </summary>
        [Description("下次月结月份")]
        public virtual string sys_next_monthly { get; set; }

        /// <summary>
        /// 是否启用分店收银方式下载
        /// </summary>
        [Description("是否启用分店收银方式下载")]
        public virtual string sys_paymode_download { get; set; }

        #endregion 参数设置属性
    }
}
