/*
 * Serves report grids two ways: as an Excel download built from an HTML table, and as print markup
 * returned in JSON after the print request has been stored in session state. Both paths take the
 * grid's column JSON and a query address of the form view/controller/method. They resolve a report
 * service by reflection through GetReportData and fetch every row plus the footer rows in one
 * call. The header walk fills a column map keyed by field, with GetReportHeadChildList adding the
 * leaf columns under grouped headers, and that map sets the order, alignment and formatting of
 * body and footer cells. Printing needs SaveReportPrintCache first, whose returned key
 * GetReportPrintCache reads later.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Mvc;
using AlvaTo;
using AlvaTo.Common;
using AlvaTo.Exporter;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Report;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier.Sys;
using AlvaTo.Utils;
using MimeLio;
using MimeLio.DependencyManagement;

namespace WebBuss.Areas.VipManage.Controllers
{
    [EVMETORAuthorize]
    public class ReportController : Controller
    {
        /// <summary>
        /// Source of the system-wide decimal-place settings (store_pricebit, store_numbit,
        /// store_amtbit) used by both export and print formatting.
        /// </summary>
        ISysParameterService _sysParameterService;
        /// <summary>
        /// Reads the current user's per-report print column settings; used only through
        /// GetColSettingList.
        /// </summary>
        ISColumnSettingService _columnSettingService;
        public ReportController(ISysParameterService sysParameterService, ISColumnSettingService columnSettingService)
        {
            _sysParameterService = sysParameterService;
            _columnSettingService = columnSettingService;
        }
        public ActionResult Index()
        {
            return View();
        }

        #region 通用报表
        public ActionResult CommonReportList()
        {
            return View();
        }
        #endregion

        #region 导出Excel
        /// <summary>
        /// Takes GridTitle, GridColumns (a JSON array of header rows, each an array of column
        /// objects), QueryAddress and Filter from the posted form. It returns an HTML table served
        /// with the Excel MIME type and an .xls name, so spreadsheet software opens it. It returns
        /// an empty result when the report service cannot be resolved.
        /// </summary>
        public ActionResult ExportExcel(FormCollection form)
        {
            string FormType = string.Empty;
            // With FormType fixed to "2" here, the block below is the one that runs.
            FormType = "2";

            if (FormType == "2")
            {
                string GridTitle = form["GridTitle"];
                string GridColumns = form["GridColumns"];
                string QueryAddress = form["QueryAddress"];
                string Filter = form["Filter"];

                // RemoveEmptyEntries drops the leading slash, so "/A/B/C" yields A, B and C as
                // view, controller and method. An address with fewer than three segments throws at
                // the indexing below.
                string[] QueryA = QueryAddress.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                // All rows come back in one call, because GetReportData asks for PageSize
                // int.MaxValue. The sheet therefore holds the full filtered result, not the grid's
                // current page.
                ReportResponseModel ReportModelR = GetReportData(QueryA[0], QueryA[1], QueryA[2], Filter);
                JArray loopObj = (JArray)JsonConvert.DeserializeObject(GridColumns);
                if (ReportModelR == null)
                {
                    return new EmptyResult();
                }
                // Rows and footer make a JSON round trip so each record can be read by field name
                // as a JObject, the same key the column map uses.
                JArray loopObj1 = (JArray)JsonConvert.DeserializeObject(ReportModelR.rows.ToJson());
                JArray loopObj2 = (JArray)JsonConvert.DeserializeObject(ReportModelR.footer.ToJson());
                // The name is "{GridTitle}_{yyyyMMdd}.xls" using the server's current date, with
                // "ReportExcel" in place of the title when none is posted.
                string FileName = string.Format("{1}_{0}.xls", DateTime.Now.ToString("yyyyMMdd"), string.IsNullOrEmpty(GridTitle) ? "ReportExcel" : GridTitle);

                StringBuilder html = new StringBuilder("");
                html.Append("<table border='1' cellspacing='0' cellpadding='0'>");


                #region 基础设置列  PriceSettingRule
                //标准单据显示设置
                SysCommonModel sysModel = _sysParameterService.GetSysCommonModel();
                // Price, quantity and amount default to two decimals and ratios to a two-decimal
                // percent. The system settings below raise these to three or four decimals. Any
                // other setting value, or a null sysModel, keeps the two-decimal default.
                string PriceSettingRule = "#,##0.00";
                string qtySettingRule = "#,##0.00";
                string amountSettingRule = "#,##0.00";
                string RatioSettingRule = "#0.00%";
                string FullDateFormat = "yyyy-MM-dd";
                string FullDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string FullDateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                string OnlyTimeFormat = "HH:mm:ss";
                string FullMonthFormat = "yyyy-MM";
                if (sysModel != null)
                {
                    if (sysModel.store_amtbit == 3)
                    {
                        amountSettingRule = "#,##0.000";
                    }
                    if (sysModel.store_amtbit == 4)
                    {
                        amountSettingRule = "#,##0.0000";
                    }

                    // Example: store_pricebit 3 gives "#,##0.000", so a price of 1234.5 displays
                    // in Excel as 1,234.500.
                    if (sysModel.store_pricebit == 3)
                    {
                        PriceSettingRule = "#,##0.000";
                    }
                    if (sysModel.store_pricebit == 4)
                    {
                        PriceSettingRule = "#,##0.0000";
                    }
                    // The quantity setting also governs the ratio format, so store_numbit 4 yields
                    // both "#,##0.0000" and "#0.0000%".
                    if (sysModel.store_numbit == 3)
                    {
                        RatioSettingRule = "#0.000%";
                        qtySettingRule = "#,##0.000";
                    }
                    if (sysModel.store_numbit == 4)
                    {
                        RatioSettingRule = "#0.0000%";
                        qtySettingRule = "#,##0.0000";
                    }
                }

                #endregion




                #region 头部设置

                // These per-cell values are reset for every header cell inside the loop; declaring
                // them here only shares the variables.
                string formatter = "";
                string runF = "left";
                string rowspan = "";
                string colspan = "";
                bool exportVarChar = false;
                // rowCount tracks which header row is being written, and only row 0 feeds the
                // column map. GlobalColumnIndex is the position in the last header row where the
                // next grouped header's children begin.
                int rowCount = 0;
                int GlobalColumnIndex = 0;
                JToken MyColumnRow = null;
                // Leaves MyColumnRow on the final header row, whose cells are the leaf columns
                // beneath any grouped (colspan) headers in row 0.
                foreach (JToken obj in loopObj)
                {
                    MyColumnRow = obj;
                }
                // Maps each field name to its alignment, formatter and text flag. Body and footer
                // cells are written by enumerating these keys, so the map defines the data
                // columns, and a field that appears twice is mapped once.
                var characterIndex = new Dictionary<string, Column>();
                foreach (JToken row in loopObj)
                {
                    html.Append("<tr style='font-size:14px;text-align:center; font-weight:bold;'>");
                    if (rowCount == 0)
                    {
                        // The serial-number header spans all header rows, matching the single
                        // index cell that starts each body row.
                        html.Append("<th rowspan=" + loopObj.Count + ">序号</th>");
                    }
                    foreach (JToken obj in row)
                    {
                        formatter = "";
                        runF = "left";
                        rowspan = "";
                        colspan = "";
                        exportVarChar = false;
                        // A column is skipped entirely, header and data, when hidden reads true in
                        // any letter case. A hidden cell in row 0 also adds nothing to
                        // GlobalColumnIndex.
                        if (((JObject)obj)["hidden"] == null || ((JObject)obj)["hidden"].ToString().ToUpper() != "TRUE")
                        {
                            // Alignment is left unless the column says right or center (trimmed,
                            // any case); the value later becomes the td align attribute.
                            if (((JObject)obj)["align"] != null)
                            {
                                if (((JObject)obj)["align"].ToString().Trim().ToLower() == "right")
                                {
                                    runF = "right";
                                }
                                else if (((JObject)obj)["align"].ToString().Trim().ToLower() == "center")
                                {
                                    runF = "center";
                                }
                            }
                            if (((JObject)obj)["formatter"] != null)
                            {
                                formatter = ((JObject)obj)["formatter"].ToString();
                            }
                            // exportVarChar true marks a column whose values are exported as text
                            // through mso-number-format "@". Only the word true, in any case,
                            // counts.
                            if (((JObject)obj)["exportVarChar"] != null)
                            {
                                exportVarChar = ((JObject)obj)["exportVarChar"].ToString().ToLower() == "true" ? true : false;
                            }
                            if (rowCount == 0)
                            {
                                // A first-row cell with a new, non-empty field becomes a data
                                // column directly. Otherwise (no field, a blank field or a
                                // repeated one) it is treated as a group header, and its colspan
                                // children are taken from the last header row.
                                if (((JObject)obj)["field"] != null && !string.IsNullOrEmpty(((JObject)obj)["field"].ToString()) && !characterIndex.ContainsKey(((JObject)obj)["field"].ToString()))
                                {
                                    characterIndex.Add(((JObject)obj)["field"].ToString(), new Column() { align = runF, formatter = formatter, exportVarChar = exportVarChar });
                                }
                                else
                                {
                                    //特殊处理（1、多行表头时以及上一行无该列信息时）
                                    int colspanValue = 0; characterIndex = GetReportHeadChildList(GlobalColumnIndex, out colspanValue, characterIndex, MyColumnRow, obj);
                                    // Advancing by each group's colspan keeps later groups
                                    // aligned. Example: with groups spanning 2 and 3, the first
                                    // reads last-row cells 0–1 and the second reads cells 2–4.
                                    GlobalColumnIndex += colspanValue;
                                }
                            }
                            // rowspan and colspan are copied verbatim into the th so multi-row
                            // headers keep the grid's layout.
                            if (((JObject)obj)["rowspan"] != null && !string.IsNullOrEmpty(((JObject)obj)["rowspan"].ToString()))
                            {
                                rowspan = " rowspan='" + ((JObject)obj)["rowspan"].ToString() + "' ";
                            }
                            if (((JObject)obj)["colspan"] != null && !string.IsNullOrEmpty(((JObject)obj)["colspan"].ToString()))
                            {
                                colspan = " colspan='" + ((JObject)obj)["colspan"].ToString() + "' ";
                            }
                            // title must be present on every visible header cell; a missing one
                            // throws a NullReferenceException here.
                            html.Append(string.Format("<th {1}{2}>{0}</th>", ((JObject)obj)["title"].ToString(), rowspan, colspan));
                        }
                    }
                    rowCount += 1;
                    html.Append("</tr>");
                }
                #endregion

                #region 表身

                // index numbers the data rows from 1 for the leading serial cell.
                int index = 1;
                string htmlValue = "";
                for (int i = 0; i < loopObj1.Count; i++)
                {
                    html.Append("<tr>");

                    html.Append(string.Format("<td align='center'>{0}</td>", index.ToString()));
                    foreach (string Key in characterIndex.Keys)
                    {
                        htmlValue = "";
                        string exportStyle = "";
                        // A field absent from the row yields an empty cell rather than an error,
                        // so every row has one cell per mapped column.
                        htmlValue = ((JObject)loopObj1[i])[Key] == null ? "" : ((JObject)loopObj1[i])[Key].ToString();
                        //数字格式处理
                        if (characterIndex[Key].formatter == "utils.formatPrice")
                        {
                            // Each known utils.format* name maps to the Excel number format chosen
                            // from the system settings. vnd.ms-excel.numberformat is an Excel
                            // HTML-import style, so the cell stays numeric and only its display
                            // changes.
                            exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceSettingRule);
                        }
                        else if (characterIndex[Key].formatter == "utils.formatQty")
                        {
                            exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", qtySettingRule);
                        }
                        else if (characterIndex[Key].formatter == "utils.formatAmount")
                        {
                            exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", amountSettingRule);
                        }
                        else if (characterIndex[Key].formatter == "utils.formatRatio")
                        {
                            // A percent sign is appended to the raw value before the percent
                            // number format is applied. A blank value stays blank, so no lone "%"
                            // appears.
                            htmlValue = string.IsNullOrWhiteSpace(htmlValue) ? "" : htmlValue + "%";
                            exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", RatioSettingRule);
                        }
                        else if (characterIndex[Key].formatter == "utils.formatDate")
                        {
                            // Date-like formatters reformat the value here and mark the cell as
                            // text (mso-number-format "@"), so Excel shows exactly this string
                            // instead of applying its own date display.
                            exportStyle = string.Format("style='mso-number-format:\"@\"'");
                            DateTime strDate;
                            // A value that DateTime.TryParse cannot read under the server's
                            // culture becomes an empty cell, not the raw text.
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(FullDateFormat) : "";
                        }
                        else if (characterIndex[Key].formatter == "utils.formatTime")
                        {
                            exportStyle = string.Format("style='mso-number-format:\"@\"'");
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(FullDateTimeFormat) : "";
                        }
                        else if (characterIndex[Key].formatter == "utils.formatTimeSimp")
                        {
                            exportStyle = string.Format("style='mso-number-format:\"@\"'");
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(FullDateTimeSimpFormat) : "";
                        }
                        else if (characterIndex[Key].formatter == "utils.formatOnlyTime")
                        {
                            exportStyle = string.Format("style='mso-number-format:\"@\"'");
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(OnlyTimeFormat) : "";
                        }
                        else if (characterIndex[Key].formatter == "utils.formatMonth")
                        {
                            exportStyle = string.Format("style='mso-number-format:\"@\"'");
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(FullMonthFormat) : "";
                        }
                        else if (!string.IsNullOrEmpty(characterIndex[Key].formatter))
                        {
                            // Any other non-empty formatter is handed to Excel as a number format
                            // itself, e.g. "#,##0" for whole numbers.
                            exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", characterIndex[Key].formatter);
                            // A formatter starting with yyyy-MM is a date pattern instead: the
                            // value is reformatted with it and forced to text. If TryDateTime
                            // yields no value, the raw text is kept.
                            if (characterIndex[Key].formatter.StartsWith("yyyy-MM"))
                            {
                                //日期特殊处理
                                exportStyle = string.Format("style='mso-number-format:\"@\"'");
                                DateTime? strDate1 = htmlValue.TryDateTime();
                                if (strDate1.HasValue)
                                {
                                    DateTime strDate = Convert.ToDateTime(strDate1);
                                    htmlValue = strDate.ToString(characterIndex[Key].formatter);
                                }
                            }
                        }
                        else if (characterIndex[Key].exportVarChar)
                        {
                            // Reached only when the column has no formatter at all.
                            exportStyle = string.Format("style='mso-number-format:\"@\"'");
                        }
                        else if (htmlValue.StartsWith("0") && !htmlValue.StartsWith("0.") && htmlValue != "0" && !htmlValue.Contains("-"))
                        {
                            // Values with leading zeros such as "00123" are kept as text so Excel
                            // does not strip the zeros. "0", decimals like "0.5" and anything
                            // containing a hyphen, such as "0-1", get no text style.
                            exportStyle = string.Format("style='mso-number-format:\"@\"'");
                        }

                        // Every value is HTML-encoded, while align and style come from the column
                        // map and the rules above.
                        html.Append(string.Format("<td align='{0}' {2}>{1}</td>", characterIndex[Key].align, HttpUtility.HtmlEncode(htmlValue), exportStyle));
                    }
                    html.Append("</tr>");
                    index++;
                }

                #endregion

                #region 合计行
                htmlValue = "";
                // Footer (total) rows follow the body, each starting with an empty serial cell.
                // The null check skips this section when the footer deserializes to nothing.
                if (loopObj2 != null)
                {
                    foreach (JToken row in loopObj2)
                    {
                        html.Append("<tr>");
                        html.Append(string.Format("<td></td>"));
                        foreach (string Key in characterIndex.Keys)
                        {
                            string exportStyle = "";
                            htmlValue = ((JObject)row)[Key] == null ? "" : ((JObject)row)[Key].ToString();
                            //数字格式处理
                            if (htmlValue.IndexOf("合计") > -1)
                            {
                                // A cell whose text contains 合计 (the total label) gets no number
                                // format, since it holds a label rather than a figure.
                                exportStyle = "";
                            }
                            else if (characterIndex[Key].formatter == "utils.formatPrice")
                            {
                                exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceSettingRule);
                            }
                            else if (characterIndex[Key].formatter == "utils.formatQty")
                            {
                                exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", qtySettingRule);
                            }
                            else if (characterIndex[Key].formatter == "utils.formatAmount")
                            {
                                exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", amountSettingRule);
                            }
                            else if (characterIndex[Key].formatter == "utils.formatRatio")
                            {
                                htmlValue = string.IsNullOrWhiteSpace(htmlValue) ? "" : htmlValue + "%";
                                exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", RatioSettingRule);
                            }
                            else if (!string.IsNullOrEmpty(characterIndex[Key].formatter))
                            {
                                // The footer follows the body's rules but has no
                                // utils.formatDate-style branches and no exportVarChar rule. Such
                                // columns fall through to the custom-formatter or leading-zero
                                // checks.
                                exportStyle = string.Format("style='vnd.ms-excel.numberformat: {0}'", characterIndex[Key].formatter);
                                if (characterIndex[Key].formatter.StartsWith("yyyy-MM"))
                                {
                                    //日期特殊处理
                                    exportStyle = string.Format("style='mso-number-format:\"@\"'");
                                    DateTime? strDate1 = htmlValue.TryDateTime();
                                    if (strDate1.HasValue)
                                    {
                                        DateTime strDate = Convert.ToDateTime(strDate1);
                                        htmlValue = strDate.ToString(characterIndex[Key].formatter);
                                    }
                                }
                            }
                            else if (htmlValue.StartsWith("0") && !htmlValue.StartsWith("0.") && htmlValue != "0" && !htmlValue.Contains("-"))
                            {
                                exportStyle = string.Format("style='mso-number-format:\"@\"'");
                            }
                            html.Append(string.Format("<td align='{0}' {2}>{1}</td>", characterIndex[Key].align, HttpUtility.HtmlEncode(htmlValue), exportStyle));
                        }
                        html.Append("</tr>");

                    }
                }
                #endregion

                html.Append("</table>");
                // The table is wrapped in a minimal HTML page that declares UTF-8, matching the
                // UTF-8 bytes written below. This lets Excel read non-ASCII text such as the
                // serial-number header.
                string htmlString = string.Format("<html><head><meta http-equiv=Content-Type content=\"text/html; charset=utf-8\"></head><body>{0}</body></html>", html);

                return File(Encoding.UTF8.GetBytes(htmlString), "application/vnd.ms-excel", FileName);
            }
            return new EmptyResult();
        }
        /// <summary>
        /// Adds to the column map the leaf columns that a first-row group header spans. It reads
        /// the header's colspan, then takes cells CurrentColNum through CurrentColNum + colspan - 1
        /// of the last header row; e.g. CurrentColNum 2 with colspan 3 adds cells 2, 3 and 4.
        /// colspanValue tells the caller how far to advance. The map passed in is changed and the
        /// same instance is returned.
        /// </summary>
        private static Dictionary<string, Column> GetReportHeadChildList(int CurrentColNum, out int colspanValue, Dictionary<string, Column> HeadBindNameList, JToken LastHeadRow, JToken column)
        {
            Dictionary<string, Column> tempReturnValue = HeadBindNameList;
            colspanValue = 0;
            int colspanInt = 0;
            string colspanStr = "";
            if (((JObject)column)["colspan"] != null && !string.IsNullOrEmpty(((JObject)column)["colspan"].ToString()))
            {
                colspanStr = ((JObject)column)["colspan"].ToString();
            }

            // A missing, blank or non-numeric colspan parses to 0, so the header adds no columns
            // and the caller's position does not move.
            int.TryParse(colspanStr, out colspanInt);
            colspanValue = colspanInt;
            if (colspanInt == 0)
            {
                return tempReturnValue;
            }
            int rowNum = 0;

            foreach (JToken obj in LastHeadRow)
            {
                // rowNum counts every cell of the last row. Hidden flags are not read here, so
                // every leaf cell in range is considered.
                if (rowNum >= CurrentColNum && rowNum < CurrentColNum + colspanInt)
                {
                    string formatter = "";
                    string runF = "left";
                    if (((JObject)obj)["align"] != null)
                    {
                        if (((JObject)obj)["align"].ToString().Trim().ToLower() == "right")
                        {
                            runF = "right";
                        }
                        else if (((JObject)obj)["align"].ToString().Trim().ToLower() == "center")
                        {
                            runF = "center";
                        }
                    }
                    if (((JObject)obj)["formatter"] != null)
                    {
                        formatter = ((JObject)obj)["formatter"].ToString();
                    }

                    // Leaf cells without a field, or with one already mapped, are skipped.
                    // exportVarChar is not read here, so leaf columns added this way keep the
                    // default flag.
                    if (((JObject)obj)["field"] != null && !string.IsNullOrEmpty(((JObject)obj)["field"].ToString()) && !HeadBindNameList.ContainsKey(((JObject)obj)["field"].ToString()))
                    {
                        HeadBindNameList.Add(((JObject)obj)["field"].ToString(), new Column() { align = runF, formatter = formatter });
                    }
                }
                rowNum++;
            }

            return tempReturnValue;
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        /// <param name="view"></param>
        /// <param name="controller"></param>
        /// <param name="method"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        ReportResponseModel GetReportData(string view, string controller, string method, string filter)
        {
            //给予查询
            Type type = Type.GetType(String.Format("MimeLio.VipMember.{0}.{1}Service,MimeLio", view, controller), false, true);
            // The type name built above is "MimeLio.VipMember.{view}.{controller}Service" in the
            // MimeLio assembly, looked up ignoring case and giving null rather than throwing when
            // absent. A null type makes this method return null, which callers turn into an empty
            // result or a lost-data message.
            if (type != null)
            {
                // The service's first implemented interface is the key for resolving an instance
                // from the object container. A type with no interfaces cannot be resolved and
                // yields null.
                var targeterface = type.GetInterfaces().FirstOrDefault();
                if (targeterface == null)
                    return null;

                // GetMethod finds a public method by exact name and throws AmbiguousMatchException
                // if the name is overloaded. IsReportQueryMethod then limits the call to instance
                // methods with the report-query signature.
                var methodInfo = type.GetMethod(method);
                if (!IsReportQueryMethod(methodInfo))
                    return null;
                // The single argument asks for page 1 with PageSize int.MaxValue so one call
                // returns the whole filtered data set. Rules is null when no filter was posted.
                object[] mparas = new object[] { new ReportQueryModel
                {
                    Rules = GetCondictionRules(filter),
                    PageIndex = 1,
                    PageSize = int.MaxValue
                } };

                // The method is invoked on the component resolved from the container, not on a new
                // instance of the type. MethodInfo.Invoke wraps any exception the method throws in
                // a TargetInvocationException.
                var component = ObjectContainerManager.GetCurrentObjectContainer().Get(targeterface);

                var reportModel = (ReportResponseModel)methodInfo.Invoke(component, mparas);
                return reportModel;
            }
            return null;
        }

        /// <summary>
        /// Accepts only a non-static method that returns ReportResponseModel or a subtype and takes
        /// exactly one parameter that a ReportQueryModel can be passed to. The declared type may be
        /// ReportQueryModel or a base of it. Anything else, including a null method, is rejected.
        /// </summary>
        private static bool IsReportQueryMethod(MethodInfo methodInfo)
        {
            if (methodInfo == null || methodInfo.IsStatic || !typeof(ReportResponseModel).IsAssignableFrom(methodInfo.ReturnType))
                return false;
            ParameterInfo[] parameters = methodInfo.GetParameters();
            return parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(ReportQueryModel));
        }

        /// <summary>
        /// Turns the posted filter JSON, an array of rule objects, into CondictionRule objects; a
        /// null or empty filter gives null. NullValueHandling.Ignore leaves a property at its
        /// default when the JSON sets it to null, and malformed JSON throws.
        /// </summary>
        public IList<CondictionRule> GetCondictionRules(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }
            else
            {
                JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                var rule = JsonConvert.DeserializeObject<IList<CondictionRule>>(filter, settings);
                return rule;
            }
        }


        #endregion

        #region 打印公共方法

        /// <summary>
        /// First step of printing: it purges stale print entries, then stores the posted columns,
        /// address and filter in session under a new PrintReportCH_ key. The key comes back as Data
        /// in a JSON response, for the client to pass to GetReportPrintCache. No report data is
        /// fetched here.
        /// </summary>
        public string SaveReportPrintCache(ReportRequestModel requestParas)
        {
            WebResponseModel web = new WebResponseModel { Success = true, Data = "", Message = "" };
            ClearTimeOutReportPrintCache();

            // ClearTimeOutReportPrintCache scans for the PrintReportCH_ prefix; the suffix is the
            // hash code of a new GUID.
            string SessionKey = "PrintReportCH_" + Guid.NewGuid().GetHashCode().ToString();

            BaseReportModel reportModel = new BaseReportModel
            {
                Key = SessionKey,
                CreateDate = DateTime.Now,
                PrintTitle = requestParas.PrintTitle,
                ShowTitle = requestParas.ShowTitle,
                GridColumns = requestParas.GridColumns,
                QueryAddress = requestParas.QueryAddress,
                Filter = requestParas.Filter
            };
            // The two-hour expiry compares against the CreateDate set above. Session.Add
            // overwrites any existing entry with the same key.
            Session.Add(SessionKey, reportModel);
            web.Data = SessionKey;
            return web.ToJson();
        }

        /// <summary>
        /// Removes PrintReportCH_ entries that are null, older than two hours by CreateDate, or
        /// unreadable. Keys are collected first and removed afterwards, because removing session
        /// items while enumerating the keys would break the enumeration.
        /// </summary>
        public void ClearTimeOutReportPrintCache()
        {
            List<string> ClearKeyList = new List<string>();
            foreach (string key in Session.Keys)
            {
                if (key.StartsWith("PrintReportCH_"))
                {
                    //打印数据缓存2小时失效
                    try
                    {
                        if (Session[key] == null)
                        {
                            ClearKeyList.Add(key);
                        }

                        // A null entry, or one that is not a BaseReportModel, makes the CreateDate
                        // read throw; the catch then logs it and queues the key. A null entry is
                        // queued twice this way, and Distinct below removes the repeat.
                        var Model1 = Session[key] as BaseReportModel;
                        // Example: an entry created three hours ago is older than the AddHours(-2)
                        // cutoff and is removed.
                        if (Model1.CreateDate < DateTime.Now.AddHours(-2))
                        {
                            ClearKeyList.Add(key);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "");
                        ClearKeyList.Add(key);
                    }
                }
            }

            ClearKeyList = ClearKeyList.Distinct().ToList();
            foreach (string Key in ClearKeyList)
            {
                Session.Remove(Key);
            }

        }

        /// <summary>
        /// Second step of printing: it loads the entry SaveReportPrintCache stored, re-runs the
        /// report query and renders header, body and footer rows as formatted text. Data holds
        /// rpttitle and rpthtml. Success is false with a timeout-or-lost message when the key is
        /// blank or absent or the service cannot be resolved. The entry stays in session after
        /// reading, so the same key can be printed again until a later save purges it.
        /// </summary>
        public string GetReportPrintCache(string key)
        {
            WebResponseModel web = new WebResponseModel { Success = true, Data = new List<BaseReportModel>(), Message = "" };
            // The key is trimmed for this lookup and the ones below, so whitespace around the key
            // sent by the client does not matter.
            if (string.IsNullOrWhiteSpace(key) || Session[key.Trim()] == null)
            {
                web.Success = false;
                web.Message = "打印数据超时或丢失。";
                return web.ToJson();
            }
            key = key.Trim();

            try
            {
                BaseReportModel rptModel = Session[key] as BaseReportModel;
                // Per-user column settings are looked up by PrintTitle. An empty list, from no
                // saved settings or a failed lookup, sets isEdit false, so only the grid's own
                // hidden flags decide visibility.
                IList<SheetDetailInfoModel> ColList = GetColSettingList(rptModel.PrintTitle);

                bool isEdit = 0 == ColList.Count() ? false : true;
                string GridColumns = rptModel.GridColumns;
                string QueryAddress = rptModel.QueryAddress;
                string Filter = rptModel.Filter;

                JArray loopObj = (JArray)JsonConvert.DeserializeObject(GridColumns);

                string[] QueryA = QueryAddress.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                //获得报表数据
                ReportResponseModel ReportModelR = GetReportData(QueryA[0], QueryA[1], QueryA[2], Filter);

                if (ReportModelR == null)
                {
                    web.Success = false;
                    web.Message = "打印数据超时或丢失。";
                    return web.ToJson();
                }

                JArray loopObj1 = (JArray)JsonConvert.DeserializeObject(ReportModelR.rows.ToJson());
                JArray loopObj2 = (JArray)JsonConvert.DeserializeObject(ReportModelR.footer.ToJson());


                // Unlike the export, only tr rows are built; no table element wraps them in
                // rpthtml.
                var html = new StringBuilder();

                #region 表头
                string formatter = "";
                string runF = "left";
                string rowspan = "";
                string colspan = "";
                var columnIndex = new Dictionary<string, Column>();
                int rowCount = 0;

                int GlobalColumnIndex = 0;
                string colTitle = string.Empty;
                JToken MyColumnRow = null;
                foreach (JToken obj in loopObj)
                {
                    MyColumnRow = obj;
                }
                foreach (JToken row in loopObj)
                {
                    html.Append("<tr>");
                    if (rowCount == 0)
                    {
                        html.Append("<th rowspan=" + loopObj.Count + ">序号</th>");
                    }

                    foreach (JToken obj in row)
                    {
                        formatter = "";
                        runF = "left";
                        rowspan = "";
                        colspan = "";
                        // Columns are matched to user settings by trimmed title (Headname), not by
                        // field.
                        colTitle = ((JObject)obj)["title"].ToString().Trim();
                        // Hidden here means the string form equals "True", which is how a JSON
                        // boolean true prints. A hidden column prints only when user settings
                        // exist, contain its title and mark it IsPrint. A visible column is
                        // dropped when its settings entry has IsPrint false.
                        if (((JObject)obj)["hidden"] != null && ((JObject)obj)["hidden"].ToString() == "True")
                        {
                            if (!isEdit) { continue; }
                            if (ColList.Where(p => p.Headname == colTitle).Count() == 0)
                            {
                                continue;
                            }
                            else if (!ColList.Where(p => p.Headname == colTitle).First().IsPrint)
                            {
                                continue;
                            }
                        }
                        else if (isEdit && ColList.Where(p => p.Headname == colTitle).Count() > 0 && !ColList.Where(p => p.Headname == colTitle).First().IsPrint)
                        {
                            continue;
                        }

                        if (((JObject)obj)["align"] != null)
                        {
                            if (((JObject)obj)["align"].ToString().Trim().ToLower() == "right")
                            {
                                runF = "right";
                            }
                            else if (((JObject)obj)["align"].ToString().Trim().ToLower() == "center")
                            {
                                runF = "center";
                            }
                        }
                        if (((JObject)obj)["formatter"] != null)
                        {
                            formatter = ((JObject)obj)["formatter"].ToString();
                        }

                        if (rowCount == 0)
                        {
                            // A new non-empty field maps directly. Otherwise, and only when there
                            // is more than one header row, the cell's colspan children come from
                            // the last header row. With a single header row, such a cell adds no
                            // data column.
                            if (((JObject)obj)["field"] != null && !string.IsNullOrEmpty(((JObject)obj)["field"].ToString()) && !columnIndex.ContainsKey(((JObject)obj)["field"].ToString()))
                            {
                                columnIndex.Add(((JObject)obj)["field"].ToString(), new Column() { align = runF, formatter = formatter });
                            }
                            else if (loopObj.Count > 1)
                            {
                                //特殊处理（1、多行表头时以及上一行无该列信息时）
                                int colspanValue = 0; columnIndex = GetReportHeadChildList(GlobalColumnIndex, out colspanValue, columnIndex, MyColumnRow, obj);
                                GlobalColumnIndex += colspanValue;
                            }
                        }
                        if (((JObject)obj)["rowspan"] != null && !string.IsNullOrEmpty(((JObject)obj)["rowspan"].ToString()))
                        {
                            rowspan = " rowspan='" + ((JObject)obj)["rowspan"].ToString() + "' ";
                        }
                        if (((JObject)obj)["colspan"] != null && !string.IsNullOrEmpty(((JObject)obj)["colspan"].ToString()))
                        {
                            colspan = " colspan='" + ((JObject)obj)["colspan"].ToString() + "' ";

                        }
                        // The trimmed title written here is the same text used for the settings
                        // match.
                        html.Append(string.Format("<th {1}{2}>{0}</th>", colTitle, rowspan, colspan));
                    }
                    rowCount += 1;
                    html.Append("</tr>");
                }
                #endregion

                #region 表身
                //标准单据显示设置
                SysCommonModel sysModel = _sysParameterService.GetSysCommonModel();
                // Print formats dates with these fixed patterns. Numeric precision comes from
                // sysModel, read directly through GetFormatterDecimal rather than as Excel styles.
                string fullDateFormat = "yyyy-MM-dd";
                string fullDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string fullDateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                string onlyTimeFormat = "HH:mm:ss";
                string monthFormat = "yyyy-MM";

                int index = 1;
                string htmlValue = "";
                for (int i = 0; i < loopObj1.Count; i++)
                {
                    html.Append("<tr>");

                    html.Append(string.Format("<td>{0}</td>", index.ToString()));

                    foreach (string Key in columnIndex.Keys)
                    {
                        htmlValue = "";

                        htmlValue = ((JObject)loopObj1[i])[Key] == null ? "" : ((JObject)loopObj1[i])[Key].ToString();


                        //数字格式处理
                        if (columnIndex[Key].formatter == "utils.formatPrice")
                        {
                            // Numbers become formatted text here: price "1234.5" with
                            // store_pricebit 2 prints as 1,234.50 under a culture that uses comma
                            // grouping.
                            htmlValue = GetFormatterDecimal(htmlValue, sysModel.store_pricebit);
                        }
                        else if (columnIndex[Key].formatter == "utils.formatQty")
                        {
                            htmlValue = GetFormatterDecimal(htmlValue, sysModel.store_numbit);
                        }
                        else if (columnIndex[Key].formatter == "utils.formatAmount")
                        {
                            htmlValue = GetFormatterDecimal(htmlValue, sysModel.store_amtbit);
                        }
                        else if (columnIndex[Key].formatter == "utils.formatRatio")
                        {
                            // Ratios use the quantity precision and get a percent sign after
                            // formatting; "12.3456" with store_numbit 2 gives 12.35%.
                            htmlValue = string.IsNullOrWhiteSpace(htmlValue) ? "" : GetFormatterDecimal(htmlValue, sysModel.store_numbit) + "%";
                        }
                        else if (columnIndex[Key].formatter == "utils.formatDate")
                        {
                            DateTime strDate;
                            // Unparseable dates print as empty cells.
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(fullDateFormat) : "";
                        }
                        else if (columnIndex[Key].formatter == "utils.formatTime")
                        {
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(fullDateTimeFormat) : "";
                        }
                        else if (columnIndex[Key].formatter == "utils.formatTimeSimp")
                        {
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(fullDateTimeSimpFormat) : "";
                        }
                        else if (columnIndex[Key].formatter == "utils.formatOnlyTime")
                        {
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(onlyTimeFormat) : "";
                        }
                        else if (columnIndex[Key].formatter == "utils.formatMonth")
                        {
                            DateTime strDate;
                            htmlValue = DateTime.TryParse(htmlValue, out strDate) ? strDate.ToString(monthFormat) : "";
                        }
                        else if (!string.IsNullOrEmpty(columnIndex[Key].formatter) && columnIndex[Key].formatter.IndexOf("yyyy-MM") > -1)
                        {
                            // A custom formatter containing yyyy-MM anywhere is treated as a date
                            // pattern. Other custom formatters leave the value untouched when
                            // printing.
                            DateTime? strDate1 = htmlValue.TryDateTime();
                            if (strDate1.HasValue)
                            {
                                DateTime strDate = Convert.ToDateTime(strDate1);
                                htmlValue = strDate.ToString(columnIndex[Key].formatter);
                            }
                        }

                        // Alignment is carried as inline text-align, and values are HTML-encoded.
                        html.Append(string.Format("<td style='text-align:{0};'>{1}</td>", columnIndex[Key].align, HttpUtility.HtmlEncode(htmlValue)));
                    }
                    html.Append("</tr>");
                    index++;

                }

                //表尾
                if (loopObj2 != null)
                {
                    // Footer rows carry the FooterTR class for styling and start with an empty
                    // serial cell.
                    foreach (JToken row in loopObj2)
                    {
                        html.Append("<tr class='FooterTR'>");
                        html.Append(string.Format("<td></td>"));

                        foreach (string Key in columnIndex.Keys)
                        {
                            htmlValue = "";

                            // A cell containing 合计 matches the empty first branch below and is
                            // kept as written. Other cells get the same numeric and yyyy-MM
                            // handling as the body.
                            htmlValue = ((JObject)row)[Key] == null ? "" : ((JObject)row)[Key].ToString();

                            //数字格式处理
                            if (htmlValue.IndexOf("合计") > -1)
                            {
                            }
                            else if (columnIndex[Key].formatter == "utils.formatPrice")
                            {
                                htmlValue = GetFormatterDecimal(htmlValue, sysModel.store_pricebit);
                            }
                            else if (columnIndex[Key].formatter == "utils.formatQty")
                            {
                                htmlValue = GetFormatterDecimal(htmlValue, sysModel.store_numbit);
                            }
                            else if (columnIndex[Key].formatter == "utils.formatAmount")
                            {
                                htmlValue = GetFormatterDecimal(htmlValue, sysModel.store_amtbit);
                            }
                            else if (columnIndex[Key].formatter == "utils.formatRatio")
                            {
                                htmlValue = string.IsNullOrWhiteSpace(htmlValue) ? "" : GetFormatterDecimal(htmlValue, sysModel.store_numbit) + "%";
                            }
                            else if (!string.IsNullOrEmpty(columnIndex[Key].formatter) && columnIndex[Key].formatter.IndexOf("yyyy-MM") > -1)
                            {
                                DateTime? strDate1 = htmlValue.TryDateTime();
                                if (strDate1.HasValue)
                                {
                                    htmlValue = Convert.ToDateTime(strDate1).ToString(columnIndex[Key].formatter);
                                }
                            }

                            html.Append(string.Format("<td style='text-align:{0};'>{1}</td>", columnIndex[Key].align, HttpUtility.HtmlEncode(htmlValue)));
                        }

                        html.Append("</tr>");
                        index++;
                    }
                }
                #endregion

                string MyPrintTitle = string.Empty;
                MyPrintTitle = rptModel.PrintTitle;
                // ShowTitle replaces PrintTitle as the displayed title unless it is blank or the
                // literal string "undefind".
                if (!string.IsNullOrWhiteSpace(rptModel.ShowTitle) && rptModel.ShowTitle != "undefind")
                {
                    MyPrintTitle = rptModel.ShowTitle;
                }

                web.Data = new { rpttitle = MyPrintTitle, rpthtml = html.ToString() };


            }
            catch (Exception ex)
            {
                // Any exception during rendering, such as an address with too few segments,
                // becomes Success false with the exception message appended.
                web.Success = false;
                web.Message = string.Format("未知错误，显示打印数据失败！原因：" + ex.Message);
            }



            return web.ToJson();
        }

        /// <summary>
        /// Returns the current user's saved column settings for a report, using the OperId from the
        /// request context. A failed lookup is logged and an empty list is returned, so printing
        /// goes ahead without per-user settings.
        /// </summary>
        private IList<SheetDetailInfoModel> GetColSettingList(string reportName)
        {

            string OperId = EVMETORContext.Current.CurrentUser.OperId;

            IList<SheetDetailInfoModel> MyList = new List<SheetDetailInfoModel>();
            try
            {
                MyList = _columnSettingService.GetColSettingList(reportName, OperId);
            }
            catch (Exception ex)
            {
                Logger.Error("获得打印列设置信息错误", ex);
            }
            return MyList;
        }

        #endregion

        /// <summary>
        /// Responds with the string form of a newly built WebResponseModel with default values; no
        /// request data is read.
        /// </summary>
        public ContentResult GetPermissionState()
        {
            WebResponseModel web = new WebResponseModel();
            string result = web.ToString();
            return new ContentResult()
            {
                Content = result
            };
        }





        /// <summary>
        /// 格式化数值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bit"></param>
        /// <returns></returns>
        private string GetFormatterDecimal(string value, int bit)
        {
            // Formats a numeric string with the standard N format, which groups digits and fixes
            // bit decimals under the current culture; "1234.5" with bit 3 gives 1,234.500 where
            // comma grouping applies. Blank input gives an empty string. Text that
            // Convert.ToDecimal cannot parse is returned unchanged.
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            string nvalues;
            try
            {
                nvalues = Convert.ToDecimal(value).ToString(string.Format("N{0}", bit));
            }
            catch
            {
                nvalues = value;
            }

            return nvalues;
        }
    }

}
