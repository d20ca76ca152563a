using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using AlvaTo.Utils;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;

namespace AlvaTo.Models
{
    /// <summary>
    /// 分页查询请求对象
    /// </summary>
    [Serializable]
    public class PaginationQueryModel
    {
        /// <summary>
        /// 小计行标记
        /// </summary>
        public const string SUBTOTAL_ROW_FLAG = "IsSubtotalRow";

        /// <summary>
        /// 查询Sql
        /// </summary>
        public string SelectSql { get; set; }

        /// <summary>
        /// 查询sql参数
        /// </summary>
        public IList<SqlParameter> Parameters { get; set; }

        /// <summary>
        /// 分组字段
        /// </summary>
        public string GroupField { get; set; }

        /// <summary>
        /// 合计标题字段
        /// </summary>
        public string GroupTitleField { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        public string OrderByField { get; set; }

        /// <summary>
        /// 需要合计的字段
        /// </summary>
        public IList<string> SubtotalFields { get; set; }

        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalRowCount { get; set; }

        /// <summary>
        /// 查询结果
        /// </summary>
        public DataTable PageData { get; set; }

        /// <summary>
        /// 合计结果
        /// </summary>
        public DataTable Subtotal { get; set; }

        /// <summary>
        /// 是否启用分页
        /// </summary>
        public bool EnablePagination { get; set; }

        /// <summary>
        /// 生成DataGrid数据模型
        /// </summary>
        /// <param name="showSummaryFooter"></param>
        /// <returns></returns>
        public object ToDataGridModel(bool showSummaryFooter)
        {
            // Returns an anonymous object for the grid; footers are added only when
            // showSummaryFooter is true.
            object result = null;
            if (showSummaryFooter)
            {
                // Finds the single Subtotal row whose GroupField is '合计'; SingleOrDefault throws
                // if there is more than one such row. Subtotal and GroupField must be set.
                var row = this.Subtotal.Select(string.Format("{0}='合计'", this.GroupField)).SingleOrDefault();
                if (row != null)
                {
                    JObject footer = new JObject();
                    // Puts the total label in the title column.
                    footer[this.GroupTitleField] = "合计：";
                    foreach (var field in this.SubtotalFields)
                    {
                        // Subtotal fields missing from Subtotal are skipped rather than throwing.
                        if (this.Subtotal.Columns.Contains(field))
                        {
                            // Each value is parsed as JSON so numbers stay numbers; an empty cell
                            // becomes "".
                            footer[field] = string.IsNullOrWhiteSpace(row[field].ToString()) ? "" : JToken.Parse(row[field].ToString());
                        }
                    }

                    result = new
                    {
                        rows = this.PageData,
                        total = this.TotalRowCount,
                        footer = new object[] { footer }
                    };

                    return result;
                }
            }
            if (result == null)
            {
                // Without footers, only rows and total are sent.
                result = new
                {
                    rows = this.PageData,
                    total = this.TotalRowCount
                };
            }

            // If showSummaryFooter is true but no total row exists, this returns a grid
            // without a footer.
            return result;
        }
    }
}
