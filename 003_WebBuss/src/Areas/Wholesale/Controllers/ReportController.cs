/*
 * Exports report data to an Excel-readable file and prepares printable report markup. Both paths
 * take a query address of the form view/controller/method and a JSON filter. GetReportData turns
 * these into a reflective call on a service from the object container and asks for every row in
 * one page. The grid's JSON header rows are mapped to a field-to-Column dictionary; grouped header
 * cells are expanded through GetReportHeadChildList against the last header row. Printing runs in
 * two calls: SaveReportPrintCache stores the request in Session under a generated key, and
 * GetReportPrintCache later reads that key and builds the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Data;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using MimeLio;
using MimeLio.DependencyManagement;
using AlvaTo.Exporter;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.HPSF;
using System.IO;
using AlvaTo.Models.Report;
using AlvaTo.Models.Sys;
using AlvaTo.Common;
using AlvaTo.Supplier.Sys;

namespace WebBuss.Areas.Wholesale.Controllers
{
    [EVMETORAuthorize]
    public class ReportController : Controller
    {
        /// <summary>
        /// Both services are only read: the parameter service supplies decimal-place settings, and
        /// the column setting service supplies per-operator print layouts.
        /// </summary>
        private ISysParameterService _sysParameterService;
        private ISColumnSettingService _columnSettingService;

        public ReportController(ISysParameterService sysParameterService, ISColumnSettingService columnSettingService)
        {
            _sysParameterService = sysParameterService;
             _columnSettingService = columnSettingService;
        }

       
        //报表主栏
        //
        // GET: /Report/
        public ActionResult Index()
        {
            return View();
        }

        //
        // GET: /Report/
        public ActionResult CommonReportList()
        {
            return View();
        }

        #region Excel导出
        /// <summary>
        /// 报表EXCEl导出
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        public ActionResult ExportExcel(FormCollection form)
        {
            // orgManType is assigned "2" just before the test, so the export branch is the one
            // taken.
            string orgManType = string.Empty;
            orgManType = "2";

            if (orgManType == "2")
            {
                // GridColumns is a JSON array of header rows, each an array of column objects.
                // Filter is a JSON list of rules, or empty for no rules.
                string GridTitle = form["GridTitle"];
                string GridColumns = form["GridColumns"];
                string QueryAddress = form["QueryAddress"];
                string Filter = form["Filter"];

                // Empty entries are dropped, so "/Sales/Order/QueryReport" and
                // "Sales/Order/QueryReport" both yield view Sales, controller Order and method
                // QueryReport. Fewer than three segments throws on the index.
                string[] address = QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                ReportResponseModel model = GetReportData(address[0], address[1], address[2], Filter);

                // This parse comes before the null check on model. The cast throws if GridColumns
                // is not a JSON array.
                JArray _jsColumns = (JArray)JsonConvert.DeserializeObject(GridColumns);

                // A null model means the service, method or signature lookup in GetReportData did
                // not match, so no file is sent.
                if (model == null) return new EmptyResult();
                // Rows and footer are serialized and parsed back so that each row can be indexed
                // by field name as a JToken, whatever the model's row type.
                JArray _jsRows = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(model.rows));
                JArray _jsFooter = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(model.footer));

                // For example, GridTitle "SalesSummary" gives "SalesSummary_" followed by today's
                // date as yyyyMMdd and ".xls". An empty title falls back to "ReportExcel".
                string excelName = string.Format("{1}_{0}.xls", DateTime.Now.ToString("yyyyMMdd"), string.IsNullOrEmpty(GridTitle) ? "ReportExcel" : GridTitle);

                // The output is an HTML table, not a binary workbook. Excel opens it through the
                // content type and applies the vnd.ms-excel and mso-number-format cell styles.
                StringBuilder strBuilder = new StringBuilder("");
                strBuilder.Append("<table border='1' cellspacing='0' cellpadding='0'>");
                SysCommonModel setmodel = _sysParameterService.GetSysCommonModel();
                // All four numeric formats default to two decimals. The system settings below can
                // widen them.
                string PriceFormatStr = "#,##0.00";
                string QtyFormatStr = "#,##0.00";
                string AmtFormatStr = "#,##0.00";
                string PercentFormatStr = "#0.00%";

                string DateFormat = "yyyy-MM-dd";
                string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string DateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                string TimeFormat = "HH:mm:ss";
                string MonthFormat = "yyyy-MM";

                if (setmodel != null)
                {
                    // Only the values 3 and 4 change a format; any other bit value keeps two
                    // decimals. For example, store_amtbit 4 gives "#,##0.0000".
                    if (setmodel.store_amtbit == 3) AmtFormatStr = "#,##0.000";
                    if (setmodel.store_amtbit == 4) AmtFormatStr = "#,##0.0000";
                    if (setmodel.store_pricebit == 3) PriceFormatStr = "#,##0.000";
                    if (setmodel.store_pricebit == 4) PriceFormatStr = "#,##0.0000";
                    // store_numbit drives both the quantity format and the percent format.
                    if (setmodel.store_numbit == 3) { PercentFormatStr = "#0.000%"; QtyFormatStr = "#,##0.000"; }
                    if (setmodel.store_numbit == 4) { PercentFormatStr = "#0.0000%"; QtyFormatStr = "#,##0.0000"; }
                }

                #region 头
                // These per-column values are reset at the top of every column so that a setting
                // never carries over from the previous cell.
                string _colFormatString = "";
                string alignvalue = "left";
                string _rowspanString = "";
                string _colspanString = "";
                bool exportVarChar = false;
                //序列（所有行数）

                int headdex = 0;
                // headdex counts header rows, and 0 is the first. currentcolnum is the position in
                // the last header row where the next grouped cell's children begin; it only
                // advances when grouped cells are expanded.
                int currentcolnum = 0;//当前列数（第几列，包括合并列）

                // lastjr ends up as the final header row, which holds the leaf cells under grouped
                // headers. With a single header row it is the first row itself.
                JToken lastjr = null;
                foreach (JToken jr in _jsColumns)//从行迭代
                {
                    lastjr = jr;
                }


                // jsName maps each data field to its alignment and formatter. The body and footer
                // loops walk its Keys, so it decides which fields become cells and in what order.
                Dictionary<string, Column> jsName = new Dictionary<string, Column>();
                foreach (JToken jr in _jsColumns)//从行迭代
                {
                    strBuilder.Append("<tr style='font-size:14px;text-align:center; font-weight:bold;'>");
                    // The sequence-number header is written once, on the first row, with a rowspan
                    // equal to the number of header rows so that it covers them all.
                    if (headdex == 0)
                        strBuilder.Append("<th rowspan=" + _jsColumns.Count() + ">序号</th>");
                    foreach (JToken drcf in jr)//从列迭代
                    {

                        _colFormatString = "";
                        alignvalue = "left";
                        _rowspanString = "";
                        _colspanString = "";
                        exportVarChar = false;
                        // Hidden columns, matched case-insensitively on "TRUE", get neither a
                        // header cell nor a field entry, so their data is left out of the file
                        // too.
                        if (drcf["hidden"] != null && ((JObject)drcf)["hidden"].ToString().ToUpper() == "TRUE")//隐藏
                            continue;
                        if (drcf["align"] != null)
                        {
                            if (((JObject)drcf)["align"].ToString().Trim().ToLower() == "right")
                            {
                                alignvalue = "right";
                            }
                            else if (((JObject)drcf)["align"].ToString().Trim().ToLower() == "center")
                            {
                                alignvalue = "center";
                            }
                        }
                        // The formatter name is kept as given. The body loop matches known utils.*
                        // names and treats any other text as an Excel number format.
                        if (drcf["formatter"] != null)
                        {
                            _colFormatString = ((JObject)drcf)["formatter"].ToString();
                        }
                        // Only the exact text "true" (any case) turns exportVarChar on. It later
                        // forces a text cell when the column has no formatter.
                        if (drcf["exportVarChar"] != null)
                        {
                            exportVarChar = ((JObject)drcf)["exportVarChar"].ToString().ToLower() == "true" ? true : false;
                        }
                        // Only cells of the first header row feed jsName. Cells in later rows are
                        // rendered as header cells only, and their fields arrive through the
                        // grouped-cell expansion.
                        if (headdex == 0)//只填充第一行的数据
                        {
                            // A cell with a new, non-empty field becomes a body column. Otherwise
                            // it is treated as a group. For example, first row [Code field code
                            // rowspan 2, Sales colspan 2] and last row [Qty field qty, Amt field
                            // amt] adds code, then expands Sales from position 0 across 2 cells,
                            // adding qty and amt, and currentcolnum becomes 2.
                            if (drcf["field"] != null && !string.IsNullOrEmpty(((JObject)drcf)["field"].ToString()) && !jsName.ContainsKey(((JObject)drcf)["field"].ToString()))
                            {
                                jsName.Add(((JObject)drcf)["field"].ToString(), new Column() { align = alignvalue, formatter = _colFormatString, exportVarChar = exportVarChar });
                            }
                            else
                            {
                                // A cell without a colspan, such as a duplicate field, yields
                                // colspanValue 0, so currentcolnum stays put and nothing is added.
                                int colspanValue = 0;
                                jsName = GetReportHeadChildList(currentcolnum, out colspanValue, jsName, lastjr, drcf);
                                currentcolnum += colspanValue;
                            }
                        }
                        // rowspan and colspan are copied as given into the header cell attributes.
                        // This lets the HTML reproduce the grid's merged header layout.
                        if (drcf["rowspan"] != null && !string.IsNullOrEmpty(((JObject)drcf)["rowspan"].ToString()))
                        {
                            _rowspanString = " rowspan='" + ((JObject)drcf)["rowspan"].ToString() + "' ";
                        }
                        if (drcf["colspan"] != null && !string.IsNullOrEmpty(((JObject)drcf)["colspan"].ToString()))
                        {
                            _colspanString = " colspan='" + ((JObject)drcf)["colspan"].ToString() + "' ";
                        }
                        strBuilder.Append(string.Format("<th {1}{2}>{0}</th>", ((JObject)drcf)["title"].ToString(), _rowspanString, _colspanString));
                    }
                    headdex++;
                    strBuilder.Append("</tr>");
                }
                #endregion 头
                string celValue = "";
                string cstyle = "";
                // idx is the 1-based row number written in the leading sequence column. Footer
                // rows do not advance it.
                int idx = 1;
                DateTime _dt = System.DateTime.Now;

                // Each data row writes its sequence cell, then one cell per jsName key in order. A
                // field missing from the row becomes an empty cell.
                foreach (JToken jrow in _jsRows)
                {
                    strBuilder.Append("<tr>");
                    strBuilder.Append(string.Format("<td align='center'>{0}</td>", idx.ToString()));
                    foreach (var drcf in jsName.Keys)
                    {
                        cstyle = "";
                        // Values are left as raw text here. Rounding and grouping are left to the
                        // Excel number format in cstyle.
                        celValue = jrow[drcf] == null ? "" : jrow[drcf].ToString();
                        // For price, quantity and amount columns the cell keeps the unrounded
                        // value, and Excel displays it with the decimal count chosen from the
                        // system settings.
                        if (jsName[drcf].formatter == "utils.formatPrice")
                        {
                            cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceFormatStr);
                        }
                        else if (jsName[drcf].formatter == "utils.formatQty")
                        {
                            cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", QtyFormatStr);
                        }
                        else if (jsName[drcf].formatter == "utils.formatAmount")
                        {
                            cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", AmtFormatStr);
                        }
                        else if (jsName[drcf].formatter == "utils.formatRatio")
                        {
                            // A "%" is appended so that Excel reads the text as a percentage. For
                            // example, "12.5" becomes "12.5%", which shows as 12.50% with the
                            // default format. A blank value stays blank.
                            celValue = string.IsNullOrWhiteSpace(celValue) ? "" : celValue + "%";
                            cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", PercentFormatStr);
                        }
                        else if (jsName[drcf].formatter == "utils.formatDate")
                        {
                            // Date-like columns are styled as text ("@") so Excel keeps the
                            // reformatted string. A value that DateTime.TryParse rejects becomes
                            // an empty cell.
                            cstyle = string.Format("style='mso-number-format:\"@\"'");
                            celValue = DateTime.TryParse(celValue, out _dt) ? _dt.ToString(DateFormat) : "";
                        }
                        else if (jsName[drcf].formatter == "utils.formatTime")
                        {
                            cstyle = string.Format("style='mso-number-format:\"@\"'");
                            celValue = DateTime.TryParse(celValue, out _dt) ? _dt.ToString(DateTimeFormat) : "";
                        }
                        else if (jsName[drcf].formatter == "utils.formatTimeSimp")
                        {
                            cstyle = string.Format("style='mso-number-format:\"@\"'");
                            celValue = DateTime.TryParse(celValue, out _dt) ? _dt.ToString(DateTimeSimpFormat) : "";
                        }
                        else if (jsName[drcf].formatter == "utils.formatOnlyTime")
                        {
                            cstyle = string.Format("style='mso-number-format:\"@\"'");
                            celValue = DateTime.TryParse(celValue, out _dt) ? _dt.ToString(TimeFormat) : "";
                        }
                        else if (jsName[drcf].formatter == "utils.formatMonth")
                        {
                            cstyle = string.Format("style='mso-number-format:\"@\"'");
                            celValue = DateTime.TryParse(celValue, out _dt) ? _dt.ToString(MonthFormat) : "";
                        }
                        else if (!string.IsNullOrEmpty(jsName[drcf].formatter))
                        {
                            // Any other formatter text is passed to Excel as a number format,
                            // unless it starts with "yyyy-MM".
                            cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", jsName[drcf].formatter);

                            // Formatters starting with "yyyy-MM" are used as .NET date patterns.
                            // The cell becomes text, and the value is reformatted only when
                            // TryDateTime returns non-null; otherwise the raw value stays.
                            if (jsName[drcf].formatter.StartsWith("yyyy-MM"))
                            {
                                cstyle = string.Format("style='mso-number-format:\"@\"'");
                                var _dtdata = celValue.TryDateTime();
                                if (_dtdata != null)
                                {
                                    DateTime dt = Convert.ToDateTime(_dtdata);
                                    celValue = dt.ToString(jsName[drcf].formatter);
                                }
                            }
                        }
                        else if (jsName[drcf].exportVarChar)
                        {
                            // exportVarChar is only consulted for columns with no formatter at
                            // all.
                            cstyle = string.Format("style='mso-number-format:\"@\"'");
                        }
                        else if (celValue.StartsWith("0") && !celValue.StartsWith("0.") && celValue != "0" && !celValue.Contains("-"))//数字前面有0或不是小数保留前面的0(没有负数)
                        {
                            // Values with a leading zero, such as "00123", are kept as text so the
                            // zeros survive. "0", "0.75" and anything containing "-", such as
                            // "0-12", stay numeric.
                            cstyle = string.Format("style='mso-number-format:\"@\"'");
                        }
                        // Values are HTML-encoded so that characters like < and & in data cannot
                        // break the table markup.
                        strBuilder.Append(string.Format("<td align='{0}' {2}>{1}</td>", jsName[drcf].align, HttpUtility.HtmlEncode(celValue), cstyle));
                    }
                    strBuilder.Append("</tr>");
                    idx++;
                }

                celValue = "";
                // Footer rows reuse the body format chain but lack the named date branches and the
                // exportVarChar branch.
                if (_jsFooter != null)//底部合计行
                {
                    foreach (JToken jrow in _jsFooter)
                    {
                        strBuilder.Append("<tr>");

                        // An empty first cell keeps footer cells aligned under the sequence
                        // column.
                        strBuilder.Append(string.Format("<td></td>"));

                        foreach (var drcf in jsName.Keys)
                        {
                            cstyle = "";
                            celValue = jrow[drcf] == null ? "" : jrow[drcf].ToString();
                            // A cell containing the total label "合计" gets no number format, so the
                            // label is shown as plain text.
                            if (celValue.IndexOf("合计") > -1)
                            {
                                cstyle = "";
                            }
                            else if (jsName[drcf].formatter == "utils.formatPrice")
                            {
                                cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceFormatStr);
                            }
                            else if (jsName[drcf].formatter == "utils.formatQty")
                            {
                                cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", QtyFormatStr);
                            }
                            else if (jsName[drcf].formatter == "utils.formatAmount")
                            {
                                cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", AmtFormatStr);
                            }
                            else if (jsName[drcf].formatter == "utils.formatRatio")
                            {
                                celValue = string.IsNullOrWhiteSpace(celValue) ? "" : celValue + "%";
                                cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", PercentFormatStr);
                            }
                            else if (!string.IsNullOrEmpty(jsName[drcf].formatter))
                            {
                                cstyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", jsName[drcf].formatter);

                                if (jsName[drcf].formatter.StartsWith("yyyy-MM"))
                                {
                                    cstyle = string.Format("style='mso-number-format:\"@\"'");
                                    var _dtdata = celValue.TryDateTime();
                                    if (_dtdata != null)
                                    {
                                        celValue = Convert.ToDateTime(_dtdata).ToString(jsName[drcf].formatter);
                                    }
                                }
                            }
                            else if (celValue.StartsWith("0") && !celValue.StartsWith("0.") && celValue != "0" && !celValue.Contains("-"))//数字前面有0或不是小数保留前面的0
                            {
                                cstyle = string.Format("style='mso-number-format:\"@\"'");
                            }
                            strBuilder.Append(string.Format("<td align='{0}' {2}>{1}</td>", jsName[drcf].align, HttpUtility.HtmlEncode(celValue), cstyle));
                        }
                        strBuilder.Append("</tr>");
                    }
                }
                strBuilder.Append("</table>");

                // The UTF-8 meta tag matches the UTF-8 bytes below, so the Chinese header text
                // decodes correctly when Excel opens the file.
                string htmlStr = string.Format("<html><head><meta http-equiv=Content-Type content=\"text/html; charset=utf-8\"></head><body>{0}</body></html>", strBuilder);
                // The Excel content type and the .xls name make the browser download the HTML as a
                // spreadsheet.
                return File(Encoding.UTF8.GetBytes(htmlStr), "application/vnd.ms-excel", excelName);

            }
            else
            {
                return new EmptyResult();
            }
        }

        /// <summary>
        /// Expands one grouped header cell into its leaf columns. It reads the cell's colspan, then
        /// adds each new field among the last header row's cells at positions CurrentColNum up to
        /// CurrentColNum+colspan-1, with that cell's alignment and formatter. HeadBindNameList and
        /// the returned jsName are the same dictionary, so the caller's map is updated in place.
        /// For example, CurrentColNum 2 and colspan 3 take the cells at positions 2, 3 and 4.
        /// </summary>
        private static Dictionary<string, Column> GetReportHeadChildList(int CurrentColNum, out int colspanValue, Dictionary<string, Column> HeadBindNameList, JToken LastHeadRow, JToken column)
        {
            Dictionary<string, Column> jsName = HeadBindNameList;
            colspanValue = 0;
            int colspan = 0;

            string _colspanString = "";

            // A missing or empty colspan leaves _colspanString empty, so TryParse fails and
            // colspan stays 0.
            if (((JObject)column)["colspan"] != null && !string.IsNullOrEmpty(((JObject)column)["colspan"].ToString()))
            {
                _colspanString = ((JObject)column)["colspan"].ToString();
            }

            // Non-numeric text also gives 0. The out value tells the caller how far to advance its
            // column position.
            int.TryParse(_colspanString, out colspan);

            colspanValue = colspan;
            // A cell with no usable colspan adds nothing, and the caller's position does not move.
            if (colspan == 0)
                return jsName;

            int headdex = 0;

            string _colFormatString = "";
            string alignvalue = "";

            // Every cell of the last header row is counted, hidden or not, so positions refer to
            // the row's raw cell order.
            foreach (JToken jr in LastHeadRow)
            {
                // The window is half-open. With CurrentColNum 0 and colspan 2, only the cells at 0
                // and 1 match.
                if (headdex >= CurrentColNum && headdex < CurrentColNum + colspan)
                {
                    _colFormatString = "";
                    alignvalue = "left";
                    if (((JObject)jr)["align"] != null)
                    {
                        if (((JObject)jr)["align"].ToString().Trim().ToLower() == "right")
                        {
                            alignvalue = "right";
                        }
                        else if (((JObject)jr)["align"].ToString().Trim().ToLower() == "center")
                        {
                            alignvalue = "center";
                        }
                    }
                    if (((JObject)jr)["formatter"] != null)
                    {
                        _colFormatString = ((JObject)jr)["formatter"].ToString();
                    }

                    // Fields already present are skipped, so a leaf that was also listed in the
                    // first row is not added twice.
                    if (((JObject)jr)["field"] != null && !string.IsNullOrEmpty(((JObject)jr)["field"].ToString()) && !HeadBindNameList.ContainsKey(((JObject)jr)["field"].ToString()))
                    {
                        HeadBindNameList.Add(((JObject)jr)["field"].ToString(), new Column() { align = alignvalue, formatter = _colFormatString });
                    }
                }
                headdex++;
            }

            // This is the same dictionary object the caller passed in.
            return jsName;
        }

        /// <summary>
        /// Resolves a report service and method by name and runs it for all rows. Any failed check
        /// returns null, which both callers treat as no data.
        /// </summary>
        private ReportResponseModel GetReportData(string view, string controller, string method, string filter)
        {
            // For example, view "Sales" and controller "Order" give
            // "AlvaTo.Wholesale.Sales.IOrderService,AlvaTo", an assembly-qualified name in the
            // AlvaTo assembly.
            string typePath = string.Format("AlvaTo.Wholesale.{0}.I{1}Service,AlvaTo", view, controller);
            // The lookup does not throw on a miss and ignores case. The FullName comparison then
            // requires the resolved type to have exactly the expected namespace and name, apart
            // from case.
            Type type = Type.GetType(typePath, false, true);
            if (type == null || !string.Equals(type.FullName, string.Format("AlvaTo.Wholesale.{0}.I{1}Service", view, controller), StringComparison.OrdinalIgnoreCase))
                return null;
            // The instance comes from the current object container. Anything that does not derive
            // from ServiceBase ends with a null result.
            ServiceBase service = ObjectContainerManager.GetCurrentObjectContainer().Get(type) as ServiceBase;

            if (service != null)
            {
                // GetMethod matches by name only. Overloads with the same name make it throw
                // AmbiguousMatchException.
                MethodInfo methodInfo = type.GetMethod(method);
                if (methodInfo == null || !typeof(ReportResponseModel).IsAssignableFrom(methodInfo.ReturnType))
                    return null;
                ParameterInfo[] methodParams = methodInfo.GetParameters();
                // The method must take exactly one parameter that can accept a ReportQueryModel.
                // Any other signature returns null before Invoke.
                if (methodParams.Length != 1 || !methodParams[0].ParameterType.IsAssignableFrom(typeof(ReportQueryModel)))
                    return null;
                // PageIndex 1 with PageSize int.MaxValue asks the service for every matching row
                // in a single page, because both export and print show the whole result.
                object[] parameters = new object[] { new ReportQueryModel { Rules = GetCondictionRules(filter), PageIndex = 1, PageSize =int.MaxValue } };
                // Exceptions thrown inside the service method reach the caller wrapped in a
                // TargetInvocationException.
                ReportResponseModel result = (ReportResponseModel)methodInfo.Invoke(service, parameters);
                return result;
            }

            return null;
        }

        /// <summary>
        /// 复合查询条件转化
        /// </summary>
        /// <returns></returns>
        public IList<CondictionRule> GetCondictionRules(string filter)
        {
            // An empty filter yields null rules rather than an empty list.
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }
            // NullValueHandling.Ignore leaves properties at their defaults where the JSON holds
            // null.
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

            // The filter must be a JSON array of rule objects. Malformed JSON throws from
            // Json.NET.
            IList<CondictionRule> Rules = JsonConvert.DeserializeObject<IList<CondictionRule>>(filter, settings);

            return Rules;
        }
        #endregion

        #region 报表直接打印（浏览器）
        /// <summary>
        /// 打印数据准备
        /// </summary>
        /// <param name="requestParas"></param>
        [HttpPost]
        [ValidateInput(false)]
        public string SaveReportPrintCache(ReportRequestModel requestParas)
        {
            // Request validation is turned off so that column JSON containing angle brackets is
            // accepted. The method first purges stale print entries, then stores this request.
            WebResponseModel jsonData = new WebResponseModel { Success = true, Data = "", Message = "" };
            //清空超时报表缓存
            ClearTimeOutReportPrintCache();
            // The key is "PrintReportCH_" followed by the Guid's 32-bit hash, which can be
            // negative, for example "PrintReportCH_-1834". The prefix is what the purge scans for.
            BaseReportModel cachemodel = new BaseReportModel
            {
                Key = string.Format("PrintReportCH_{0}", System.Guid.NewGuid().GetHashCode().ToString()),
                CreateDate = DateTime.Now,
                PrintTitle = requestParas.PrintTitle,
                ShowTitle = requestParas.ShowTitle,
                GridColumns = requestParas.GridColumns,
                QueryAddress = requestParas.QueryAddress,
                Filter = requestParas.Filter
            };

            // Only the request parameters are stored here; the report is queried again when
            // GetReportPrintCache reads the key. The key is returned in Data so the client can
            // pass it back.
            Session.Add(cachemodel.Key, cachemodel);
            jsonData.Data = cachemodel.Key;
            return Utility.ToJson(jsonData);
        }

        /// <summary>
        /// 清空超时报表缓存
        /// </summary>
        public void ClearTimeOutReportPrintCache()
        {
            // Keys are collected first and removed after the loop, because removing Session items
            // while enumerating Session.Keys would invalidate the enumerator.
            List<string> removelist = new List<string>();

            // Only print entries are examined, and other session data is left alone.
            foreach (string key in Session.Keys)
            {
                if (key.StartsWith("PrintReportCH_"))
                {
                    try
                    {
                        // A null entry is queued here. Reading CreateDate on the null model then
                        // throws, and the catch logs the error and queues the key again. An entry
                        // of another type takes the same path through the as cast.
                        if (Session[key] == null)
                        {
                            removelist.Add(key);
                        }
                        BaseReportModel model = Session[key] as BaseReportModel;
                        // Entries older than two hours are queued. For example, one created at
                        // 09:00 and checked at 11:01 is removed.
                        if (model.CreateDate < System.DateTime.Now.AddHours(-2))
                        {
                            removelist.Add(key);
                        }
                    }
                    catch (Exception ex) { ex.Error("");  removelist.Add(key); }
                }
            }

            // Distinct removes the duplicate keys queued by both the null check and the catch.
            removelist = removelist.Distinct().ToList();
            foreach (string key in removelist)
            {
                Session.Remove(key);
            }
        }
        /// <summary>
        /// 报表直接打印
        /// </summary>
        /// <param name="Key">打印缓存键值</param>
        /// <returns></returns>
        public string GetReportPrintCache(string Key)
        {
            // Data starts as an empty list and is replaced by the title and markup on success.
            // Success is false, with a message, on any failure.
            WebResponseModel jsonData = new WebResponseModel { Success = true, Data = new List<BaseReportModel>(), Message = "" };
            // The key is trimmed for this lookup and trimmed again below, so surrounding spaces
            // from the client do not matter.
            if (string.IsNullOrWhiteSpace(Key) || Session[Key.Trim()] == null)
            {
                jsonData.Success = false;
                jsonData.Message = "打印数据超时或丢失。";
                return Utility.ToJson(jsonData);
            }
            else
            {
                //获得打印缓存数据
                Key = Key.Trim();

                try
                {
                    // An entry of another type yields null here, and the next member access throws
                    // into the outer catch.
                    BaseReportModel cachemodel = Session[Key] as BaseReportModel;
                    #region
                    // Column layouts are looked up by PrintTitle for the current operator. A
                    // lookup failure yields an empty list.
                    IList<SheetDetailInfoModel> colSettingList = GetColSettingList(cachemodel.PrintTitle);
                    // Without a saved layout, only the grid's own hidden flags decide what is
                    // printed.
                    bool hasCustomColumn = colSettingList.Count() == 0 ? false : true;
                    JArray _jsColumns = (JArray)JsonConvert.DeserializeObject(cachemodel.GridColumns);
                    // Parsing is the same as in ExportExcel. A short address or malformed column
                    // JSON throws into the outer catch.
                    string[] address = cachemodel.QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    ReportResponseModel reportmodel = GetReportData(address[0], address[1], address[2], cachemodel.Filter);

                    if (reportmodel == null)
                    {
                        jsonData.Success = false;
                        jsonData.Message = "打印数据超时或丢失。";
                        return Utility.ToJson(jsonData);
                    }

                    JArray _jsRows = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(reportmodel.rows));
                    JArray _jsFooter = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(reportmodel.footer));

                    #region 头
                    StringBuilder strbuilder = new StringBuilder();
                    //定制表头和表体列名
                    Dictionary<string, Column> jsName = new Dictionary<string, Column>();

                    string _colFormatString = "";
                    string alignvalue = "left";
                    string _rowspanString = "";
                    string _colspanString = "";
                    string colTitle = string.Empty;

                    // headdex counts header rows. Only row 0 fills the field map.
                    int headdex = 0;//序列号,表内键值对

                    int currentcolnum = 0;//当前列数（每一行有可能不一样）

                    // lastjr becomes the final header row, whose leaf cells carry the fields under
                    // grouped headers.
                    JToken lastjr = null;

                    foreach (JToken jr in _jsColumns)//设置最后一行(表头信息,可以获取colspan等信息)
                    {
                        lastjr = jr;
                    }
                    foreach (JToken jr in _jsColumns)//从行迭代
                    {
                        strbuilder.Append("<tr>");
                        if (headdex == 0)
                            strbuilder.Append("<th rowspan=" + _jsColumns.Count() + ">序号</th>");
                        foreach (JToken drcf in jr)//从列迭代
                        {
                            _colFormatString = "";
                            alignvalue = "left";
                            _rowspanString = "";
                            _colspanString = "";
                            // The trimmed title is the key matched exactly against each layout
                            // entry's Headname.
                            colTitle = ((JObject)drcf)["title"].ToString().Trim();
                            // Here "hidden" must be exactly "True", not case-insensitive as in the
                            // export. A hidden column is printed only when a layout exists, lists
                            // this title and has IsPrint set.
                            if (drcf["hidden"] != null && ((JObject)drcf)["hidden"].ToString() == "True")//是否隐藏
                            {
                                if (!hasCustomColumn) continue;//没有布局设置，本身隐藏不显示
                                if (colSettingList.Where(p => p.Headname == colTitle).Count() == 0) continue;//有布局设置但该列不在布局设置中
                                if (colSettingList.Where(p => p.Headname == colTitle).First().IsPrint == false) continue;//布局设置中列为隐藏
                            }
                            else 
                            {
                                // A visible column is dropped only when the layout lists its title
                                // with IsPrint false. Titles the layout does not mention stay
                                // visible.
                                if (hasCustomColumn)
                                {
                                    //显示列，也要获取布局设置中是否需要隐藏
                                   
                                    if (colSettingList.Where(p => p.Headname == colTitle).Count() > 0)
                                    {
                                        if (colSettingList.Where(p => p.Headname == colTitle).First().IsPrint == false) continue;//布局设置中列为隐藏
                                    }
                                }
                            }
                            if (drcf["align"] != null)
                            {
                                if (((JObject)drcf)["align"].ToString().Trim().ToLower() == "right")
                                {
                                    alignvalue = "right";
                                }
                                else if (((JObject)drcf)["align"].ToString().Trim().ToLower() == "center")
                                {
                                    alignvalue = "center";
                                }
                            }
                            if (drcf["formatter"] != null)
                            {
                                _colFormatString = ((JObject)drcf)["formatter"].ToString();
                            }
                            if (headdex == 0)//只填充第一行的数据
                            {
                                if (drcf["field"] != null && !string.IsNullOrEmpty(((JObject)drcf)["field"].ToString()) && !jsName.ContainsKey(((JObject)drcf)["field"].ToString()))
                                {
                                    jsName.Add(((JObject)drcf)["field"].ToString(), new Column() { align = alignvalue, formatter = _colFormatString });
                                }
                                else if (_jsColumns.Count() > 1)//当大于一行的头部时还需要包含子集
                                {
                                    // Grouped cells are expanded only when the header has more
                                    // than one row. In a single-row header, a cell without a field
                                    // contributes no body column.
                                    int colspanValue = 0;
                                    jsName = GetReportHeadChildList(currentcolnum, out colspanValue, jsName, lastjr, drcf);
                                    currentcolnum += colspanValue;
                                }
                            }
                            if (drcf["rowspan"] != null && !string.IsNullOrEmpty(((JObject)drcf)["rowspan"].ToString()))
                            {
                                _rowspanString = " rowspan='" + ((JObject)drcf)["rowspan"].ToString() + "' ";
                            }
                            if (drcf["colspan"] != null && !string.IsNullOrEmpty(((JObject)drcf)["colspan"].ToString()))
                            {
                                _colspanString = " colspan='" + ((JObject)drcf)["colspan"].ToString() + "' ";
                            }
                            //添加显示行数
                            strbuilder.Append(string.Format("<th {1}{2}>{0}</th>", colTitle, _rowspanString, _colspanString));
                        }
                        headdex++;
                        strbuilder.Append("</tr>");
                    }
                    #endregion 头
                    int idx = 1;
                    string colvalue = "";
                    // Unlike the export, values are rounded and grouped in the markup itself,
                    // using the decimal settings in setmodel.
                    SysCommonModel setmodel = _sysParameterService.GetSysCommonModel();

                    string DateFormat = "yyyy-MM-dd";
                    string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                    string DateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                    string TimeFormat = "HH:mm:ss";
                    string MonthFormat = "yyyy-MM";
                    DateTime _dt = System.DateTime.Now;
                    //表体信息
                    for (int i = 0; i < _jsRows.Count; i++)
                    {
                        // The row number cell is written unstyled, followed by one cell per jsName
                        // key.
                        strbuilder.Append("<tr>");
                        strbuilder.Append(string.Format("<td>{0}</td>", idx.ToString()));
                        foreach (var drcf in jsName.Keys)
                        {
                            // A field missing from the row prints as an empty cell.
                            colvalue = _jsRows[i][drcf] == null ? "" : _jsRows[i][drcf].ToString();
                            if (jsName[drcf].formatter == "utils.formatPrice")
                            {
                                // For example, "1234.5" with store_pricebit 2 becomes "1,234.50"
                                // under a culture that uses comma grouping.
                                colvalue = GetFormatterDecimal(colvalue, setmodel.store_pricebit);
                            }
                            else if (jsName[drcf].formatter == "utils.formatQty")
                            {
                                colvalue = GetFormatterDecimal(colvalue, setmodel.store_numbit);
                            }
                            else if (jsName[drcf].formatter == "utils.formatAmount")
                            {
                                colvalue = GetFormatterDecimal(colvalue, setmodel.store_amtbit);
                            }
                            else if (jsName[drcf].formatter == "utils.formatRatio")
                            {
                                // The ratio is rounded with the quantity decimals before "%" is
                                // appended. For example, "12.3456" with store_numbit 2 becomes
                                // "12.35%".
                                colvalue = string.IsNullOrWhiteSpace(colvalue) ? "" : GetFormatterDecimal(colvalue, setmodel.store_numbit) + "%";
                            }
                            else if (jsName[drcf].formatter == "utils.formatDate")
                            {
                                // The named date formats print empty when DateTime.TryParse
                                // rejects the value under the current culture.
                                colvalue = DateTime.TryParse(colvalue, out _dt) ? _dt.ToString(DateFormat) : "";
                            }
                            else if (jsName[drcf].formatter == "utils.formatTime")
                            {
                                colvalue = DateTime.TryParse(colvalue, out _dt) ? _dt.ToString(DateTimeFormat) : "";
                            }
                            else if (jsName[drcf].formatter == "utils.formatTimeSimp")
                            {
                                colvalue = DateTime.TryParse(colvalue, out _dt) ? _dt.ToString(DateTimeSimpFormat) : "";
                            }
                            else if (jsName[drcf].formatter == "utils.formatOnlyTime")
                            {
                                colvalue = DateTime.TryParse(colvalue, out _dt) ? _dt.ToString(TimeFormat) : "";
                            }
                            else if (jsName[drcf].formatter == "utils.formatMonth")
                            {
                                colvalue = DateTime.TryParse(colvalue, out _dt) ? _dt.ToString(MonthFormat) : "";
                            }
                            else if (!string.IsNullOrEmpty(jsName[drcf].formatter) && jsName[drcf].formatter.IndexOf("yyyy-MM") > -1)
                            {
                                // Other formatters containing "yyyy-MM" anywhere are used as date
                                // patterns. Any other custom formatter leaves the value unchanged.
                                var _dtdata = colvalue.TryDateTime();
                                if (_dtdata != null)
                                {
                                    colvalue = Convert.ToDateTime(_dtdata).ToString(jsName[drcf].formatter);
                                }
                            }

                            // Alignment is written as an inline style, and the value is
                            // HTML-encoded before it goes into the cell.
                            strbuilder.Append(string.Format("<td style='text-align:{0};'>{1}</td>", jsName[drcf].align, HttpUtility.HtmlEncode(colvalue)));
                        }
                        strbuilder.Append("</tr>");
                        idx++;
                    }
                    // Footer rows carry the FooterTR class and an empty first cell in place of a
                    // row number.
                    if (_jsFooter != null)//底部合计行
                    {
                        foreach (JToken jrow in _jsFooter)
                        {
                            strbuilder.Append("<tr class='FooterTR'>");

                            strbuilder.Append(string.Format("<td></td>"));

                            foreach (var drcf in jsName.Keys)
                            {
                                colvalue = jrow[drcf] == null ? "" : jrow[drcf].ToString();
                                // A cell containing the total label "合计" is printed as it is,
                                // without numeric formatting.
                                if (colvalue.IndexOf("合计") > -1)
                                {
                                }
                                else if (jsName[drcf].formatter == "utils.formatPrice")
                                {
                                    colvalue = GetFormatterDecimal(colvalue, setmodel.store_pricebit);
                                }
                                else if (jsName[drcf].formatter == "utils.formatQty")
                                {
                                    colvalue = GetFormatterDecimal(colvalue, setmodel.store_numbit);
                                }
                                else if (jsName[drcf].formatter == "utils.formatAmount")
                                {
                                    colvalue = GetFormatterDecimal(colvalue, setmodel.store_amtbit);
                                }
                                else if (jsName[drcf].formatter == "utils.formatRatio")
                                {
                                    colvalue = string.IsNullOrWhiteSpace(colvalue) ? "" : GetFormatterDecimal(colvalue, setmodel.store_numbit) + "%";
                                }
                                else if (!string.IsNullOrEmpty(jsName[drcf].formatter) && jsName[drcf].formatter.IndexOf("yyyy-MM") > -1)
                                {
                                    var _dtdata = colvalue.TryDateTime();
                                    if (_dtdata != null)
                                    {
                                        colvalue = Convert.ToDateTime(_dtdata).ToString(jsName[drcf].formatter);
                                    }
                                }
                                strbuilder.Append(string.Format("<td style='text-align:{0};'>{1}</td>", jsName[drcf].align, HttpUtility.HtmlEncode(colvalue)));
                            }
                            strbuilder.Append("</tr>");
                            idx++;
                        }
                    }
                    // ShowTitle replaces PrintTitle unless it is blank or the literal text
                    // "undefind".
                    string printtitle = string.Empty;
                    printtitle = cachemodel.PrintTitle;
                    if (!string.IsNullOrWhiteSpace(cachemodel.ShowTitle) && cachemodel.ShowTitle != "undefind")
                    {
                        printtitle = cachemodel.ShowTitle;
                    }
                    // The markup holds only header and body rows, with no enclosing table element.
                    // It is returned together with the chosen title.
                    jsonData.Data = new m<string, string>(printtitle, strbuilder.ToString());
                    #endregion
                }
                catch (Exception ex)
                {
                    // Any failure in the block, such as a bad address, malformed JSON or a service
                    // error, is reported with the exception message after the fixed prefix.
                    jsonData.Success = false;
                    jsonData.Message = string.Format("未知错误，显示打印数据失败！原因：" + ex.Message);
                }
                return Utility.ToJson(jsonData);
            }
        }


        private IList<SheetDetailInfoModel> GetColSettingList(string reportName)
        {
            // The operator id is read outside the try, so only failures in the service call itself
            // are caught and logged.
            string operid = EVMETORContext.Current.CurrentUser.OperId;
            IList<SheetDetailInfoModel> model=new List<SheetDetailInfoModel>();
            try 
            {
                 // A failure leaves model as the empty list, so printing continues with no custom
                 // layout.
                 model = _columnSettingService.GetColSettingList(reportName, operid);
            }
            catch (Exception ex)
            {
                Logger.Error("获得打印列设置信息错误", ex);
            }
            return model;
        }
        /// <summary>
        /// 获得权限状态信息
        /// </summary>
        /// <returns></returns>
        public ContentResult GetPermissionState()
        {
            // This returns the text form of a freshly built WebResponseModel with no fields set
            // here.
            return new ContentResult
            {
                Content = new WebResponseModel().ToString()
            };
        }

        private string GetFormatterDecimal(string value, int bit)
        {
            // Blank input returns an empty string, so empty numeric cells stay empty.
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;

            string retstr = string.Empty;

            try
            {
                // Convert.ToDecimal parses using the current culture, and "N{bit}" adds group
                // separators and rounds to bit decimals. For example, "1234.567" with bit 2 gives
                // "1,234.57" under a culture that uses comma grouping.
                retstr = Convert.ToDecimal(value).ToString(string.Format("N{0}", bit));
            }
            catch
            {
                // Text that does not parse as a decimal, such as "abc", is returned unchanged.
                retstr = value;
            }
            return retstr;
        }
        #endregion
    }
}
