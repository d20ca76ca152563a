using AlvaTo.Utils;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// 数据图表模型
    /// </summary>
    public class ChartQueryModel : ReportQueryModel
    {
        /// <summary>
        /// 图表类型
        /// </summary>
        public string ChartType { get; set; }

        /// <summary>
        /// 横坐标字段名称
        /// </summary>
        public string ChartX { get; set; }

        /// <summary>
        /// 纵坐标字段名称
        /// </summary>
        public string ChartY { get; set; }

        /// <summary>
        /// 纵坐标标题
        /// </summary>
        public string ChartYTitle { get; set; }

     
    }
}
