/*
 * Copies the paging, sort, filter and condition-rule settings of a WebRequestModel into the query
 * models that services take. ReportQueryModel is for lists, and ChartQueryModel adds chart type, X
 * and Y fields and the Y title. Both mappings return null for a null request and start
 * TotalRecordCount at zero.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;

namespace WebBuss.App_Start
{
    public class BaseController : Controller
    {
        /// <summary>
        /// The list and picker actions in the Bills business controllers pass their newly built
        /// WebRequestModel through here before calling a service.
        /// </summary>
        public ReportQueryModel WebRequestToQueryModel(WebRequestModel request)
        {
            if (request == null)
                return null;

            // Rules come from a call to request.GetCondictionRules() made during the mapping, not
            // from a stored property.
            return new ReportQueryModel
            {
                PageIndex = request.PageIndex,
                PageSize = request.PageSize,
                Order = request.Order,
                Sort = request.Sort,
                Rules = request.GetCondictionRules(),
                Filter = request.Filter,
                TotalRecordCount = 0
            };
        }

        /// <summary>
        /// This is the same mapping as WebRequestToQueryModel plus the four chart fields, so a new
        /// shared query setting has to be added to both.
        /// </summary>
        public ChartQueryModel WebRequestToChartQueryModel(WebRequestModel request)
        {
            if (request == null)
                return null;

            return new ChartQueryModel
            {
                PageIndex = request.PageIndex,
                PageSize = request.PageSize,
                Order = request.Order,
                Sort = request.Sort,
                Rules = request.GetCondictionRules(),
                Filter = request.Filter,
                TotalRecordCount = 0,
                ChartType = request.ChartType,
                ChartX = request.ChartX,
                ChartY = request.ChartY,
                ChartYTitle = request.ChartYTitle
            };
        }
        
    }
}
