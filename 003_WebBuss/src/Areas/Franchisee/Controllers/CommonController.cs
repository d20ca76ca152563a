/*
 * Serves shared franchisee pages such as the common selector, product picker, grid filter and
 * column-setting dialog, along with the JSON endpoints behind them. Data lookups go to
 * IFCommonService. Per-operator grid column settings are read, saved and cleared through
 * ISColumnSettingService, keyed by report name and the current operator id from
 * MimeLio.EVMETORContext. GetColSettingList merges the grid's column definitions with stored
 * settings, SaveColSetting stores an edited list, and ClearColSetting removes stored settings and
 * returns the posted columns reset to defaults, with save and clear errors returned in the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Bills;
using AlvaTo.Common;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier.Sys;
using AlvaTo.Utils;
using AlvaTo.BaseData;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace WebBuss.Areas.Franchisee.Controllers
{
    [EVMETORAuthorize]
    public class CommonController : Controller
    {
        // GET: /Franchisee/Common/公用控制器

        #region 构造方法，注入服务层

        private IFCommonService _commonService;
        private ISColumnSettingService _columnSettingService;

        public CommonController(IFCommonService commonService, ISColumnSettingService columnSettingService)
        {
            _commonService = commonService;
            _columnSettingService = columnSettingService;
        }

        #region  独立选择页面
        /// <summary>
        /// 公共选项页面
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectCommon()
        {
            return View();
        }

        #endregion

        #endregion

        #region 首页页面
        [SkipCheckPermission]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region 获取系统参数

        /// <summary>
        /// 获取系统参数
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission(false)]
        public string GetSysCommon()
        {
            // The parameter service is resolved from the context container rather than injected.
            // Success is true exactly when it returns a non-null model, and that model is also
            // sent as Data.
            ISysParameterService parameterService = MimeLio.EVMETORContext.Current.Container.Get<ISysParameterService>();
            SysCommonModel sysCommon = parameterService.GetSysCommonModel();
            WebResponseModel responseModel = new WebResponseModel() { Success = sysCommon != null ? true : false, Data = sysCommon };
            return responseModel.ToString();
        }

        /// <summary>
        /// 获取当前操作员编号
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission(false)]
        public ContentResult GetCurrentId()
        {
            // With no current user, operId stays the empty string, so the serialized object
            // carries an empty operId instead of causing an error.
            var operId = string.Empty;
            if (MimeLio.EVMETORContext.Current.CurrentUser != null)
            {
                operId = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
            }
            var data = new { operId };
            var jsonStr = AlvaTo.Utils.Utility.ToJson(data);
            return new ContentResult() { Content = jsonStr };
        }
        #endregion

        #region 弹出窗口筛选页面

        /// <summary>
        /// 弹出框筛选
        /// </summary>
        /// <returns></returns>
        public ActionResult GridFilter()
        {
            return View();
        }

        #endregion

        public ActionResult SelectChart()
        {
            return View();
        }

        /// <summary>
        /// 前台列设置页面显示
        /// </summary>
        /// <returns></returns>
        public ActionResult ColumnSetting()
        {
            return View();
        }

        #region Select Product
        /// <summary>
        /// 选品页面
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectProduct()
        {
            return View();
        }

        public string GetProductData()
        {
            WebRequestModel requestModel = new WebRequestModel();
            // The request model goes to the service as is; unlike the requisition and statement
            // lists, it is not mapped to a query model first.
            AlvaTo.Models.BaseData.ReportResponseModel responseModel = _commonService.GetProductData(requestModel);
            var jsonStr = AlvaTo.Utils.Utility.ToJson(responseModel);
            return jsonStr;
        }
        #endregion

        #region  选择页面数据获取
        public string GetCommonData()
        {
            WebRequestModel requestModel = new WebRequestModel();
            AlvaTo.Models.BaseData.ReportResponseModel responseModel = _commonService.GetCommonData(requestModel);
            var jsonStr = AlvaTo.Utils.Utility.ToJson(responseModel);
            return jsonStr;
        }
        #endregion

        #region 列设置
        /// <summary>
        /// 获取列设置
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string GetColSettingList(ColSettingRequestModel requestParas)
        {
            IList<SheetDetailInfoModel> colSettings = new List<SheetDetailInfoModel>();
            SheetDetailInfoModel oldSheetDetail = null;
            var reportName = requestParas.ReportName;
            var operUser = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
            // Stored settings for this report and operator. An empty list means every column keeps
            // the defaults set below.
            IList<SheetDetailInfoModel> oldSheetDetails = _columnSettingService.GetColSettingList(reportName, operUser);
            bool hasOldColSetting = oldSheetDetails.Count() == 0 ? false : true;

            // GridColumns must be JSON for an array of column arrays; any other top-level JSON
            // value makes this cast throw.
            JArray gridColArray = (JArray)JsonConvert.DeserializeObject(requestParas.GridColumns);//初始化表格列
            foreach (var array in gridColArray)
            {
                foreach (var item in array)
                {
                    // Entries that carry a colspan key are skipped, so only entries without one
                    // become settings.
                    if (((JObject)item)["colspan"] == null)
                    {
                        // Every column starts shown and printable, with both flags set to "1" and
                        // both booleans true.
                        var model = new SheetDetailInfoModel { Displayflag = "1", IsDisplay = true, Printflag = "1", IsPrint = true };
                        model.Titlelabel = ((JObject)item)["title"].ToString();
                        if (((JObject)item)["oldTitle"] != null)
                        {
                            // A trimmed oldTitle, when present, replaces title as the label.
                            // Columncode stays null when the entry has no field.
                            model.Titlelabel = ((JObject)item)["oldTitle"].ToString().Trim();
                        }
                        if (((JObject)item)["field"] != null)
                        {
                            model.Columncode = ((JObject)item)["field"].ToString().Trim();
                        }
                        model.Headname = model.Titlelabel;
                        //列隐藏，无法选择的先不加入类
                        if (model.IsDisplay || oldSheetDetails.Where(p => p.Columncode == model.Columncode.Trim()).ToList().Count != 0)
                        {
                            if (hasOldColSetting)
                            {
                                // The first stored row with the same column code wins. For
                                // example, a stored row for field qty with Displayflag "0" makes
                                // that column start hidden and use the stored header name, while
                                // Titlelabel keeps the grid's title.
                                oldSheetDetail = oldSheetDetails.Where(p => p.Columncode == model.Columncode).FirstOrDefault();
                                if (oldSheetDetail != null)//存在，则用之前的设置覆盖
                                {
                                    model.Printflag = oldSheetDetail.Printflag;
                                    model.IsPrint = oldSheetDetail.IsPrint;
                                    model.Displayflag = oldSheetDetail.Displayflag;
                                    model.IsDisplay = oldSheetDetail.IsDisplay;
                                    model.Headname = oldSheetDetail.Headname;
                                }
                            }
                            colSettings.Add(model);
                        }
                    }
                }
                // The break ends the loop after the first inner array, so only the first row of
                // column definitions is read.
                break;
            }

            // Returned as an object with total and rows, where total is the number of columns
            // collected.
            var responseModel = new { total = colSettings.Count, rows = colSettings };
            return Utility.ToJson(responseModel);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string SaveColSetting(ColSettingRequestModel requestParas)
        {
            // This object is returned only when parsing or saving throws. In that case Success is
            // set to false and the exception message is added to Message.
            var responseModel = new WebResponseModel() { Success = true, Data = "", Message = "" };

            //保存列设置
            var reportName = requestParas.ReportName;
            var operUser = MimeLio.EVMETORContext.Current.CurrentUser.OperId;

            try
            {
                // ColSettings is the posted JSON list of column settings. If it fails to parse,
                // the save is never attempted.
                var colSetting = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                // GridID is passed along with report name and operator, while the lookups in
                // GetColSettingList and ClearColSetting use only report name and operator.
                responseModel = _columnSettingService.SaveColSetting(reportName, requestParas.GridID, operUser, colSetting);
            }
            catch (Exception ex)
            {
                responseModel.Success = false;
                responseModel.Message = string.Format("未知异常，列设置保存失败,详细{0}", ex.Message);
            }

            return Utility.ToJson(responseModel); ;
        }

        /// <summary>
        /// 清空列设置
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string ClearColSetting(ColSettingRequestModel requestParas)
        {
            var responseModel = new WebResponseModel() { Success = true, Data = "", Message = "" };
            var reportName = requestParas.ReportName;
            var operUser = MimeLio.EVMETORContext.Current.CurrentUser.OperId;

            try
            {
                // Stored settings are cleared before the posted list is parsed. A parse failure
                // therefore still leaves them cleared, while the service's response object is
                // marked failed.
                responseModel = _columnSettingService.ClearColSetting(reportName, operUser);
                var colSetting = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                // Each posted column is reset to the same defaults that GetColSettingList uses:
                // header equal to its label, shown and printed.
                foreach (var model in colSetting)
                {
                    //表头设置
                    model.Headname = model.Titlelabel;
                    //表格列的显示和隐藏
                    model.Displayflag = "1";
                    model.IsDisplay = true;
                    model.Printflag = "1";
                    model.IsPrint = true;

                }

                // The reset list replaces the service's Data, so the client gets the default
                // columns back in the same reply.
                responseModel.Data = colSetting;
            }
            catch (Exception ex)
            {
                responseModel.Success = false;
                responseModel.Message = string.Format("未知异常，清空列设置失败,详细{0}", ex.Message);
            }

            return Utility.ToJson(responseModel); ;
        }
        #endregion

    }
}
