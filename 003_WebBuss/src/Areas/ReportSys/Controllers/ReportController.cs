/*
 * Serves report data in two forms: an Excel download built as an HTML table, and print-ready table
 * markup returned inside JSON. Both paths split a query address of the form
 * module/controller/action, find a report service by reflection, run the named method with the
 * decoded filter rules and an unbounded page, then walk the grid's column JSON to build header
 * rows and a field-to-format map that drives every body and footer cell. Printing takes two calls:
 * SaveReportPrintCache stores the request in session under a generated key, and
 * GetReportPrintCache later reads that key, applies the user's column print settings and renders
 * the rows. Decimal precision for price, quantity and amount cells comes from system parameters.
 */
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Report;
using AlvaTo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using EVMETOR.Core.Data;
using AlvaTo.ReportManage;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Reflection;
using AlvaTo.Common;
using AlvaTo.Models.Sys;
using AlvaTo.ReportManage.Sys;
using AlvaTo.Exporter;
using AlvaTo;

namespace WebBuss.Areas.ReportSys.Controllers
{
    /// <summary>
    /// 报表相关控制器
    /// </summary>
    [EVMETORAuthorize]
    public class ReportController : Controller
    {
        /// <summary>
        /// Supplies SysCommonModel, whose store_pricebit, store_numbit and store_amtbit set the
        /// decimal places for price, quantity and ratio, and amount cells in both export and print.
        /// </summary>
        private ISysParameterService _sysParameterService;
        /// <summary>
        /// Looks up per-user column print settings by report name; it is only reached through
        /// GetColSettingList.
        /// </summary>
        private IRColumnSettingService _columnSettingService;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="sysParameterService">系统参数服务层</param>
        /// <param name="columnSettingService">列设置服务层</param>
        public ReportController(ISysParameterService sysParameterService
            , IRColumnSettingService columnSettingService)
        {
            // Both services are kept for the life of the controller and never replaced.
            _sysParameterService = sysParameterService;
            _columnSettingService = columnSettingService;
        }

        /// <summary>
        /// 自定义列表Share本地化缓存
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 分多个视图展示的列表页，之后放到 “自定义报表需求”那边。这个表头较多，暂时设计成表头左边固定几个报表页
        /// </summary>
        /// <returns></returns>
        public ActionResult CommonReportList()
        {
            return View();
        }
        
        #region 导出
        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <param name="form">简单表格提交数据</param>
        /// <returns>本地xls文件</returns>
        public ActionResult ExportExcel(FormCollection form)
        {
            // controllerType is set to "2" right after being declared, so the branch below always
            // runs.
            string controllerType = String.Empty;
            controllerType = "2";

            if (controllerType == "2")
            {
                // The form carries the grid title, the column JSON (an array of header rows, each
                // an array of cell objects), the report's query address and the filter JSON.
                string gridTitle = (form as NameValueCollection)["GridTitle"];
                string gridColumns = (form as NameValueCollection)["GridColumns"];
                string queryAddress = (form as NameValueCollection)["QueryAddress"];
                string filter = (form as NameValueCollection)["Filter"];
                // QueryAddress is split on '/' with empty parts dropped, so "/Sales/Daily/GetList"
                // gives Sales, Daily and GetList. GetReportData uses these as namespace segment,
                // service class prefix and method name, and at least three parts are needed for
                // the indexes that follow.
                string[] querys = queryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                //获得报表数据
                ReportResponseModel reportResponse = this.GetReportData(querys[0], querys[1], querys[2], filter);
                // columns is an array of header rows, and its last row holds the leaf columns that
                // sit under any grouped header.
                JArray columns = (JArray)JsonConvert.DeserializeObject(gridColumns); //抬头
                if (reportResponse == null)
                {
                    return new EmptyResult();
                }
                // Rows and footers are serialized and parsed back as JArray, so each cell can be
                // read by field name with row[key] whatever type the service returned.
                JArray rows = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(reportResponse.rows));
                JArray footers = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(reportResponse.footer));
                // The file name is the grid title, or ReportExcel when the title is blank, then an
                // underscore, today's date as yyyyMMdd and .xls.
                string filename = string.Format("{1}_{0}.xls", DateTime.Now.ToString("yyyyMMdd"), string.IsNullOrEmpty(gridTitle) ? "ReportExcel" : gridTitle);
                
