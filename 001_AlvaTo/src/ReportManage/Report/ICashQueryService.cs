using AlvaTo.Models.BaseData;

namespace AlvaTo.ReportManage.Report
{
    /// <summary>
    /// GetDemoData takes the chart type and axes as plain strings, not as a query model.
    /// </summary>
    public interface ICashQueryService
    {
        /// <summary>
        /// 门店审计
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel CashDetailQuery(ReportQueryModel request);

        /// <summary>
        /// 仅仅是一个demo
        /// </summary>
        /// <param name="chartType"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        object GetDemoData(string chartType,string x,string y);
    }
}
