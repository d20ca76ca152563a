/*
 * Turns two date strings into an inclusive whole-day range for queries.
 */
using System;
using System.Web;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// 查询日期模型
    /// </summary>
    public class QueryDate
    {   
        /// <summary>
        /// 获取前端传入的起始日期
        /// </summary>
        public DateTime BeginDate { get; set; }
        /// <summary>
        /// 获取前端传入的截至日期
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 日期转化为包含起始和截至的全天时间范围
        /// </summary>
        public QueryDate(string beginDate, string endDate)
        {
            // If either string is blank, both are replaced by one fixed fallback day, and the
            // range then spans only that day.
            if (string.IsNullOrWhiteSpace(beginDate) || string.IsNullOrWhiteSpace(endDate))
            {
                beginDate = endDate = "2016-06-01";
            }
            // Formatting and then parsing again drops the time part. BeginDate becomes that day at
            // 00:00:00 and EndDate becomes its day at 23:59:59. Text that Convert.ToDateTime
            // cannot parse throws.
            this.BeginDate = Convert.ToDateTime(Convert.ToDateTime(beginDate).ToString("yyyy-MM-dd 00:00:00"));
            this.EndDate = Convert.ToDateTime(Convert.ToDateTime(endDate).ToString("yyyy-MM-dd 23:59:59"));
        
        }
    }
}
