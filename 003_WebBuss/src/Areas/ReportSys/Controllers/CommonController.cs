/*
 * Serves the report area's shared endpoints: a few actions return bare views, and the rest return
 * JSON strings built from services. Two services arrive through the constructor, while the
 * system-parameter and report-web services are pulled from the EVMETORContext container on each
 * call. Column settings are kept per report name and per operator, taken from the current user:
 * GetColSettingList merges saved settings into the grid's columns, SaveColSetting stores an edited
 * list, and ClearColSetting drops the saved rows and returns the columns at their defaults.
 * Exceptions while saving or clearing are caught and returned as an unsuccessful response rather
 * than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EVMETOR.Core;
using EVMETOR.SR9.Middleware.ReportManage;
using AlvaTo.BaseData;
using AlvaTo.Common;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Report;
using AlvaTo.Models.Sys;
using AlvaTo.ReportManage.Report;
using AlvaTo.ReportManage.Sys;
using AlvaTo.Utils;
using MimeLio;

namespace WebBuss.Areas.ReportSys.Controllers
{
    /// <summary>
    /// 基本信息Controller
    /// </summary>
    [EVMETORAuthorize]
    public class CommonController : Controller
    {
        /// <summary>
        /// Column-setting lookups, saving and clearing all go through this service, while the
        /// common service supplies the branch list, common data and home page figures.
        /// </summary>
        private readonly IRCommonService _commonService;
        private readonly IRColumnSettingService _columnSettingService;

        public CommonController(IRCommonService commonService, IRColumnSettingService columnSettingService)
        {
            _commonService = commonService;
            _columnSettingService = columnSettingService;
        }

        public ActionResult SelectCommon()
        {
            return View();
        }

        [SkipCheckPermission(false)]
        public string GetSysCommon()
        {
            var sysCommonService = EVMETORContext.Current.Container.Get<ISysParameterService>();
            SysCommonModel sysCommon = sysCommonService.GetSysCommonModel();
            // Success only reports whether a model came back, so a null model yields Success false
            // with null Data.
            var responseModel = new WebResponseModel { Success = sysCommon != null, Data = sysCommon };
            return responseModel.ToString();
        }

        public string GetCommonData()
        {
            var request = new WebRequestModel();
            IList<CommonDataModel> list = _commonService.GetCommonData(request);
            // TotalRecordCount is read from the same request object after the service call, so any
            // count the service sets on it is sent out next to the rows.
            var result = new { request.TotalRecordCount, data = list };
            string json = Utility.ToJson(result);
            return json;
        }


        /// <summary>
        ///  从数据库查询分部所有数据
        /// </summary>
        /// <returns></returns>
        public string GetBranchAll()
        {
            
            IList<CommonDataModel> list = _commonService.GetBranchAll();
            var responseModel = new WebResponseModel { Success = true, Data = list };
            return responseModel.ToString();
        }

        public ActionResult GridFilter()
        {
            return View();
        }

        public ActionResult SelectChart()
        {
            return View();
        }

        public ActionResult ColumnSetting()
        {
            return View();
        }

        public string LoadReportWeb(string url)
        {
            var responseModel = new WebResponseModel { Success = true };
            var reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
            ReportWebModel reportWebModel = reportWebService.GetModelByUrl(url);
            // A URL with no stored report page gives Success false and a message instead of Data;
            // either branch replaces the response built above.
            if (reportWebModel == null)
            {
                responseModel = new WebResponseModel { Success = false, Message = "未找到对象" };
            }
            else
            {
                responseModel = new WebResponseModel { Success = true, Data = reportWebModel };
            }
            return Utility.ToJson(responseModel);
        }

        /// <summary>
        /// 保存查询条件设置
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string SaveReportQuery(ReportRequestModel requestParas)
        {
            var reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
            {
                // The query address becomes the page's ExeUrl and the filter becomes its saved
                // query condition; the service's own response is serialized unchanged.
                var reportwebmodel = new ReportWebModel
                {
                    ExeUrl = requestParas.QueryAddress,
                    QueryCondition = requestParas.Filter
                };
                WebResponseModel responseModel = reportWebService.ModifyQueryCondition(reportwebmodel);
                return Utility.ToJson(responseModel);
            }
        }

        /// <summary>
        /// 列设置列表
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string GetColSettingList(ColSettingRequestModel requestParas)
        {
            IList<SheetDetailInfoModel> ls = new List<SheetDetailInfoModel>();
            SheetDetailInfoModel item = null;
            string reportname = requestParas.ReportName;
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            IList<SheetDetailInfoModel> colSettings = _columnSettingService.GetColSettingList(reportname, operId);
            // When the operator has no saved settings for this report, every column keeps the
            // defaults set in the loop below.
            var isExists = colSettings.Count > 0;

            // GridColumns must be a JSON array whose elements are arrays of column objects, one
            // array per header row; any other shape makes these casts throw.
            var gridCols = (JArray)JsonConvert.DeserializeObject(requestParas.GridColumns);
            // Only the first header row is read, because the break after the inner loop ends this
            // loop, so entries in later rows are never listed.
            foreach (var col in gridCols)
            {
                foreach (var colc in col)
                {
                    var model = new SheetDetailInfoModel();
                    model.Displayflag = "1";
                    model.IsDisplay = true;
                    model.Printflag = "1";
                    model.IsPrint = true;
                    //过滤多级表头字段 colcolpan
                    if (((JObject)colc)["colspan"] == null)
                    {
                        // Every entry without colspan must have a title, or calling ToString on
                        // the missing token throws; when oldTitle is present, its trimmed value
                        // replaces the title as the label.
                        model.Titlelabel = ((JObject)colc)["title"].ToString();
                        if (((JObject)colc)["oldTitle"] != null)
                        {
                            model.Titlelabel = ((JObject)colc)["oldTitle"].ToString().Trim();
                            
                        }
                        if (((JObject)colc)["field"] != null)
                            model.Columncode = ((JObject)colc)["field"].ToString().Trim();


                        // Headname starts as the label, so a column with no saved entry shows its
                        // plain title.
                        model.Headname = model.Titlelabel;
                        //新创建的列直接保存原名称
                        if (!model.IsDisplay && colSettings.Where(p => p.Columncode == model.Columncode.Trim()).ToList().Count == 0)
                            continue;

                        // For example, if a saved row for field qty has Displayflag 0 and Headname
                        // Amount, a grid column qty titled Quantity is returned hidden with the
                        // header Amount. A column with no saved row stays shown and printed under
                        // its label.
                        if (isExists)
                        {
                            // Columncode is already trimmed when set; a column with no "field"
                            // keeps a null Columncode.
                            item = colSettings.Where(p => p.Columncode == model.Columncode).FirstOrDefault();
                            if (item != null)
                            {
                                model.Printflag = item.Printflag;
                                model.IsPrint = item.IsPrint;
                                model.Displayflag = item.Displayflag;
                                model.IsDisplay = item.IsDisplay;
                                model.Headname = item.Headname;
                            }
                        }
                        ls.Add(model);
                    }
                }
                break;
            }
            // total is simply the number of columns collected from the first header row.
            var result = new { total = ls.Count, rows = ls };
            return Utility.ToJson(result);
        }

        /// <summary>
        /// 保存列设置数据
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string SaveColSetting(ColSettingRequestModel requestParas)
        {
            // This default is only returned when an exception stops the service call, and in that
            // case it is marked as failed below.
            var result = new WebResponseModel { Success = true, Data = "", Message = "" };
            //获取参数
            string reportname = requestParas.ReportName;
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            try
            {
                List<SheetDetailInfoModel> sheetInfoList = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                // Settings are saved under report name, grid ID and operator, and the service's
                // response replaces the default one.
                result = _columnSettingService.SaveColSetting(reportname, requestParas.GridID, operId, sheetInfoList);
            }
            catch (System.Exception ex)
            {
                result.Success = false;
                result.Message = string.Format("未知异常，列设置保存失败,详细{0}", ex.Message);
            }
            return Utility.ToJson(result);
        }

        /// <summary>
        /// 清空列设置的数据
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string ClearColSetting(ColSettingRequestModel requestParas)
        {
            var result = new WebResponseModel { Success = true, Data = "", Message = "" };
            //获取参数
            string reportname = requestParas.ReportName;
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            try
            {
                // Saved settings are cleared before the submitted list is parsed, so if parsing
                // fails, the clear has already happened but failure is reported.
                result = _columnSettingService.ClearColSetting(reportname, operId);
                List<SheetDetailInfoModel> sheetInfoList = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);

                // Each submitted column is reset to its defaults, with the header set back to its
                // title and the column shown and printed; the reset list is returned as Data in
                // the clear call's response.
                foreach (var temp in sheetInfoList)
                {
                    temp.Headname = temp.Titlelabel;
                    temp.Displayflag = "1";
                    temp.IsDisplay = true;
                    temp.Printflag = "1";
                    temp.IsPrint = true;
                }
                result.Data = sheetInfoList;
            }
            catch (System.Exception ex)
            {
                result.Success = false;
                result.Message = string.Format("未知异常，清空列设置失败,详细{0}", ex.Message);
            }
            return Utility.ToJson(result);
        }

        /// <summary>
        /// 获取首页三个超链接数字
        /// </summary>
        /// <param name="branch"></param>
        /// <returns></returns>
        public string GetIndexTotal(string branch, string type)
        {
            // The service builds the whole response; branch and type are passed through unchanged.
            WebResponseModel response = _commonService.GetIndexTotal(branch, type);
            return response.ToString();
        }

        /// <summary>
        /// 获取首页图表数据
        /// </summary>
        /// <param name="branch"></param>
        /// <returns></returns>
        public string GetIndexChart(string branch)
        {
            // Chart data is serialized directly, without the WebResponseModel wrapper most other
            // actions here use.
            var list = _commonService.GetIndexChart(branch);
            string json = Utility.ToJson(list);
            return json;
        }
    }
}
