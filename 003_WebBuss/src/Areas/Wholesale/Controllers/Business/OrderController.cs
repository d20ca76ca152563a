/*
 * Serves the wholesale order pages and the JSON strings their grids and forms call, passing each
 * request to the order service held in _service. Edit and Detail load the same sheet model, and
 * GetList and GetDetailList feed the list and detail grids. Save dispatches on the posted form
 * action to add, modify, submit, receive or refund a sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Models.Order;
using AlvaTo.Utils;
using WebBuss.App_Start;
using AlvaTo.Wholesale.Order;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;

namespace WebBuss.Areas.Wholesale.Controllers.Business
{
    [EVMETORAuthorize]
    public class OrderController : BaseController
    {
        #region 服务调用
        /// <summary>
        /// 订单 service。
        /// </summary>
        private IWOrderService _service;
        #endregion

        #region Constructor
        /// <summary>
        /// The order service arrives through the constructor, and every action below reads it from
        /// _service.
        /// </summary>
        public OrderController(IWOrderService service)
        {
            _service = service;
        }
        #endregion

        #region Index 首页
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region List 显示订单列表
        public ActionResult List()
        {
            return View();
        }
        #endregion

        #region Edit 编辑订单
        public ActionResult Edit(string id)
        {
            // Edit and Detail fetch the sheet the same way by id and differ only in the view that
            // renders it.
            WmSheetMasterModel model = _service.GetSheetInfo(id);
            return View(model);
        }
        #endregion

        #region Detail 订单详情
        public ActionResult Detail(string id)
        {
            WmSheetMasterModel model = _service.GetSheetInfo(id);
            return View(model);
        }
        #endregion

        #region 查询显示
        public string GetList()
        {
            // The request model is built without arguments and converted to a query model by the
            // base controller's WebRequestToQueryModel before the service runs the search.
            WebRequestModel requestParas = new WebRequestModel();
            ReportResponseModel result = _service.FindData(WebRequestToQueryModel(requestParas));
            string strJson = result.ToJson();
            return strJson;
        }

        /// <summary>
        /// 获取首页的交易概况
        /// </summary>
        /// <returns></returns>
        public string GetIndexTop()
        {
            ReportResponseModel result = _service.GetIndexTopData();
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
            IList<WmSheetDetailModel> lstSheetDetail = _service.GetDetails(sheetNo);
            ReportResponseModel result = new ReportResponseModel();
            // A null detail list yields a zero-count result with empty rows and an empty footer
            // rather than an error.
            if (lstSheetDetail == null)
            {
                result = new ReportResponseModel(0, new string[0], new string[0]);
            }
            else
            {
                //获取合计行 json对象
                Newtonsoft.Json.Linq.JObject objFooter = lstSheetDetail.ToFooter("item_no", "real_qty", "sub_amt");
                // The footer row is passed as a one-element array alongside the detail rows and
                // their count.
                result = new ReportResponseModel(lstSheetDetail.Count, lstSheetDetail, new object[] { objFooter });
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
            WmSheetMasterModel model = requestParas.GetFormModel<WmSheetMasterModel>();
            // Add and Modify send the whole posted form model; Submit, Receive and Refund send a
            // fresh model carrying only the trimmed KeyId as sheet_no, and Refund also copies
            // other1 from the form.
            switch (requestParas.Action)
            {
                case FormAction.Add:
                    result = _service.AddSheet(model);
                    break;
                case FormAction.Modify:
                    result = _service.UpdateSheet(model);
                    break;
                case FormAction.Submit:
                    result = _service.SubmitSheet(new WmSheetMasterModel { sheet_no = requestParas.KeyId.ToString().Trim() });
                    break;
                case FormAction.Receive:
                    result = _service.ReceivingSheet(new WmSheetMasterModel { sheet_no = requestParas.KeyId.ToString().Trim() }); 
                    break;
                case FormAction.Refund:
                    result = _service.RefundSheet(new WmSheetMasterModel { sheet_no = requestParas.KeyId.ToString().Trim() ,other1=model.other1}); 
                    break;
                default:
                    // An action outside the five handled ones returns a failure message without
                    // calling the service.
                    result = new WebResponseModel { Success = false, Message = "未知操作!" };
                    break;
            }
            return result.ToString();
        }
        #endregion
    }
}
