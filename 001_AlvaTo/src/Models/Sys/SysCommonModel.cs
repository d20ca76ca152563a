using System;

namespace AlvaTo.Models.Sys
{
    /// <summary>
    /// Decimal places used when formatting prices, quantities and amounts.
    /// </summary>
    [Serializable]
    public class SysCommonModel  : BaseViewModel
    {
        /// <summary>
        /// 价格小数位
        /// </summary>
        public int store_pricebit { get; set; }

        /// <summary>
        /// 数量小数位
        /// </summary>
        public int store_numbit { get; set; }

        /// <summary>
        /// 金额小数位
        /// </summary>
        public int store_amtbit { get; set; }
    }
}
