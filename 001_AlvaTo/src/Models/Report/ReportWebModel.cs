using System;

namespace AlvaTo.Models.Report
{
    [Serializable]
    public class ReportWebModel : BaseViewModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public virtual decimal FlowId { get; set; }

        /// <summary>
        /// 报表名称
        /// </summary>
        public virtual string ReportName { get; set; }

        /// <summary>
        /// X轴字段
        /// </summary>
        public virtual string GrXcolumn { get; set; }

        /// <summary>
        /// Y轴字段
        /// </summary>
        public virtual string GrYcolumn { get; set; }

        /// <summary>
        /// 查询条件
        /// </summary>
        public virtual string QueryCondition { get; set; }

        /// <summary>
        /// 查询天数
        /// </summary>
        public virtual decimal QueryDay { get; set; }

        /// <summary>
        /// 执行链接
        /// </summary>
        public virtual string ExeUrl { get; set; }

        /// <summary>
        /// 执行过程
        /// </summary>
        public virtual string ExeProcedure { get; set; }

        /// <summary>
        /// 启用分页
        /// </summary>
        public virtual string EnablePage { get; set; }

        /// <summary>
        /// 报表显示名称
        /// </summary>
        public virtual string ReportShowName { get; set; }


        /// <summary>
        /// True only for the exact text "1"; null, blank or any other value turns paging off.
        /// </summary>
        public virtual bool IsPage {
            get {
                if (string.IsNullOrWhiteSpace(EnablePage) || !EnablePage.Equals("1")) {
                    return false;
                }
                return true;
            }
        }
    }
}
