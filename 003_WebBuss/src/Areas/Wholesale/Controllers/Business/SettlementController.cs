/*
 * Serves the wholesale settlement statement pages and their JSON data, passing each call to the
 * statement service injected into the constructor. Detail loads one statement by id, and GetList
 * and GetIndexTop return report results as JSON. GetDetailList returns a statement's detail rows
 * with a totals footer, and Save hands the whole request to the service to store comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using WebBuss.App_Start;
using AlvaTo.Models.Supplier;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;
using AlvaTo.Models;
using AlvaTo.Wholesale.Business;

namespace WebBuss.Areas.Wholesale.Controllers.Business
{
    /// <summary>
    /// Every action here requires an authorized session through EVMETORAuthorize.
    /// </summary>
    [EVMETORAuthorize]
    public class SettlementController : BaseController
    {
        #region 服务调用
        /// <summary>
        /// 结算 service。
        /// </summary>
        private ISettlementService _statementService;
        #endregion

        #region Constructor
        public SettlementController(ISettlementService statementService)
        {
            _statementService = statementService;
        }
        #endregion

        #region List 显示对账单列表
        public ActionResult List()
        {
            return View();
        }
        #endregion

        #region Detail 订单详情
        public ActionResult Detail(string id)
        {
            // The id is passed unchanged to the service, and the view receives whatever model the
            // service returns.
            StatementModel model = _statementService.GetSheetInfo(id);
            return View(model);
        }
        #endregion

        #region 查询显示
        public string GetList()
        {
            WebRequestModel requestParas = new WebRequestModel();
            // Query parameters come from a WebRequestModel built with no arguments and converted
            // by the base controller before the search.
            ReportResponseModel result = _statementService.FindData(WebRequestToQueryModel(requestParas));
            string strJson = result.ToJson();
            return strJson;
        }

        /// <summary>
        /// 获取首页的交易概况
        /// </summary>
        /// <returns></returns>
        public string GetIndexTop()
        {
            ReportResponseModel result = _statementService.GetIndexTopData();
            string strJson = result.ToJson();
            return strJson;
        }

        /// <summary>
        /// 得到明细表数据。
        /// </summary>
        /// <param name="sheetNo">单据号码</param>
        /// <returns>明细表数据。</returns>
        public string GetDetailList(string sheetNo)
        {
            IList<StatementDetailModel> lstStatementDetail = _statementService.GetDetails(sheetNo);
            ReportResponseModel result = new ReportResponseModel();
            // With no detail list, an empty zero-count result is returned so the grid still
            // receives a valid JSON result.
            if (lstStatementDetail == null)
            {
                result = new ReportResponseModel(0, new string[0], new string[0]);
            }
            else
            {
                //获取合计行 json对象
                Newtonsoft.Json.Linq.JObject objFooter = lstStatementDetail.ToFooter("voucher_no", "should_amt");
                // The footer here is built over voucher_no and should_amt rather than the order
                // columns, and it is passed as the only footer row.
                result = new ReportResponseModel(lstStatementDetail.Count, lstStatementDetail, new object[] { objFooter });
            }
            string strJson = result.ToJson();
            return strJson;
        }
        #endregion

        #region 新增、修改等操作
        /// <summary>
        /// 批量保存数据。
        /// </summary>
        /// <returns>处理结果。</returns>
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel requestParas = new WebRequestModel();
            // No form action is inspected here; the service receives the raw request model and
            // decides what to save.
            result = _statementService.SaveComments(requestParas);
           
            return result.ToString();
        }
        #endregion
    }
}