                // The workbook is really an HTML table. Sent with the Excel MIME type and an .xls
                // name, it is opened by Excel, which reads the vnd.ms-excel.numberformat and
                // mso-number-format styles set on the cells below.
                StringBuilder content = new StringBuilder("");
                content.Append("<table border='1' cellspacing='0' cellpadding='0'>");
                // When no system parameters are returned, every default format below stays in
                // force.
                SysCommonModel sysCommonModel = _sysParameterService.GetSysCommonModel();
                // Excel number formats default to two decimals, and any setting other than 3 or 4
                // keeps that default. The date and time patterns are fixed.
                string pricebit = "#,##0.00";
                string qtybit = "#,##0.00";
                string amountbit = "#,##0.00";
                string numPercentbit = "#0.00%";
                string dateFormat = "yyyy-MM-dd";
                string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string dateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                string timeFormatHodler = "HH:mm:ss";
                string DateMonthHolder = "yyyy-MM";
                if (sysCommonModel != null)
                {
                    if (sysCommonModel.store_amtbit == 3)
                    {
                        amountbit = "#,##0.000";
                    }
                    if (sysCommonModel.store_amtbit == 4)
                    {
                        amountbit = "#,##0.0000";
                    }
                    if (sysCommonModel.store_pricebit == 3)
                    {
                        pricebit = "#,##0.000";
                    }
                    if (sysCommonModel.store_pricebit == 4)
                    {
                        pricebit = "#,##0.0000";
                    }
                    // store_numbit sets both quantity and ratio precision; for example 3 gives
                    // #,##0.000 and #0.000%.
                    if (sysCommonModel.store_numbit == 3)
                    {
                        numPercentbit = "#0.000%";
                        qtybit = "#,##0.000";
                    }
                    if (sysCommonModel.store_numbit == 4)
                    {
                        numPercentbit = "#0.0000%";
                        qtybit = "#,##0.0000";
                    }
                }

                string formatter = "";
                string align = "left";
                string rowspan = "";
                string colspan = "";
                bool exportVarChar = false;
                // rowIndex counts header rows, so the serial cell and the field map are handled
                // only in the first row. colNum counts how many leaf columns the grouped headers
                // of the first row have used so far.
                int rowIndex = 0;

                int colNum = 0;
                JToken lastHeadRow = null;
                // After this loop lastHeadRow is the last header row, which holds the leaf
                // columns; it stays null when columns is empty.
                foreach (JToken column in columns)
                {
                    lastHeadRow = column;
                }

