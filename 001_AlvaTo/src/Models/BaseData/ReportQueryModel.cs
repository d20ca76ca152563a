/*
 * Query parameters for a paged report: a filter string, page index and size, total record count, a
 * list of CondictionRule rules, and the sort field and direction. ChartQueryModel extends it.
 */
using System.Collections.Generic;
using AlvaTo.Utils;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// 报表查询模型
    /// </summary>
    public class ReportQueryModel
    {
        public string Filter { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalRecordCount { get; set; }
        /// <summary>
        /// 查询规则
        /// </summary>
        public IList<EVMETOR.Core.Data.CondictionRule> Rules { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        public string Sort { get; set; }

        /// <summary>
        /// 排序方向
        /// </summary>
        public string Order { get; set; }
    }

}
