/*
 * Serves the bill screens' shared dialogs as plain views and answers their AJAX calls with JSON
 * strings. It returns system parameters, the current operator id, and product or common lookup
 * data. It also manages per-user grid column layouts, keyed by report name and operator id.
 * GetColSettingList merges the grid's own column definitions with the operator's saved rows.
 * SaveColSetting stores an edited list, and ClearColSetting deletes the saved rows and sends the
 * request's columns back with every display and print flag reset to its default.
 */
namespace WebBuss.Areas.Bills.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using Newtonsoft.Json;
    using AlvaTo.Bills;
    using AlvaTo.BaseData;
    using AlvaTo.Utils;
    using AlvaTo.Common;
    using AlvaTo.Models;
    using AlvaTo.Models.BaseData;
    using AlvaTo.Models.Sys;
    using AlvaTo.Supplier.Sys;
    using MimeLio;

    [EVMETORAuthorize]
    public class CommonController : Controller
    {
        /// <summary>
        /// Both services come in through the constructor. _commonService feeds the product and
        /// common data lookups, and _columnSettingService backs the three column-layout actions.
        /// </summary>
        IBCommonService _commonService;
        ISColumnSettingService _columnSettingService;

        public CommonController(IBCommonService commonService,
            ISColumnSettingService columnSettingService)
        {
            _commonService = commonService;
            _columnSettingService = columnSettingService;
        }

        /// <summary>
        /// 挑选功能
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectCommon() {
            return View();
        }

        [SkipCheckPermission]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 前台无权限获取当前的系统参数配置
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission(false)]
        public String GetSysCommon()
        {
            // The parameter service is resolved from the container on each call instead of being
            // injected through the constructor.
            AlvaTo.Common.ISysParameterService _SysParameterService = MimeLio.EVMETORContext.Current.Container.Get<AlvaTo.Common.ISysParameterService>();

            SysCommonModel sysmodel = _SysParameterService.GetSysCommonModel(); 
            // Success is true only when the service returned a model; otherwise the response
            // carries Success false and null data.
            var result = new WebResponseModel() { Success = (sysmodel == null) ? false : true, Data = sysmodel };
            return result.ToString();
        }

        /// <summary>
        /// 前台无权限获取当前操作员编号
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission(false)]
        public ContentResult GetCurrentId()
        {
            string opearId = string.Empty;
            // With no logged-in user the response is {"id":""}, not an error.
            if (MimeLio.EVMETORContext.Current.CurrentUser != null)
            {
                opearId = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
            }
            string dataJson = AlvaTo.Utils.Utility.ToJson(new { id = opearId });
            return new ContentResult() { Content = dataJson };
        }

        /// <summary>
        /// 表格添加筛选器的卡片页
        /// </summary>
        /// <returns></returns>
        public ActionResult GridFilter()
        {
            return View();
        }
        public ActionResult SelectChart() {
            return View();
        }
        /// <summary>
        /// 列表布局设置卡片
        /// </summary>
        public ActionResult ColumnSetting() {
            return View();
        }
        public ActionResult SelectProduct() {
            return View();
        }

        public ActionResult SelectProduct_Stock() {
            return View();
        }

        public string GetProductData() {
            // A fresh request model is built here with no values copied from the HTTP request, and
            // the service result is serialized unchanged.
            AlvaTo.Models.WebRequestModel model = new AlvaTo.Models.WebRequestModel();
            var data = _commonService.GetProductData(model);
            string result = AlvaTo.Utils.Utility.ToJson(data);
            return result;
        }

        public string GetCommonData() {
            AlvaTo.Models.WebRequestModel model = new AlvaTo.Models.WebRequestModel();
            var data = _commonService.GetCommonData(model);
            string result = AlvaTo.Utils.Utility.ToJson(data);
            return result;
        }

        /// <summary>
        /// 获取列设置列表
        /// </summary>
        /// <param name="requestParas">请求参数</param>
        public string GetColSettingList(ColSettingRequestModel requestParas)
        {
            IList<SheetDetailInfoModel> listSheetDetailInfo = new List<SheetDetailInfoModel>();
            string reportID = requestParas.ReportName;
            // Saved layouts are looked up by report name together with operator id, so each
            // operator keeps their own column settings per report.
            string userId = MimeLio.EVMETORContext.Current.CurrentUser.OperId;


            //获取字段列信息
            IList<SheetDetailInfoModel> detailInfoModel = _columnSettingService.GetColSettingList(reportID, userId);
            //检查是否为重置
            Boolean isReset = detailInfoModel.Count() == 0 ? true : false;
            //将Json数据转换为Jarray  
            var gridDatas = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(requestParas.GridColumns);
            //循环内嵌数据，获取明细表格
            foreach (var gridData in gridDatas)
            {
                foreach (var column in gridData)
                {
                    SheetDetailInfoModel detailInfoTmp = new SheetDetailInfoModel()
                    {
                        Displayflag = "1",
                        IsDisplay = true,
                        Printflag = "1",
                        IsPrint = true
                    };
                    //列合并不做处理
                    if (((Newtonsoft.Json.Linq.JObject)column)["colspan"] == null)
                    {
                        detailInfoTmp.Titlelabel = ((Newtonsoft.Json.Linq.JObject)column)["title"].ToString();
                        // When oldTitle is present it replaces title as the label, which is
                        // trimmed only in that case.
                        if (((Newtonsoft.Json.Linq.JObject)column)["oldTitle"] != null) { detailInfoTmp.Titlelabel = ((Newtonsoft.Json.Linq.JObject)column)["oldTitle"].ToString().Trim(); }
                        // Without "field", Columncode stays unset (null); it is trimmed when set.
                        if (((Newtonsoft.Json.Linq.JObject)column)["field"] != null) { detailInfoTmp.Columncode = ((Newtonsoft.Json.Linq.JObject)column)["field"].ToString().Trim(); }
                        detailInfoTmp.Headname = detailInfoTmp.Titlelabel;
                        if (detailInfoTmp.IsDisplay || (detailInfoModel.Where(p => p.Columncode == detailInfoTmp.Columncode.Trim()).ToList()).Count > 0)
                        {
                            if (!isReset)
                            {
                                // The first saved row with the same Columncode overrides both flag
                                // pairs and Headname, while Titlelabel still comes from the
                                // request.
                                var dbValue = detailInfoModel.Where(p => p.Columncode == detailInfoTmp.Columncode).FirstOrDefault();
                                if (dbValue != null)
                                {
                                    detailInfoTmp.Printflag = dbValue.Printflag;
                                    detailInfoTmp.IsPrint = dbValue.IsPrint;
                                    detailInfoTmp.Displayflag = dbValue.Displayflag;
                                    detailInfoTmp.IsDisplay = dbValue.IsDisplay;
                                    detailInfoTmp.Headname = dbValue.Headname;
                                }
                            }
                            listSheetDetailInfo.Add(detailInfoTmp);
                        }
                    }
                }
                // Only the first inner array is read. For example, [[{"title":"Name","field":"name
                // "},{"title":"Group","colspan":2}],[...]] yields a single row with Columncode
                // "name". If a saved "name" row has Displayflag "0", that value is copied in, and
                // the result has allCount 1.
                break;
            }
            //数据对象输入前台
            var dynObj = new { allCount = listSheetDetailInfo.Count, arrDisplay = listSheetDetailInfo };
            //返回Json数据
            return AlvaTo.Utils.Utility.ToJson(dynObj);
        }

        /// <summary>
        /// 保存列表设置
        /// </summary>
        /// <param name="requestParas">参数</param>
        public string SaveColSetting(ColSettingRequestModel requestParas)
        {
            var result = new WebResponseModel { Success = true, Data = "", Message = "" };
            //初始化入参
            string reportID = requestParas.ReportName;
            string userId = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
            try
            {
                //获取列设置参数
                var colSettings = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                //保存入库
                result = _columnSettingService.SaveColSetting(reportID, requestParas.GridID, userId, colSettings);
            }
            catch (Exception ex)
            {
                // An exception keeps whatever result object was current and only flips Success and
                // sets Message, so the client always receives JSON.
                result.Success = false;
                result.Message = string.Format("未知异常，列设置保存失败,详细{0}", ex.Message);
            }
            return AlvaTo.Utils.Utility.ToJson(result);
        }

        /// <summary>
        /// 清空列表设置
        /// </summary> 
        /// <param name="requestParas">参数</param>
        public string ClearColSetting(ColSettingRequestModel requestParas)
        {
            var result = new WebResponseModel { Success = true, Data = "", Message = "" };
            //初始化入参
            string reportID = requestParas.ReportName;
            string userId = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
            try
            {
                //删除列设置
                result = _columnSettingService.ClearColSetting(reportID, userId);
                //恢复表格的默认配置返回给前台（请求传入的层叠数据结构）
                var colSettings = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                foreach (var item in colSettings)
                {
                    // These values match the defaults GetColSettingList uses, so the client sees
                    // the same columns it would get with no saved settings.
                    item.Headname = item.Titlelabel;
                    item.Displayflag = "1";
                    item.IsDisplay = true;
                    item.Printflag = "1";
                    item.IsPrint = true;
                }
                result.Data = colSettings;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = string.Format("未知异常，清空列设置失败,详细{0}", ex.Message);
            }
            return AlvaTo.Utils.Utility.ToJson(result);
        }
    }
}
