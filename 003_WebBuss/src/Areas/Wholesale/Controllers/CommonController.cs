/*
 * Backs shared wholesale functions: product selection, the product category tree, system
 * parameters, the current operator id and per-user grid column settings. Most actions return a
 * view or a JSON string built from _commonService or _columnSettingService, both taken in the
 * constructor, while GetSysCommon resolves its service from the context container.
 * GetColSettingList merges the posted grid header with the user's saved settings for a report,
 * SaveColSetting stores an edited list, and ClearColSetting deletes the saved list and returns the
 * posted columns reset to defaults. All three key settings by report name and the current OperId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Models.Sys;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using AlvaTo.Utils;
using WebBuss.App_Start;
using AlvaTo.Models.BaseData;
using AlvaTo.Wholesale;
using AlvaTo.Supplier.Sys;
using MimeLio;
using AlvaTo.Models;
using AlvaTo.Common;
using System.Dynamic;
using AlvaTo.BaseData;

namespace WebBuss.Areas.Wholesale.Controllers
{
    [EVMETORAuthorize]
    public class CommonController : Controller
    {
        #region 初始化
        /// <summary>
        /// 公共函数服务接口
        /// </summary>
        private IWCommonService _commonService;

        /// <summary>
        /// The column-setting service that the three column-setting actions use to read, save and
        /// clear a user's saved columns.
        /// </summary>
        private ISColumnSettingService _columnSettingService;

        #endregion

        #region 构造函数 /注入相关服务
        public CommonController(IWCommonService commonService ,ISColumnSettingService columnSettingService)
        {
            _commonService = commonService;
            _columnSettingService = columnSettingService;
        }
        #endregion

        #region 打开商品选择界面

        public ActionResult SelectCommon()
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
            // The parameter service is looked up from the context container on each call rather
            // than injected like the other services.
            var sysService = EVMETORContext.Current.Container.Get<ISysParameterService>();
            SysCommonModel result = sysService.GetSysCommonModel();

            // Success reflects only whether the service returned a model, so a null model gives
            // Success false with null Data.
            WebResponseModel webResult = new WebResponseModel { Success = result == null ? false : true, Data = result };

            return webResult.ToString();
        }
        #endregion

        #region 获取当前用户
        /// <summary>
        /// 获取当前用户
        /// </summary>
        /// <returns></returns>
        [SkipCheckPermission(false)]
        public ContentResult GetCurrentId() {
            // With no current user the id stays empty, so the content property is an empty string
            // rather than the request failing.
            var currentId = string.Empty;
            if (EVMETORContext.Current.CurrentUser != null) {
                currentId = EVMETORContext.Current.CurrentUser.OperId;
            }
            var strJson = new { content = currentId }.ToJson();
            return new ContentResult { Content = strJson };
        }
        #endregion

        #region 初始视图
        /// <summary>
        /// 首页
        /// </summary>
        /// <returns></returns>
         [SkipCheckPermission]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region 表格过滤
        public ActionResult GridFilter()
        {
            return View();
        }
        #endregion

        #region 图表页面
        public ActionResult SelectChart()
        {
            return View();
        }
        #endregion

        #region 点击供应商列表显示列设置列表
        /// <summary>
        /// 点击供应商列表显示列设置。
        /// </summary>
        /// <returns></returns>
        public ActionResult ColumnSetting()
        {
            return View();
        }
        #endregion

        #region 打开商品选择界面
        public ActionResult SelectProduct()
        {
            return View();
        }

        /// <summary>
        /// 获取商品选择列表数据。
        /// </summary>
        /// <returns></returns>
        public string GetProductData()
        {
            // The request model is passed whole to the service, which produces the candidate
            // product list.
            WebRequestModel requestParas = new WebRequestModel();
            //得到待选列表内容
            ReportResponseModel result = _commonService.GetProductData(requestParas);
            string strJson = result.ToJson();
            return strJson;
        }

        /// <summary>
        /// 获取商品分类树。
        /// </summary>
        /// <returns></returns>
        public string GetProductClsTreeData()
        {
            IList<ItemClsModel> list = _commonService.GetProductClsTreeData();
            // Roots are categories with a null or empty ClsParent. A category's children are the
            // entries whose ClsParent equals its trimmed ItemClsno; the comparison is exact and
            // ClsParent itself is not trimmed.
            var result = from root in list
                         where string.IsNullOrEmpty(root.ClsParent)
                         select new
                         {
                             // A node is a leaf when no entry names it as parent; leaves are
                             // marked "open" and nodes with children "closed". For example, with A
                             // under no parent, A1 under A and A11 under A1, A and A1 come out
                             // closed with children, and A11 comes out as an open leaf.
                             id = root.ItemClsno.Trim(),
                             text = root.ItemClsname,
                             leaf = list.Where(t => root.ItemClsno.Trim().Equals(t.ClsParent)).Count() == 0,
                             expanded = list.Where(t => root.ItemClsno.Trim().Equals(t.ClsParent)).Count() == 0 ? "open" : "closed",
                             iconCls = "",
                             parentId = root.ClsParent,
                             children = from s in list where root.ItemClsno.Trim().Equals(s.ClsParent)
                                        select new
                                        {
                                            id = s.ItemClsno.Trim(),
                                            text = s.ItemClsname,
                                            iconCls = "",
                                            leaf = list.Where(t => s.ItemClsno.Trim().Equals(t.ClsParent)).Count() == 0,
                                            expanded = list.Where(t => s.ItemClsno.Trim().Equals(t.ClsParent)).Count() == 0 ? "open" : "closed",
                                            parentId = s.ClsParent,
                                            children = from t in list where s.ItemClsno.Trim().Equals(t.ClsParent)
                                                       select new
                                                       {
                                                           // Third-level nodes are always emitted as open
                                                           // leaves with no children, so the tree is at most
                                                           // three levels deep whatever the category data
                                                           // holds.
                                                           id = t.ItemClsno.Trim(),
                                                           text = t.ItemClsname,
                                                           parentId = t.ClsParent,
                                                           iconCls = "",
                                                           leaf = true,
                                                           expanded = "open",
                                                           children = new object[] { }
                                                       }
                                        }
                         };
            // The query is deferred until ToArray, and the Where counts run again for every node,
            // scanning the whole list each time.
            string strJson = result.ToArray().ToJson();
            return strJson;
        }
        #endregion 

        #region 显示列设置
        /// <summary>
        /// 查询可选显示列
        /// </summary>
        /// <param name="requestParas">报表名称及表格列</param>
        /// <returns></returns>
        public string GetColSettingList(ColSettingRequestModel requestParas)
        {
            // Holds the merged columns in header order; each entry starts shown and printed and
            // takes saved values when a match exists.
            IList<SheetDetailInfoModel> lstSelectedColumns =
                                                new List<SheetDetailInfoModel>();//最终返回的显示列集合
            SheetDetailInfoModel sheetDetailInfoModel = null;
            string repCode = requestParas.ReportName;
            string operId = EVMETORContext.Current.CurrentUser.OperId;

            //获取当前用户已经设置好的
            IList<SheetDetailInfoModel> lstCurrentSettedColumns = _columnSettingService.GetColSettingList(repCode, operId);

            // flag records whether this user has any saved columns for the report, so the
            // per-column lookup is skipped when there are none.
            bool flag = lstCurrentSettedColumns.Count() != 0;

            // GridColumns must be a JSON array of header rows, and each row must itself be an
            // array of column objects.
            JArray arrGridColumns = (JArray)JsonConvert.DeserializeObject(requestParas.GridColumns);

            foreach (var item in arrGridColumns)
            {
                foreach (var col in item)
                {
                    //列分组时 合并的列 暂时不用记录，比如 操作 操作人 操作时间，只记录操作 操作人 操作时间
                    if (col["colspan"] == null)
                    {
                        SheetDetailInfoModel currentModel = new SheetDetailInfoModel
                        {
                            Displayflag = "1",
                            IsDisplay = true,
                            Printflag = "1",
                            IsPrint = true
                        };


                        // Every non-spanning column must carry a title; a trimmed oldTitle
                        // replaces it when present, and the result also becomes the default
                        // Headname.
                        currentModel.Titlelabel = col["title"].ToString();

                        if (col["oldTitle"] != null)
                        {
                            currentModel.Titlelabel = col["oldTitle"].ToString().Trim();
                        }

                        if (col["field"] != null)
                        {
                            currentModel.Columncode = col["field"].ToString().Trim();
                        }

                        currentModel.Headname = currentModel.Titlelabel;


                        if(currentModel.IsDisplay || lstCurrentSettedColumns.Where(p => p.Columncode == currentModel.Columncode.Trim()).ToList().Count!=0)
                        {
                            if (flag)
                            {
                                // Saved settings are matched by column code; a column with no
                                // field has a null Columncode.
                                sheetDetailInfoModel = lstCurrentSettedColumns.Where(p => p.Columncode == currentModel.Columncode)
                                                        .FirstOrDefault();

                                // A saved entry overrides both flags, their boolean forms and the
                                // header text, but the title and column code still come from the
                                // posted header.
                                if (sheetDetailInfoModel != null)
                                {
                                    currentModel.Printflag = sheetDetailInfoModel.Printflag;
                                    currentModel.IsPrint = sheetDetailInfoModel.IsPrint;
                                    currentModel.Displayflag = sheetDetailInfoModel.Displayflag;
                                    currentModel.IsDisplay = sheetDetailInfoModel.IsDisplay;
                                    currentModel.Headname = sheetDetailInfoModel.Headname;
                                }
                            }
                            lstSelectedColumns.Add(currentModel);
                        }
                    }
                }
                // The outer loop stops after its first element, so only the first header row is
                // read. For example,
                // [[{"field":"a","title":"A"},{"title":"Op","colspan":2}],[...]] yields one
                // column, a, titled A.
                break;
            }

            {
                // The response pairs the column count with the list.
                var result = new
                {
                    totals = lstSelectedColumns.Count,      
                    result = lstSelectedColumns
                };

                return result.ToJson();
            }

        }

        /// <summary>
        /// 列设置 保存
        /// </summary>
        /// <param name="requestParas">报表名及保存的字段集合 json</param>
        /// <returns></returns>
        public string SaveColSetting(ColSettingRequestModel requestParas)
        {
            WebResponseModel result = new WebResponseModel { Success = true, Data = "", Message = "" };
            string repCode = requestParas.ReportName;
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            try
            {  
                // ColSettings is a JSON array of column settings; malformed JSON or a service
                // exception falls into the catch below and is reported as a failure carrying the
                // exception message.
                List<SheetDetailInfoModel> lstColSetting = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                // On success the service's own response replaces the default success object.
                result = _columnSettingService.SaveColSetting(repCode, requestParas.GridID, operId, lstColSetting);
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = string.Format("未知异常，列设置保存失败,详细{0}",ex.Message);
            }

            // This action serializes with ToJson, whereas the business controllers return their
            // WebResponseModel through ToString.
            return result.ToJson();
        }

        /// <summary>
        /// 清空列设置
        /// </summary>
        /// <param name="requestParas">报表名及列集合 json</param>
        public string ClearColSetting(ColSettingRequestModel requestParas)
        {
            WebResponseModel result = new WebResponseModel { Success = true, Data = "", Message = "" };
            string repCode = requestParas.ReportName;
            string operId = EVMETORContext.Current.CurrentUser.OperId;

            try
            {
                // The saved settings are cleared before the posted columns are parsed, so if
                // parsing then fails the settings stay cleared while the response reports failure.
                result = _columnSettingService.ClearColSetting(repCode, operId);
                List<SheetDetailInfoModel> lstNewColumns = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                foreach (SheetDetailInfoModel item in lstNewColumns)
	            {
		            // Each posted column is reset to defaults: the header text goes back to its
		            // title, and the column is shown and printed.
		            item.Headname = item.Titlelabel;
                    item.Displayflag = "1";
                    item.IsDisplay = true;
                    item.Printflag = "1";
                    item.IsPrint = true;
	            }
                // The reset columns are returned as Data on the service's own response.
                result.Data = lstNewColumns;
            }
            catch(Exception ex)
            {
                result.Success = false;
                result.Message = string.Format("未知异常，清空列设置失败,详细{0}",ex.Message);
            }

            return result.ToJson();
        }
        #endregion
    }
}
