/*
 * Serves the supplier area's shared JSON endpoints and picker pages: system parameters, the
 * current operator id, common dropdown data, per-operator grid column settings, index totals and
 * charts, and the product category tree. Most data methods call ISCommonService or
 * ISColumnSettingService, which the constructor receives, or resolve a service from
 * EVMETORContext.Current.Container. They then serialize the result with Utility.ToJson or
 * WebResponseModel.ToString and return it as a string. Column settings follow a cycle:
 * GetColSettingList merges the grid's header definition with the settings saved for the current
 * report and operator, SaveColSetting stores edited settings, and ClearColSetting removes them and
 * sends the columns back reset to visible and printable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AlvaTo.BaseData;
using AlvaTo.Common;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier;
using AlvaTo.Supplier.Business;
using AlvaTo.Supplier.Sys;
using AlvaTo.Utils;
using MimeLio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System;

namespace WebBuss.Areas.Supplier.Controllers
{
    [EVMETORAuthorize]
    public class CommonController : Controller
    {
        private ISCommonService _commonService;
        private ISColumnSettingService _columnSettingService;

        /// <summary>
        /// Both services come in through the constructor and are kept in fields for use by the data
        /// actions.
        /// </summary>
        public CommonController(ISCommonService commonService, ISColumnSettingService columnSettingService)
        {
            _commonService = commonService;
            _columnSettingService = columnSettingService;
        }
        public ActionResult SelectCommon()
        {
            return View();
        }
        [SkipCheckPermission]
        public ActionResult Index()
        {
            return View();
        }
        #region 系统参数
        [SkipCheckPermission(false)]
        public string GetSysCommon()
        {
            ISysParameterService s = EVMETORContext.Current.Container.Get<ISysParameterService>();

            SysCommonModel model = s.GetSysCommonModel();
            // Success mirrors whether the parameter service returned a model, so a null model
            // yields Success false with null Data.
            WebResponseModel data = new WebResponseModel() { Success = (model != null), Data = model };
            return data.ToString();
        }
        #endregion

        [SkipCheckPermission(false)]
        public ContentResult GetCurrentId()
        {
            // Stays empty when the context has no current user, so the response is an empty operId
            // rather than an error.
            string operId = string.Empty;
            if (EVMETORContext.Current.CurrentUser != null)
            {
                operId = EVMETORContext.Current.CurrentUser.OperId;
            }
            var json = Utility.ToJson(new { operId = operId });
            return new ContentResult { Content = json };
        }
        #region 公共下拉
        public string GetCommonData()
        {
            // A new request model is passed in, and TotalRecordCount is read back from it after
            // the call, so total reports whatever count the service stores there.
            WebRequestModel requestParas = new WebRequestModel();

            IList<CommonDataModel> cate = _commonService.GetCommonData(requestParas);

            var jsonData = new
            {
                total = requestParas.TotalRecordCount,
                rows = cate
            };
            string jsonStr = Utility.ToJson(jsonData);
            return jsonStr;
        }
        public string GetBranchAll()
        {
            IList<CommonDataModel> comm = _commonService.GetBranchAll();
            // Success is reported as true however many branches come back, including none.
            WebResponseModel model = new WebResponseModel() { Success = true, Data = comm };
            return model.ToString();
        }

        #endregion

        #region 表、列筛选
        public ActionResult GridFilter()
        {
            return View();
        }
        #endregion
        #region 可视化图表
        public ActionResult SelectChart()
        {
            return View();
        }
        #endregion
        #region 列设置
        public ActionResult ColumnSetting()
        {
            return View();
        }
        public string GetColSettingList(ColSettingRequestModel requestParas)
        {
            // Collects one entry per leaf header cell, in header order.
            IList<SheetDetailInfoModel> ret = new List<SheetDetailInfoModel>();
            SheetDetailInfoModel deCol = null;
            string reportCode = requestParas.ReportName;
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            //根据报表ID和操作员ID查询出列配置信息
            IList<SheetDetailInfoModel> columnSettigns = _columnSettingService.GetColSettingList(reportCode, operId);
            // Records whether this operator has any saved settings for the report; without them
            // each column keeps the defaults set below.
            bool flag = columnSettigns.Count() > 0 ? true : false;


            //转换列头
            JArray lists = (JArray)JsonConvert.DeserializeObject(requestParas.GridColumns);
            foreach (JToken item in lists)
            {
                foreach (JObject row in item)
                {
                    // Cells that carry colspan are skipped; only cells without it become column
                    // entries.
                    if (row["colspan"] == null)
                    {
                        // Every column starts visible and printable, with both flag strings set to
                        // "1".
                        SheetDetailInfoModel obj = new SheetDetailInfoModel { Displayflag = "1", IsDisplay = true, Printflag = "1", IsPrint = true };
                        obj.Titlelabel = row["title"].ToString();
                        if (row["oldTitle"] != null)
                        {
                            // When oldTitle is present it takes precedence over title as the
                            // label, and it is trimmed.
                            obj.Titlelabel = row["oldTitle"].ToString().Trim();
                        }
                        if (row["field"] != null)
                        {
                            obj.Columncode = row["field"].ToString().Trim();
                        }

                        //名称是传网页的，不会被替换
                        obj.Headname = obj.Titlelabel;
                        // IsDisplay was just set true, so every leaf cell passes this test and is
                        // added.
                        if (obj.IsDisplay || columnSettigns.Where(p => p.Columncode == obj.Columncode.Trim()).ToList().Count != 0)
                        {
                            if (flag)
                            {
                                // Matching uses the column code, trimmed when set; a cell with no
                                // field leaves Columncode null.
                                deCol = columnSettigns.Where(p => p.Columncode == obj.Columncode).FirstOrDefault();
                                // A saved setting overrides the flags and the header name; for
                                // example a cell with field " qty " and title "Qty" gets
                                // Columncode "qty", and a saved row for "qty" with Displayflag "0"
                                // and Headname "Quantity" returns it hidden under that name.
                                if (deCol != null)
                                {
                                    obj.Printflag = deCol.Printflag;
                                    obj.IsPrint = deCol.IsPrint;
                                    obj.Displayflag = deCol.Displayflag;
                                    obj.IsDisplay = deCol.IsDisplay;
                                    obj.Headname = deCol.Headname;
                                }
                            }
                            ret.Add(obj);
                        }
                    }

                }
                // Leaves after the first header row, so only the cells of the first row become
                // entries.
                break;
            }

            var jsonData = new
            {
                total = ret.Count,
                rows = ret,
            };
            // total is the number of entries built here, not a count taken from the settings
            // store.
            return Utility.ToJson(jsonData);
        }
        public string SaveColSetting(ColSettingRequestModel requestParas)
        {
            // Starts out as a success; the service's response replaces it once the save returns.
            WebResponseModel responseData = new WebResponseModel { Success = true, Data = "", Message = "" };
            string reportCode = requestParas.ReportName;

            string operId = EVMETORContext.Current.CurrentUser.OperId;
            try
            {
                // ColSettings holds the edited columns as a JSON array; a parse error lands in the
                // catch below and comes back as Success false with the exception text.
                List<SheetDetailInfoModel> columnSettigns = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                responseData = _columnSettingService.SaveColSetting(reportCode, requestParas.GridID, operId, columnSettigns);

            }
            catch (Exception ex)
            {
                responseData.Success = false;
                responseData.Message = string.Format("未知异常，列设置保存失败,详细{0}", ex.Message);

            }
            return Utility.ToJson(responseData);
        }

        public string ClearColSetting(ColSettingRequestModel requestParas)
        {
            WebResponseModel responseData = new WebResponseModel { Success = true, Data = "", Message = "" };
            string reportCode = requestParas.ReportName;

            string operId = EVMETORContext.Current.CurrentUser.OperId;
            try
            {
                // Stored settings are cleared before ColSettings is parsed, so a parse failure
                // still leaves them cleared while the response reports failure.
                responseData = _columnSettingService.ClearColSetting(reportCode, operId);
                IList<SheetDetailInfoModel> columnSettigns = JsonConvert.DeserializeObject<List<SheetDetailInfoModel>>(requestParas.ColSettings);
                foreach (var item in columnSettigns)
                {
                    // Each column is reset to the same defaults GetColSettingList uses: header
                    // name equal to its label, visible and printable.
                    item.Headname = item.Titlelabel;
                    item.Displayflag = "1";
                    item.IsDisplay = true;
                    item.Printflag = "1";
                    item.IsPrint = true;
                }
                // The reset columns replace whatever Data the clear call returned, so the page can
                // redraw the grid without another request.
                responseData.Data = columnSettigns;
            }
            catch (Exception ex)
            {
                responseData.Success = false;
                responseData.Message = string.Format("未知异常，清空列设置失败,详细{0}", ex.Message);
            }
            return Utility.ToJson(responseData);
        }
        #endregion

        #region Index页
        public string GetIndexTotal(string branch, string type)
        {
            WebResponseModel q = _commonService.GetIndexTotal(branch, type);
            return q.ToString();
        }
        public string GetIndexChart(string branch)
        {
            var chart = _commonService.GetIndexChart(branch);
            string jsonStr = Utility.ToJson(chart);
            return jsonStr;
        }
        #endregion

        #region 查询	分类
        /// <summary>
        /// 得到任一个业务的商品分类
        /// </summary>
        /// <param name="type">业务类别： 1：供应商 2：批发  4： 加盟店</param>
        /// <returns></returns>
        public string GetProductTreeData(string type)
        {
            IList<CommonDataModel> list = _commonService.GetProductTypeAll();
            // Builds at most three levels: roots are types with an empty ParentId, their children
            // have ParentId equal to the root's No, and grandchildren have ParentId equal to the
            // child's No; deeper descendants are left out.
            var tree = list.Where(root => string.IsNullOrEmpty(root.ParentId)).Select(root =>
            {
                IEnumerable<CommonDataModel> children = list.Where(t => root.No.Equals(t.ParentId));
                return new
                {
                    id = root.No,
                    text = root.Name,
                    state = (children.Count() == 0) ? "open" : "closed",
                    parentid = root.ParentId,
                    children = list.Where(s => root.No.Equals(s.ParentId)).Select(s =>
                    {
                        // This projection is lazy and runs during serialization, where it
                        // reassigns the shared children variable; the root's state was already
                        // computed when its object was built, so it is unaffected.
                        children = list.Where(t => s.No.Equals(t.ParentId));
                        return new
                        {
                            id = s.No,
                            text = s.Name,
                            @checked = false,
                            state = (children.Count() == 0) ? "open" : "closed",
                            parentid = s.ParentId,
                            children = children.Select(t => new { id = t.No, text = t.Name, parentId = t.ParentId, state = "open" })
                        };
                    })

                };
            }).ToArray();
            string jsonStr = Utility.ToJson(tree);
            return jsonStr;
        }
        #endregion

        #region 查询	得到所有商品
        /// <summary>
        /// 选择商品页面
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectProduct()
        {
            return View();
        }
        /// <summary>
        /// 查询所有商品
        /// </summary>
        /// <returns></returns>
        public string GetProductData()
        {
            WebRequestModel requestParas = new WebRequestModel();
            // The product service is resolved from the context container on each call instead of
            // being passed to the constructor.
            IProductService s = EVMETORContext.Current.Container.Get<IProductService>();
            ReportResponseModel ret = s.GetProductData(requestParas);

            string jsonStr = Utility.ToJson(ret);
            return jsonStr;
        }

        #endregion
    }
}
