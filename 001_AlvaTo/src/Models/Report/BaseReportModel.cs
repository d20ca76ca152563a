using System;

namespace AlvaTo.Models.Report
{
    /// <summary>
    /// The class is marked Serializable, so every field type must stay serializable for report
    /// objects to be stored or copied.
    /// </summary>
    [Serializable]
    public class BaseReportModel
    {
        public BaseReportModel() { }

        /// <summary>
        /// 报表唯一标识
        /// </summary>
        public virtual String Key { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// 打印Title
        /// </summary>
        public virtual String PrintTitle { get; set; }

        /// <summary>
        /// 显示Title
        /// </summary>
        public virtual String ShowTitle { get; set; }

        /// <summary>
        /// Grid的Columns数组，每个元素以|[ColumnName,ColumnTitle,ColumnWidth,DecimalLen,HasSum,ColumnAlign,HtmlType,SelVale,PrintFlag]|形式表示
        /// </summary>
        public virtual String GridColumns { get; set; }

        /// <summary>
        /// 报表用Grid数据的AjaxUrl
        /// </summary>
        public virtual String QueryAddress { get; set; }

        /// <summary>
        /// 原始Filter条件集合
        /// </summary>
        public virtual String Filter { get; set; }
    }
}