                // HeadBindNameList maps each exported field to its alignment, formatter and text
                // flag. Its keys decide which data cells every body and footer row writes.
                Dictionary<string, Column> HeadBindNameList = new Dictionary<string, Column>();
                foreach (JToken r in columns)
                {
                    content.Append("<tr style='font-size:14px;text-align:center; font-weight:bold;'>");
                    if (rowIndex == 0)
                    {
                        // The serial number header spans every header row, so it is written once,
                        // in the first row.
                        content.Append(string.Format("<th rowspan={0}>序号</th>", columns.Count()));
                    }

                    //抬头显示
                    foreach (JToken c in r)
                    {
                        // Per-cell settings are reset here so values from the previous header cell
                        // do not carry over.
                        formatter = "";
                        align = "left";
                        rowspan = "";
                        colspan = "";
                        exportVarChar = false;
                        // Hidden columns get no header cell. Because this skip comes before the
                        // field map is filled, they get no data cells either.
                        if (c["hidden"] != null && c["hidden"].ToString().ToUpper() == "TRUE")
                        {
                            continue;
                        }

                        if (c["align"] != null)
                        {
                            if (c["align"].ToString().Trim().ToLower() == "right")
                            {
                                align = "right";
                            }
                            else if (c["align"].ToString().Trim().ToLower() == "center")
                            {
                                align = "center";
                            }
                        }

                        if (c["formatter"] != null)
                        {
                            formatter = c["formatter"].ToString();
                        }
                        if (c["exportVarChar"] != null)
                        {
                            exportVarChar = c["exportVarChar"].ToString().ToLower() == "true" ? true : false;
                        }
                        if (rowIndex == 0)
                        {
                            // In the first row, a cell that has a field and no colspan is a leaf
                            // column and is mapped directly. If a field appears more than once,
                            // the first occurrence keeps its settings.
                            if (c["field"] != null && c["colspan"] == null && !string.IsNullOrEmpty(c["field"].ToString()) && !HeadBindNameList.ContainsKey(c["field"].ToString()))
                            {
                                HeadBindNameList.Add(c["field"].ToString(), new Column { align = align, formatter = formatter, exportVarChar = exportVarChar });
                            }
                            else
                            {
                                int colspanValue = 0;
                                // Any other first-row cell is treated as a group header.
                                // GetReportHeadChildList maps the colspan leaf columns of the last
                                // header row, starting at colNum, and colNum then advances by the
                                // span. A cell without a usable colspan reports a span of 0 and
                                // adds nothing.
                                HeadBindNameList = GetReportHeadChildList(colNum, out colspanValue, HeadBindNameList, lastHeadRow, c);
                                colNum += colspanValue;
                            }
                        }

                        // rowspan and colspan are copied onto the th exactly as given, so Excel
                        // lays out multi-row headers itself.
                        if (c["rowspan"] != null && !string.IsNullOrEmpty(c["rowspan"].ToString()))
                        {
                            rowspan = " rowspan='" + c["rowspan"].ToString() + "' ";
                        }
                        if (c["colspan"] != null && !string.IsNullOrEmpty(c["colspan"].ToString()))
                        {
                            colspan = " colspan='" + c["colspan"].ToString() + "' ";
                        }
                        // Each visible header cell needs a title property; the title is written
                        // into the th as it stands.
                        content.Append(string.Format("<th {1}{2}>{0}</th>", c["title"].ToString(), rowspan, colspan));
                    }
                    rowIndex++;
                    content.Append("</tr>");
                }
                string value = "";
                // i is the 1-based serial number written in the first cell of each data row.
                int i = 1;
                string dataType = "";
                foreach (JToken row in rows)
                {
                    content.Append("<tr>");
                    content.Append(string.Format("<td align='center'>{0}</td>", i.ToString()));
                    // Each row writes one cell per mapped field, in the map's key order. Body
                    // cells line up with the leaf headers only while that order matches the header
                    // layout.
                    foreach (string key in HeadBindNameList.Keys)
                    {
                        dataType = "";
                        // A field missing from the row becomes an empty cell.
                        value = row[key] == null ? "" : row[key].ToString();
                        if (HeadBindNameList[key].formatter == "utils.formatPrice")
                        {
                            // The named utils formatters from the grid are turned into Excel
                            // number formats, using the precision chosen above.
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", pricebit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatQty")
                        {
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", qtybit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                        {
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", amountbit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                        {
                            // Ratio values get a percent sign appended to the text, so 12.5
                            // becomes 12.5%, alongside the percent number format.
                            value = string.IsNullOrWhiteSpace(value) ? "" : (value + "%");
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", numPercentbit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatDate")
                        {
                            // Date and time columns are reformatted with a fixed pattern and
                            // forced to text format, so Excel does not reinterpret them. Values
                            // that DateTime.TryParse cannot read become empty.
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(dateFormat) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTime")
                        {
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(dateTimeFormat) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTimeSimp")
                        {
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(dateTimeSimpFormat) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatOnlyTime")
                        {
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(timeFormatHodler) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatMonth")
                        {
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(DateMonthHolder) : "";
                        }
                        else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter))
                        {
                            // Any other formatter string is passed straight through as an Excel
                            // number format, for example 0.0.
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", HeadBindNameList[key].formatter);
                            // A formatter starting with yyyy-MM is instead treated as a date
                            // pattern. The value is reformatted with that pattern and stored as
                            // text, and it is left unchanged when TryDateTime yields null.
                            if (HeadBindNameList[key].formatter.StartsWith("yyyy-MM"))
                            {
                                dataType = string.Format("style='mso-number-format:\"@\"'");
                                DateTime? date2 = value.TryDateTime();
                                if (date2 != null)
                                {
                                    value = Convert.ToDateTime(date2).ToString(HeadBindNameList[key].formatter);
                                }
                            }
                        }
                        else if (HeadBindNameList[key].exportVarChar)
                        {
                            // Columns flagged exportVarChar are always exported as text.
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                        }
                        else if (value.StartsWith("0") && !value.StartsWith("0.") && value != "0" && !value.Contains("-"))
                        {
                            // A value with a leading zero is forced to text so Excel keeps the
                            // zeros, unless it is a decimal, a bare 0, or contains '-'. So 00123
                            // stays 00123, while 0.5, 0 and 0-1 keep the default format.
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                        }
                        // Values are HTML-encoded before they go into the cell.
                        content.Append(string.Format("<td align='{0}' {2}>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(value), dataType));
                    }
                    content.Append("</tr>");
                    i++;
                }

                value = "";
                // Footer rows have an empty first cell instead of a serial number and use the same
                // field map as the body.
                foreach (JToken foot in footers)
                {
                    content.Append("<tr>");
                    content.Append(string.Format("<td></td>"));
                    foreach (string key in HeadBindNameList.Keys)
                    {
                        dataType = "";
                        value = foot[key] == null ? "" : foot[key].ToString();

                        // A footer value containing 合计 is a label, so it gets no number format.
                        if (value.IndexOf("合计") > -1)
                        {
                            dataType = "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatPrice")
                        {
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", pricebit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatQty")
                        {
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", qtybit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                        {
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", amountbit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                        {
                            value = string.IsNullOrWhiteSpace(value) ? "" : (value + "%");
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", numPercentbit);
                        }
                        else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter))
                        {
                            dataType = string.Format("style='vnd.ms-excel.numberformat: {0}'", HeadBindNameList[key].formatter);
                            if (HeadBindNameList[key].formatter.StartsWith("yyyy-MM"))
                            {
                                dataType = string.Format("style='mso-number-format:\"@\"'");
                                DateTime? date2 = value.TryDateTime();
                                if (date2 != null)
                                {
                                    value = Convert.ToDateTime(date2).ToString(HeadBindNameList[key].formatter);
                                }
                            }
                        }
                        else if (value.StartsWith("0") && !value.StartsWith("0.") && value != "0" && !value.Contains("-"))
                        {
                            dataType = string.Format("style='mso-number-format:\"@\"'");
                        }
                        content.Append(string.Format("<td align='{0}' {2}>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(value), dataType));
                    }
                    content.Append("</tr>");
                }
                content.Append("</table>");

                // The table is wrapped in a minimal HTML document that declares UTF-8, matching
                // the UTF-8 bytes sent, so Chinese headers and values come through intact.
                string htmlString = string.Format("<html><head><meta http-equiv=Content-Type content=\"text/html; charset=utf-8\"></head><body>{0}</body></html>", content);

                return File(Encoding.UTF8.GetBytes(htmlString), "application/vnd.ms-excel", filename);//日常使用
            }
            return new EmptyResult();
        }

        private static Dictionary<string, Column> GetReportHeadChildList(int CurrentColNum, out int colspanValue, Dictionary<string, Column> HeadBindNameList, JToken LastHeadRow, JToken column)
        {
            // Result is the same dictionary instance that was passed in. Entries are added in
            // place, and the return value is that same object.
            Dictionary<string, Column> Result = HeadBindNameList;
            colspanValue = 0;
            int colspanNum = 0;
            string colspanStr = "";
            if (column["colspan"] != null && !string.IsNullOrEmpty(column["colspan"].ToString()))
            {
                colspanStr = column["colspan"].ToString();
            }
            // A colspan that is missing, empty or not an integer parses to 0, and the method then
            // returns without adding anything. colspanValue reports the span back so the caller
            // can advance its column offset.
            int.TryParse(colspanStr, out colspanNum);
            colspanValue = colspanNum;
            if (colspanNum == 0)
            {
                return Result;
            }
            int tempIndex = 0;
            string datatype = "";
            string align = "";
            // The children of this group are the last-row cells at indexes CurrentColNum through
            // CurrentColNum + colspanNum - 1. For example, with CurrentColNum 1 and colspan 2,
            // last-row cells 1 and 2 are mapped. tempIndex counts every last-row cell, hidden or
            // not.
            foreach (JToken c in LastHeadRow)
            {
                if (tempIndex >= CurrentColNum && tempIndex < CurrentColNum + colspanNum)
                {
                    datatype = "";
                    align = "left";
                    if (c["align"] != null)
                    {
                        if (c["align"].ToString().Trim().ToLower() == "right")
                        {
                            align = "right";
                        }
                        else if (c["align"].ToString().Trim().ToLower() == "center")
                        {
                            align = "center";
                        }
                    }
                    if (c["formatter"] != null)
                    {
                        datatype = c["formatter"].ToString();
                    }
                    // Fields already in the map are skipped, so a leaf mapped earlier keeps its
                    // first settings. Child entries are created without an exportVarChar value.
                    if (c["field"] != null && !string.IsNullOrEmpty(c["field"].ToString()) && !HeadBindNameList.ContainsKey(c["field"].ToString()))
                    {
                        HeadBindNameList.Add(c["field"].ToString(), new Column { align = align, formatter = datatype });
                    }
                }
                tempIndex++;
            }

            return Result;
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="view">报表模块名</param>
        /// <param name="controller">报表控制器名</param>
        /// <param name="action">报表控制器方法名</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>报表数据</returns>
        private ReportResponseModel GetReportData(string view, string controller, string action, string filter)
        {
            // The service type is resolved by name with throwOnError false and ignoreCase true, so
            // an unknown module or controller returns null instead of throwing. For view Sales and
            // controller Daily the name is MimeLio.ReportManage.Sales.DailyService in the MimeLio
            // assembly.
            Type reportSevice = Type.GetType(string.Format("MimeLio.ReportManage.{0}.{1}Service,MimeLio", view, controller), false, true);
            if (reportSevice != null)
            {
                // The action is looked up by name among the type's public methods and invoked on a
                // new instance built with the parameterless constructor.
                MethodInfo reportMethod = reportSevice.GetMethod(action);
                // PageIndex 1 with PageSize int.MaxValue asks for every row in one page, so
                // exports and prints hold the full result rather than the grid's current page.
                object[] objParams = { new ReportQueryModel { Rules = GetCondictionRules(filter), PageIndex = 1, PageSize = int.MaxValue } };
                object obj = Activator.CreateInstance(reportSevice);
                // The method has to accept a single ReportQueryModel and return a
                // ReportResponseModel, or the invoke or the cast throws.
                ReportResponseModel reportResponse = (ReportResponseModel)reportMethod.Invoke(obj, objParams);

                return reportResponse;
            }
            return null;
        }

        /// <summary>
        /// 获取过滤条件
        /// </summary>
        /// <param name="filter">json格式的过滤条件</param>
        /// <returns>过滤条件</returns>
        public IList<CondictionRule> GetCondictionRules(string filter)
        {
            // An empty filter yields null rules, not an empty list, and that null is what the
            // report service receives.
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }
            // NullValueHandling.Ignore leaves rule properties at their defaults when the JSON sets
            // them to null.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            IList<CondictionRule> rules = JsonConvert.DeserializeObject<IList<CondictionRule>>(filter, jsonSettings);
            return rules;
        }
        #endregion

        #region 打印
        /// <summary>
        /// 保存报表打印缓存
        /// </summary>
        /// <param name="requestParas">请求参数</param>
        public string SaveReportPrintCache12(ReportRequestModel requestParas)
        {
            return "test11";
        }

        /// <summary>
        /// 保存报表打印缓存
        /// </summary>
        /// <param name="requestParas">请求参数</param>
        /// <returns>成功=Key，返回json序列化数据</returns>
        public string SaveReportPrintCache(ReportRequestModel requestParas)
        {
            // Expired print entries are purged first. The request is then stored in session, and
            // its key goes back as Data in the JSON so the client can pass it to
            // GetReportPrintCache.
            WebResponseModel responseModel = new WebResponseModel
            {
                Success = true,
                Data = "",
                Message = ""
            };

            //清除过去未成功清理的超时报表打印缓存
            this.ClearTimeOutReportPrintCache();


            // The key is PrintReportCH_ plus the hash code of a new Guid;
            // ClearTimeOutReportPrintCache uses that prefix to find these entries, and CreateDate
            // starts their two-hour lifetime.
            BaseReportModel reportModel = new BaseReportModel
            {
                Key = string.Format("PrintReportCH_{0}", Guid.NewGuid().GetHashCode().ToString()),
                CreateDate = DateTime.Now,
                PrintTitle = requestParas.PrintTitle,
                ShowTitle = requestParas.ShowTitle,
                GridColumns = requestParas.GridColumns,
                QueryAddress = requestParas.QueryAddress,
                Filter = requestParas.Filter
            };
            // Only the request parameters are stored; the report itself is queried again when the
            // key is read.
            Session.Add(reportModel.Key, reportModel);

            responseModel.Data = reportModel.Key;

            return Utility.ToJson(responseModel);
        }

        /// <summary>
        /// 清理报表打印超时过去未成功清理的超时报表打印缓存
        /// </summary>
        public void ClearTimeOutReportPrintCache()
        {
            // Keys are collected first and removed after the loop, because removing session items
            // while Session.Keys is being enumerated can break the enumeration.
            List<string> clearKeyList = new List<string> { };

            foreach (string sessionKey in Session.Keys)
            {
                if (sessionKey.StartsWith("PrintReportCH_"))
                {
                    try
                    {
                        // A null entry is queued here. The cast below then gives null, reading
                        // CreateDate throws, and the catch queues the same key a second time; the
                        // Distinct call later collapses the two.
                        if (Session[sessionKey] == null)
                        {
                            clearKeyList.Add(sessionKey);
                        }

                        var session = (Session[sessionKey] as BaseReportModel);
                        // Entries created more than two hours ago are removed, so one stored at
                        // 09:00 is cleared by any save made after 11:00.
                        if (session.CreateDate < DateTime.Now.AddHours(-2))
                        {
                            clearKeyList.Add(sessionKey);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any entry that cannot be read as a BaseReportModel is logged and
                        // removed.
                        MimeLio.Logger.Error(ex, "");
                        clearKeyList.Add(sessionKey);
                    }
                }

            }

            clearKeyList = clearKeyList.Distinct().ToList();

            foreach (string key in clearKeyList)
            {
                Session.Remove(key); //清除缓存
            }
        }

        /// <summary>
        /// 获取打印报表缓存的数据
        /// </summary>
        /// <param name="Key">键名</param>
        /// <returns>成功=表格Html，返回json序列化数据</returns>
        public string GetReportPrintCache(string Key)
        {
            WebResponseModel responseModel = new WebResponseModel
            {
                Success = true,
                Data = new List<BaseReportModel> { },
                Message = ""
            };

            // A blank key, or one with no session entry after trimming, fails at once with the
            // timeout message.
            if (string.IsNullOrWhiteSpace(Key) || Session[Key.Trim()] == null)
            {
                responseModel.Success = false;
                responseModel.Message = "打印数据超时或丢失。";
                return Utility.ToJson(responseModel);
            }

            Key = Key.Trim();

            try
            {
                // The entry stays in session, so the same key can be printed again until a later
                // save purges it after two hours.
                var reportModel = (Session[Key] as BaseReportModel);

                //根据表名和用户名查询显示列
                var reportName = reportModel.PrintTitle;

                // Column settings are looked up by the print title for the current operator. An
                // empty list means none are set up for this report.
                IList<SheetDetailInfoModel> colSettingList = GetColSettingList(reportName);

                bool isHaveColShow = colSettingList.Count() != 0 ? true : false;

                JArray columns = (JArray)JsonConvert.DeserializeObject(reportModel.GridColumns); //抬头
                var querys = reportModel.QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                //获得报表数据
                ReportResponseModel reportResponse = this.GetReportData(querys[0], querys[1], querys[2], reportModel.Filter);
                if (reportResponse == null)
                {
                    responseModel.Success = false;
                    responseModel.Message = "打印数据超时或丢失。";
                    return Utility.ToJson(responseModel);
                }

                JArray rows = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(reportResponse.rows));
                JArray footers = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(reportResponse.footer));
                StringBuilder content = new StringBuilder();
                Dictionary<string, Column> HeadBindNameList = new Dictionary<string, Column>();

                //列的网格格式类型
                string formatter = "";
                //文字方向
                string align = "left";
                string rowspan = "";
                string colspan = "";
                string colTitle = string.Empty;
                int rowIndex = 0;

                int colNum = 0;
                JToken lastHeadRow = null;
                foreach (JToken column in columns)
                {
                    lastHeadRow = column;
                }

                foreach (JToken r in columns)
                {
                    content.Append("<tr>");
                    if (rowIndex == 0)
                    {
                        content.Append(string.Format("<th rowspan={0}>序号</th>", columns.Count()));
                    }
                    foreach (JToken c in r)
                    {
                        //初始化值
                        formatter = "";
                        align = "left";
                        rowspan = "";
                        colspan = "";
                        // The trimmed title is both the header text and the key used to match
                        // column settings by Headname.
                        colTitle = c["title"].ToString().Trim();

                        // With no settings, hidden columns are skipped and all others print. With
                        // settings, a hidden column prints only if a setting with its title exists
                        // and IsPrint is not false. A visible column is skipped only when its
                        // matching setting has IsPrint false. The hidden test compares against
                        // True exactly, which is what a JSON true gives from ToString.
                        if ((c["hidden"] != null) && (c["hidden"].ToString() == "True"))  //是否隐藏
                        {
                            if (isHaveColShow)  //如果该Table在后台设置了需要显示或隐藏的列，列如：【商品库存查询】
                            {
                                //表格数据行中有在GridTitle数据中存在
                                if (colSettingList.Where(p => p.Headname == colTitle).Count() != 0)
                                {
                                    //设置为不打印
                                    if (colSettingList.Where(p => p.Headname == colTitle).First().IsPrint == false)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else   //设置为显示，列如：【商品库存查询】
                        {
                            if (isHaveColShow) //如果该Table在后台设置了需要显示或隐藏的列
                            {
                                //表格数据行中有在GridTitle数据中存在
                                if (colSettingList.Where(p => p.Headname == colTitle).Count() > 0)
                                {
                                    if (colSettingList.Where(p => p.Headname == colTitle).First().IsPrint == false)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        if (c["align"] != null)  //对齐方式
                        {
                            if (c["align"].ToString().Trim().ToLower() == "right")
                            {
                                align = "right";
                            }
                            else if (c["align"].ToString().Trim().ToLower() == "center")
                            {
                                align = "center";
                            }
                        }

                        if (c["formatter"] != null)
                        {
                            formatter = c["formatter"].ToString();
                        }

                        if (rowIndex == 0)
                        {
                            // Leaves and group headers are mapped as in the export, except that
                            // groups are expanded only when there is more than one header row,
                            // since a single row has no child row to take leaves from.
                            if (c["field"] != null && c["colspan"]==null && !string.IsNullOrEmpty(c["field"].ToString()) && !HeadBindNameList.ContainsKey(c["field"].ToString()))
                            {
                                HeadBindNameList.Add(c["field"].ToString(), new Column { align = align, formatter = formatter });
                            }
                            else if(columns.Count()>1)
                            {
                                int colspanValue = 0;
                                HeadBindNameList = GetReportHeadChildList(colNum, out colspanValue, HeadBindNameList, lastHeadRow, c);
                                colNum += colspanValue;
                            }
                        }

                        if (c["rowspan"] != null && !string.IsNullOrEmpty(c["rowspan"].ToString()))
                        {
                            rowspan = " rowspan='" + c["rowspan"].ToString() + "' ";
                        }

                        if (c["colspan"] != null && !string.IsNullOrEmpty(c["colspan"].ToString()))
                        {
                            colspan = " colspan='" + c["colspan"].ToString() + "' ";
                        }

                        content.Append(string.Format("<th {1}{2}>{0}</th>", colTitle, rowspan, colspan));
                    }
                    rowIndex++;
                    content.Append("</tr>");
                }

                int i = 1;
                string value = "";

                // The export leaves numbers for Excel to format. Printing instead turns them into
                // text with GetFormatterDecimal at the system precision, so sysCommonModel is read
                // directly below.
                SysCommonModel sysCommonModel = _sysParameterService.GetSysCommonModel();
                string dateFormat = "yyyy-MM-dd";
                string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string dateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                string timeFormatHodler = "HH:mm:ss";
                string DateMonthHolder = "yyyy-MM";
                for (int y = 0; y < rows.Count; y++)
                {
                    content.Append("<tr>");
                    content.Append(string.Format("<td>{0}</td>", i.ToString()));
                    foreach (string key in HeadBindNameList.Keys)
                    {
                        value = rows[y][key] == null ? "" : rows[y][key].ToString();
                        if (HeadBindNameList[key].formatter == "utils.formatPrice")
                        {
                            value = GetFormatterDecimal(value, sysCommonModel.store_pricebit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatQty")
                        {
                            value = GetFormatterDecimal(value, sysCommonModel.store_numbit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                        {
                            value = GetFormatterDecimal(value, sysCommonModel.store_amtbit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                        {
                            // Ratios use the quantity precision, and a percent sign is appended to
                            // the formatted number.
                            value = string.IsNullOrWhiteSpace(value) ? "" : GetFormatterDecimal(value, sysCommonModel.store_numbit) + "%";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatDate")
                        {
                            DateTime date;
                            // Dates are reformatted with fixed patterns, and text that
                            // DateTime.TryParse cannot read becomes empty.
                            value = DateTime.TryParse(value, out date) ? date.ToString(dateFormat) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTime")
                        {
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(dateTimeFormat) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTimeSimp")
                        {
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(dateTimeSimpFormat) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatOnlyTime")
                        {
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(timeFormatHodler) : "";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatMonth")
                        {
                            DateTime date;
                            value = DateTime.TryParse(value, out date) ? date.ToString(DateMonthHolder) : "";
                        }
                        else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter) && HeadBindNameList[key].formatter.IndexOf("yyyy-MM") > -1)
                        {
                            // Here any formatter containing yyyy-MM, not only one starting with
                            // it, is applied as a date pattern. Values that TryDateTime cannot
                            // read stay unchanged.
                            DateTime? date2 = value.TryDateTime();
                            if (date2 != null)
                            {
                                value = Convert.ToDateTime(date2).ToString(HeadBindNameList[key].formatter);
                            }
                        }
                        // Values are HTML-encoded and aligned with an inline text-align style.
                        content.Append(string.Format("<td style='text-align:{0};'>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(value)));
                    }
                    content.Append("</tr>");
                    i++;
                }

                foreach (JToken foot in footers)
                {
                    // Footer rows carry the class FooterTR and an empty serial cell. They are
                    // formatted like body rows, except that values containing 合计 are left as they
                    // are.
                    content.Append("<tr class='FooterTR'>");
                    content.Append(string.Format("<td></td>"));
                    foreach (string key in HeadBindNameList.Keys)
                    {
                        value = foot[key] == null ? "" : foot[key].ToString();

                        if (value.IndexOf("合计") <= -1)
                        {
                            if (HeadBindNameList[key].formatter == "utils.formatPrice")
                            {
                                value = GetFormatterDecimal(value, sysCommonModel.store_pricebit);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatQty")
                            {
                                value = GetFormatterDecimal(value, sysCommonModel.store_numbit);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                            {
                                value = GetFormatterDecimal(value, sysCommonModel.store_amtbit);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                            {
                                value = string.IsNullOrWhiteSpace(value) ? "" : GetFormatterDecimal(value, sysCommonModel.store_numbit) + "%";
                            }
                            else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter) && HeadBindNameList[key].formatter.IndexOf("yyyy-MM") > -1)
                            {
                                DateTime? date2 = value.TryDateTime();
                                if (date2 != null)
                                {
                                    value = Convert.ToDateTime(date2).ToString(HeadBindNameList[key].formatter);
                                }
                            }
                        }
                        content.Append(string.Format("<td style='text-align:{0};'>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(value)));

                    }
                    content.Append("</tr>");
                    i++;
                }

                string showTile = string.Empty;
                showTile = reportModel.PrintTitle;
                // The title shown is ShowTitle when it is set and is not the literal undefind;
                // otherwise it is PrintTitle.
                if (!string.IsNullOrWhiteSpace(reportModel.ShowTitle) && reportModel.ShowTitle != "undefind")
                {
                    showTile = reportModel.ShowTitle;
                }
                // Data holds the title plus the header, body and footer rows as tr markup with no
                // enclosing table element, for the client to place inside its own table.
                responseModel.Data = new
                {
                    title = showTile,
                    value = content.ToString()
                };

            }
            catch (Exception ex)
            {
                // Any exception while building is reported with Success false and the exception
                // message. This includes errors from reflection, JSON parsing, the report service
                // or a missing session model.
                responseModel.Success = false;
                responseModel.Message = string.Format("未知错误，显示打印数据失败！原因：" + ex.Message);
            }
            return Utility.ToJson(responseModel);
        }

        /// <summary>
        /// 获取打印列设置信息
        /// </summary>
        /// <param name="reportName">报表名称，如：rpt_goodsstockquery_go</param>
        /// <returns></returns>
        private IList<SheetDetailInfoModel> GetColSettingList(string reportName)
        {
            // Settings are kept per operator, so the current user's OperId is passed along with
            // the report name.
            var optionKey = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
            IList<SheetDetailInfoModel> colSettingList = new List<SheetDetailInfoModel>();
            try
            {
                // A failed lookup is logged and an empty list is returned, so printing falls back
                // to the grid's own hidden flags instead of failing.
                colSettingList = _columnSettingService.GetColSettingList(reportName, optionKey);
            }
            catch (Exception ex)
            {
                MimeLio.Logger.Error("获得打印列设置信息错误", ex);
            }
            return colSettingList;
        }

        /// <summary>
        /// 获取 打印主界面的权限
        /// </summary>
        /// <returns></returns>
        public ContentResult GetPermissionState()
        {
            var responseModel = new WebResponseModel { };
            return new ContentResult { Content = responseModel.ToString() };
        }
        #endregion

        #region 共用方法
        private string GetFormatterDecimal(string value, int bit)
        {
            // Blank input gives an empty string.
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            string returnValue;
            try
            {
                // The value is parsed as a decimal and formatted with the standard N format, which
                // adds group separators and exactly bit decimals in the current culture. For
                // example, "1234.5" with bit 2 becomes 1,234.50 under en-US. Text that does not
                // parse, or any other failure, returns the value unchanged through the catch.
                returnValue = Convert.ToDecimal(value).ToString(string.Format("N{0}", bit));
            }
            catch
            {
                returnValue = value;
            }
            return returnValue;
        }
        #endregion
    }

}
