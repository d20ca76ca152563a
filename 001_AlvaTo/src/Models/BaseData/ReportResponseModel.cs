/*
 * Paged report payload holding total, rows, footer and other1. The lowercase property names are
 * the keys a default JSON serializer writes.
 */
using System;
using AlvaTo.Utils;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// 报表响应模型
    /// </summary>
    [Serializable]
    public class ReportResponseModel
    {
        public int total { get; set; }
        public Object rows { get; set; }
        /// <summary>
        /// 页脚
        /// </summary>
        public Object footer { get; set; }
        /// <summary>
        ///（服务端计算结果-合计）
        /// </summary>
        public Object other1 { get; set; }

        public ReportResponseModel()
        { }


        /// <summary>
        /// Each overload fills one more trailing member. (total, rows) leaves footer and other1
        /// null, and adding footer leaves only other1 null.
        /// </summary>
        public ReportResponseModel(int _total, Object _rows)
        {
            total = _total;
            rows = _rows;
        }

        public ReportResponseModel(int _total, Object _rows, Object _footer)
        {
            total = _total;
            rows = _rows;
            footer = _footer;
        }
        public ReportResponseModel(int _total, Object _rows, Object _footer, Object _other1)
        {
            total = _total;
            rows = _rows;
            footer = _footer;
            other1 = _other1;
        }
    }


}
