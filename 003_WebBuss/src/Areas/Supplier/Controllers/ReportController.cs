/*
 * Turns a client grid's JSON column layout plus a report query address into either a downloadable
 * HTML table that Excel can open, or an HTML fragment for printing. The export action and the
 * print reader both split the address into three segments and pass them to GetReportData, which
 * finds a service type and method by reflection and runs it with a single page large enough for
 * every row. Both then walk the header rows to build a field-to-column map that sets cell order,
 * alignment and formatting. Printing takes two calls: SaveReportPrintCache stores the request in
 * session under a generated key, and GetReportPrintCache later rebuilds the table from it.
 */
using AlvaTo;
using AlvaTo.Exporter;
using AlvaTo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Web.Mvc;
using AlvaTo.Common;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Report;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier.Sys;
using MimeLio;
using AlvaTo.Utils;

namespace WebBuss.Areas.Supplier.Controllers
{
    [EVMETORAuthorize]
    public class ReportController : Controller
    {
        // GET: /Supplier/Report/
        private ISysParameterService _sysParameterService;
        /// <summary>
        /// Read only by GetColSettingList, whose per-user column settings decide which columns the
        /// print view keeps.
        /// </summary>
        private ISColumnSettingService _columnSettingService;
        /// <summary>
        /// Both services come in through the constructor; the parameter service supplies the
        /// decimal-place settings used by export and print.
        /// </summary>
        public ReportController(ISysParameterService sysParameterService, ISColumnSettingService columnSettingService)
        {
            this._sysParameterService = sysParameterService;
            this._columnSettingService = columnSettingService;
        }
        /// <summary>
        /// Returns the default view for this action with no model.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Also returns its default view with no model; the data for the grid is produced by the
        /// other actions.
        /// </summary>
        public ActionResult CommonReportList()
        {
            return View();
        }
         
        /// <summary>
        /// Expects form fields GridTitle, GridColumns (a JSON array of header rows, each an array
        /// of column objects), QueryAddress and Filter (JSON condition rules). Returns EmptyResult
        /// when GetReportData finds no matching service or method; otherwise returns an HTML table
        /// served as an .xls download.
        /// </summary>
        public ActionResult ExportExcel(FormCollection form)
        {
            string exportType = string.Empty;
            exportType = "2";
            if (exportType == "2")
            {
                string GridTitle = form["GridTitle"];
                string GridColumns = form["GridColumns"];
                string QueryAddress = form["QueryAddress"];
                string Filter = form["Filter"];
                // RemoveEmptyEntries drops the empty piece before a leading slash, so
                // "/Stock/Inventory/GetReport" gives ["Stock","Inventory","GetReport"]. An address
                // with fewer than three segments throws IndexOutOfRangeException when the array is
                // indexed.
                string[] paras = QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                var result = GetReportData(paras[0], paras[1], paras[2], Filter);


                var columns = (JArray)JsonConvert.DeserializeObject(GridColumns);
                if (result == null)
                {
                    return new EmptyResult();
                }


                // Rows and footer are serialized and parsed back as JArrays so that each cell can
                // be read by field name, as row[key], whatever model type the service returned.
                var rows = (JArray)JsonConvert.DeserializeObject(result.rows.ToJson());
                var footer = (JArray)JsonConvert.DeserializeObject(result.footer.ToJson());


                // The title comes first and the date second, despite the placeholder order:
                // GridTitle "Sales" gives "Sales_" plus the eight-digit yyyyMMdd date plus ".xls".
                // An empty title becomes "ReportExcel".
                string fileName = string.Format("{1}_{0}.xls", DateTime.Now.ToString("yyyyMMdd"), string.IsNullOrEmpty(GridTitle) ? "ReportExcel" : GridTitle);
              


                StringBuilder sb = new StringBuilder("");
                sb.Append("<table border='1' cellspacing='0' cellpadding='0'>");
                   

                // Each bit setting of 3 or 4 widens its format to that many decimals; any other
                // value, or a null model, keeps the two-decimal defaults. store_numbit drives both
                // the quantity and the ratio formats, so numbit 4 gives "#,##0.0000" and
                // "#0.0000%".
                var syscommonmodel = _sysParameterService.GetSysCommonModel();

                // These strings are Excel number-format patterns written into cell styles. The
                // date patterns below are .NET formats used to rewrite values before output.
                string PriceNumberformat = "#,##0.00";
                string QtyNumberformat = "#,##0.00";
                string AmtNumberformat = "#,##0.00";
                string RatiotNumberformat = "#0.00%";
                string datetimeformat = "yyyy-MM-dd";
                string datetimeformatwithtime = "yyyy-MM-dd HH:mm:ss";
                string datetimeformatwithtimesimp = "yyyy-MM-dd HH:mm";
                string timeFormat = "HH:mm:ss";
                string monthPickFormat = "yyyy-MM";
                if (syscommonmodel != null)
                {
                    if (syscommonmodel.store_amtbit == 3)
                    {
                        AmtNumberformat = "#,##0.000";
                    }
                    if (syscommonmodel.store_amtbit == 4)
                    {
                        AmtNumberformat = "#,##0.0000";
                    }

                    if (syscommonmodel.store_pricebit == 3)
                    {
                        PriceNumberformat = "#,##0.000";
                    }
                    if (syscommonmodel.store_pricebit == 4)
                    {
                        PriceNumberformat = "#,##0.0000";
                    }

                    if (syscommonmodel.store_numbit == 3)
                    {
                        RatiotNumberformat = "#0.000%";
                        QtyNumberformat = "#,##0.000";
                    }
                    if (syscommonmodel.store_numbit == 4)
                    {
                        RatiotNumberformat = "#0.0000%";
                        QtyNumberformat = "#,##0.0000";
                    }
                }

                
                string formatter = "";
                string align = "left";
                string rowspan = "";
                string colspan = "";

                bool exportVarChar = false;
                int rowNum = 0;
                int colNum = 0;

                // After this loop lastcol is the final header row, which holds the leaf columns
                // that a spanning group header in the first row expands into.
                JToken lastcol = null;
                foreach (JToken coilmns_item in columns)
                {
                    lastcol = coilmns_item;
                }

                // Filled only while the first header row is processed. The body and footer loops
                // walk its Keys to emit cells, so the order of its keys sets the order of data
                // columns.
                Dictionary<string, Column> colBindNameList = new Dictionary<string, Column>();
                foreach (JToken coilmns_item in columns)
                {
                    // Each JSON header row becomes one bold, centered table row.
                    sb.Append("<tr style='font-size:14px;text-align:center; font-weight:bold;'>");

                    if (rowNum == 0)
                    {
                        // The first header row opens with a row-number column spanning all header
                        // rows, so a two-row header gives rowspan=2.
                        sb.Append(@"<th rowspan=" + Enumerable.Count(columns) + @">序号</th>");
                    }

                    foreach (JToken column in (JArray)coilmns_item)
                    {
                        formatter = "";
                        align = "left";
                        rowspan = "";
                        colspan = "";
                        exportVarChar = false;
                        // A column whose hidden value reads "true" in any letter case gets no
                        // header cell and no binding, so its data is left out of the export.
                        if (column["hidden"] == null || !(column["hidden"].ToString().ToUpper() == "TRUE"))//是否隐藏,有隐藏则不导出
                        {
                            if (column["align"] != null)
                            {
                                if (column["align"].ToString().Trim().ToLower() == "right")
                                {
                                    align = "right";
                                }
                                else if (column["align"].ToString().Trim().ToLower() == "center")
                                {
                                    align = "center";
                                }
                            }

                            if (column["formatter"] != null)
                            {
                                formatter = column["formatter"].ToString();
                            }

                            if (column["exportVarChar"] != null)
                            {
                                // When set, the column's cells are later styled as text so that
                                // Excel keeps values such as codes exactly as sent.
                                exportVarChar = (column["exportVarChar"].ToString().ToLower() == "true" ? true : false);
                            }


                            //添加绑定项
                            if (rowNum == 0)
                            {
                                // A first-row column with a new, non-empty field is bound
                                // directly. A group header with no field, or a repeated field, is
                                // expanded into the leaf columns below it. Example: first row
                                // [A(field a, rowspan 2), G(colspan 2)], last row [b, c]: a is
                                // bound, then G binds b and c, and colNum moves from 0 to 2.
                                if (column["field"] != null && !string.IsNullOrEmpty(column["field"].ToString()) && !colBindNameList.ContainsKey(column["field"].ToString()))
                                {
                                    colBindNameList.Add(column["field"].ToString(), new Column { align = align, formatter = formatter, exportVarChar = exportVarChar });
                                }
                                else//如果是被父列覆盖的，需要特殊处理
                                {
                                    int colspanValue = 0;
                                    // colNum counts only leaf positions consumed by group headers,
                                    // so it points to the right place in the last row when every
                                    // directly bound first-row column spans all header rows. With
                                    // a single header row, lastcol is that same row.
                                    colBindNameList = GetReportHeadChildList(colNum, out colspanValue, colBindNameList, lastcol, column);//获取父列的所有子列
                                    colNum += colspanValue;
                                }
                            }


                            if (column["rowspan"] != null && !string.IsNullOrEmpty(column["rowspan"].ToString()))
                            {
                                // The rowspan and colspan values are copied as given into the th
                                // attributes.
                                rowspan = " rowspan='" + column["rowspan"] + "' ";
                            }

                            if (column["colspan"] != null && !string.IsNullOrEmpty(column["colspan"].ToString()))
                            {
                                colspan = " colspan='" + column["colspan"] + "' ";
                            }


                            // Every visible column needs a title; without one, ToString on the
                            // null token throws.
                            sb.Append(string.Format("<th {1}{2}>{0}</th>", column["title"].ToString(), rowspan, colspan));
                        }
                    }
                    rowNum++;
                    sb.Append("</tr>");
                }

                string value = "";
                int newCurrentIndex = 1;
                string compare = "";
                DateTime tempdate = DateTime.Now;
                foreach (JToken row in rows)
                {
                    sb.Append("<tr>");
                    // The row number starts at 1 and goes up once per data row.
                    sb.Append(string.Format("<td align='center'>{0}</td>", newCurrentIndex.ToString()));
                    foreach (string key in colBindNameList.Keys)
                    {
                        compare = "";
                        // A field missing from the row gives an empty cell rather than an error.
                        value = row[key] == null ? "" : row[key].ToString();

                        // The chain applies only the first match. Known numeric formatter names
                        // map to the Excel formats chosen above. The date formatter names reparse
                        // the value, reformat it, and mark the cell as text ("@") so that Excel
                        // shows the string as written. A value that cannot be parsed as a date
                        // becomes empty.
                        if (colBindNameList[key].formatter == "utils.formatPrice")
                        {
                            compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceNumberformat);
                        }
                        else if (colBindNameList[key].formatter == "utils.formatQty")
                        {
                            compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", QtyNumberformat);
                        }
                        else if (colBindNameList[key].formatter == "utils.formatAmount")
                        {
                            compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", AmtNumberformat);
                        }
                        else if (colBindNameList[key].formatter == "utils.formatRatio")
                        {
                            // The raw value gets a literal percent sign, so "12.5" is written as
                            // "12.5%" under the ratio format. Blank values stay empty.
                            value = string.IsNullOrWhiteSpace(value) ? "" : (value + "%");
                            compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", RatiotNumberformat);
                        }
                        else if (colBindNameList[key].formatter == "utils.formatDate")
                        {
                            compare = string.Format("style='mso-number-format:\"@\"'");
                            value = DateTime.TryParse(value, out tempdate) ? tempdate.ToString(datetimeformat) : "";
                        }

                        else if (colBindNameList[key].formatter == "utils.formatTime")
                        {
                            compare = string.Format("style='mso-number-format:\"@\"'");
                            value = DateTime.TryParse(value, out tempdate) ? tempdate.ToString(datetimeformatwithtime) : "";
                        }

                        else if (colBindNameList[key].formatter == "utils.formatTimeSimp")
                        {
                            compare = string.Format("style='mso-number-format:\"@\"'");
                            value = DateTime.TryParse(value, out tempdate) ? tempdate.ToString(datetimeformatwithtimesimp) : "";
                        }
                        else if (colBindNameList[key].formatter == "utils.formatOnlyTime")
                        {
                            compare = string.Format("style='mso-number-format:\"@\"'");

                            value = DateTime.TryParse(value, out tempdate) ? tempdate.ToString(timeFormat) : "";
                        }
                        else if (colBindNameList[key].formatter == "utils.formatMonth")
                        {
                            compare = string.Format("style='mso-number-format:\"@\"'");
                            value = DateTime.TryParse(value, out tempdate) ? tempdate.ToString(monthPickFormat) : "";
                        }
                        else if (!string.IsNullOrEmpty(colBindNameList[key].formatter))
                        {
                            // Any other formatter string is used as the Excel number format
                            // itself. If it starts with "yyyy-MM", it is instead treated as a .NET
                            // date pattern: the value is reformatted with it and the cell is
                            // marked as text. The value stays unchanged when TryDateTime cannot
                            // parse it.
                            compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", colBindNameList[key].formatter);
                            if (colBindNameList[key].formatter.StartsWith("yyyy-MM"))
                            {
                                compare = string.Format("style='mso-number-format:\"@\"'");
                                DateTime? times = value.TryDateTime();
                                if (times != null)
                                {
                                    DateTime time = Convert.ToDateTime(times);
                                    value = time.ToString(colBindNameList[key].formatter);
                                }
                            }

                        }
                        else if (colBindNameList[key].exportVarChar)
                        {
                            // Reached only when the column has no formatter, because the formatter
                            // branches above come first.
                            compare = string.Format("style='mso-number-format:\"@\"'");
                        }
                        else if (value.StartsWith("0") && !value.StartsWith("0.") && value != "0" && !value.Contains("-"))//正数开头为0
                        {
                            // Unformatted values such as "00123" are kept as text so that Excel
                            // keeps the leading zeros. "0", decimals like "0.5", and anything
                            // containing '-' (such as negatives or dates) are left as ordinary
                            // cells.
                            compare = string.Format("style='mso-number-format:\"@\"'");
                        }
                        // Every value is HTML-encoded before it goes into the cell, and the
                        // alignment comes from the binding made in the header pass.
                        sb.Append(string.Format("<td align='{0}' {2}>{1}</td>", colBindNameList[key].align, System.Web.HttpUtility.HtmlEncode(value), compare));
                    }
                    sb.Append("</tr>");
                    newCurrentIndex++;
                }

                value = "";
                if (footer != null)
                {
                    foreach (JToken row in footer)
                    {
                        sb.Append("<tr>");
                        // Footer rows start with an empty row-number cell; the format argument is
                        // not used by this pattern.
                        sb.Append(string.Format("<td></td>", newCurrentIndex.ToString()));
                        foreach (string key in colBindNameList.Keys)
                        {
                            compare = "";
                            value = row[key] == null ? "" : row[key].ToString();
                            // A footer cell whose text contains 合计 ("total") is written with no
                            // number style. Unlike the body, this chain has no named date branches
                            // and no exportVarChar check, so those formatter names fall into the
                            // generic branch below.
                            if (value.IndexOf("合计") > -1)
                            {
                                compare = "";
                            }
                            else if (colBindNameList[key].formatter == "utils.formatPrice")
                            {
                                compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceNumberformat);

                            }
                            else if (colBindNameList[key].formatter == "utils.formatQty")
                            {
                                compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", QtyNumberformat);

                            }
                            else if (colBindNameList[key].formatter == "utils.formatAmount")
                            {
                                compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", AmtNumberformat);
                            }
                            else if (colBindNameList[key].formatter == "utils.formatRatio")
                            {
                                value = string.IsNullOrWhiteSpace(value) ? "" : (value + "%");
                                compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", RatiotNumberformat);
                            }
                            else if (!string.IsNullOrEmpty(colBindNameList[key].formatter))
                            {
                                compare = string.Format("style='vnd.ms-excel.numberformat: {0}'", colBindNameList[key].formatter);
                                if (colBindNameList[key].formatter.StartsWith("yyyy-MM"))
                                {
                                    compare = string.Format("style='mso-number-format:\"@\"'");
                                    DateTime? times = value.TryDateTime();
                                    if (times != null)
                                    {
                                        value = Convert.ToDateTime(times).ToString(colBindNameList[key].formatter);
                                    }
                                }
                            }
                            else if (value.StartsWith("0") && !value.StartsWith("0.") && value != "0" && !value.Contains("-"))//正数开头为0
                            {
                                compare = string.Format("style='mso-number-format:\"@\"'");
                            }
                            sb.Append(string.Format("<td align='{0}' {2}>{1}</td>", colBindNameList[key].align, System.Web.HttpUtility.HtmlEncode(value), compare));
                        }
                        sb.Append("</tr>");
                        newCurrentIndex++;
                    }

                }
                sb.Append("</table>");

                // The UTF-8 meta tag makes the spreadsheet program decode the Chinese header text
                // correctly when it opens the HTML.
                string html = string.Format(@"<html><head><meta http-equiv=Content-Type content=""text/html; charset=utf-8""></head><body>{0}</body></html>", sb);
                // The HTML is sent as UTF-8 bytes with the Excel MIME type and the computed file
                // name, so the browser downloads it as an .xls file.
                return File(System.Text.Encoding.UTF8.GetBytes(html), "application/vnd.ms-excel", fileName);
            }
            else
            {
                return new EmptyResult();
            }
        }

        /// <summary>
        /// Binds the leaf columns that a spanning header covers: the entries of LastHeadRow at
        /// positions CurrentColNum up to CurrentColNum+colspan-1. Leaves with no field, or with a
        /// field already bound, are skipped. The colspan found is returned through colspanValue so
        /// the caller can move its position forward.
        /// </summary>
        private static Dictionary<string, Column> GetReportHeadChildList(int CurrentColNum, out int colspanValue, Dictionary<string, Column> HeadBindNameList, JToken LastHeadRow, JToken column)
        {
            // This is the same dictionary instance as the argument, so the additions are seen by
            // the caller whether or not it uses the return value.
            Dictionary<string, Column> resultlist = HeadBindNameList;
            colspanValue = 0;
            int colspan = 0;
            string colspanStr = "";
            if (column["colspan"] != null && !string.IsNullOrEmpty(column["colspan"].ToString()))
            {
                colspanStr = column["colspan"].ToString();
            }
            // A missing or non-numeric colspan parses as 0, which returns at once with
            // colspanValue 0, so the caller's position does not move.
            int.TryParse(colspanStr, out colspan);
            colspanValue = colspan;
            if (colspan == 0)
            {
                return resultlist;
            }
            int currentColNum = 0;

            string formatter = "";
            string align = "";
            foreach (JToken coilmns_item in LastHeadRow)
            {
                // Example: CurrentColNum 2 and colspan 3 bind positions 2, 3 and 4. The position
                // counts every leaf, hidden ones included, and leaves bound here carry no
                // exportVarChar flag.
                if (currentColNum >= CurrentColNum && currentColNum < (CurrentColNum + colspan))
                {
                    formatter = ""; align = "left";
                    if (coilmns_item["align"] != null)
                    {
                        if (coilmns_item["align"].ToString().Trim().ToLower() == "right")
                        {
                            align = "right";
                        }
                        else if (coilmns_item["align"].ToString().Trim().ToLower() == "center")
                        {
                            align = "center";
                        }
                    }

                    if (coilmns_item["formatter"] != null)
                    {
                        formatter = coilmns_item["formatter"].ToString();
                    }

                    if (coilmns_item["field"] != null && !string.IsNullOrEmpty(coilmns_item["field"].ToString()) && !HeadBindNameList.ContainsKey(coilmns_item["field"].ToString()))
                    {
                        HeadBindNameList.Add(coilmns_item["field"].ToString(), new Column { align = align, formatter = formatter });
                    }
                }
                currentColNum++;
            }


            return resultlist;
        }

        /// <summary>
        /// Builds a type name from the first two address segments, such as view "Stock" and
        /// controller "Inventory" giving "...Supplier.Stock.InventoryService" in the service
        /// assembly. The lookup ignores case and returns null instead of throwing when the type is
        /// not found. The type is then accepted only if it is a concrete class inside the supplier
        /// namespace prefix.
        /// </summary>
        private ReportResponseModel GetReportData(string view, string controller, string method, string filter)
        {
            Type t = Type.GetType(string.Format("MimeLio.Supplier.{0}.{1}Service,MimeLio", view, controller), false, true);
            if (t != null && t.IsClass && !t.IsAbstract && t.Namespace != null && t.Namespace.StartsWith("MimeLio.Supplier.", StringComparison.Ordinal))
            {
                // The method must be public, instance or static, and take exactly one
                // ReportQueryModel. A missing method, or one whose return type is not a
                // ReportResponseModel, gives null, which callers treat as no data.
                MethodInfo methodInfo = t.GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static, null, new Type[] { typeof(ReportQueryModel) }, null);
                if (methodInfo == null || !typeof(ReportResponseModel).IsAssignableFrom(methodInfo.ReturnType))
                {
                    return null;
                }
                object[] parameters = new object[]
                {
                    new ReportQueryModel()
                    {
                        // Page 1 with int.MaxValue as the page size asks the service for every
                        // matching row in one call, so export and print cover the whole result,
                        // not just the grid page on screen.
                        Rules=GetCondictionRules(filter),
                        PageIndex=1,
                        PageSize=int.MaxValue
                    }
                };
                // The instance comes from the container by the class's first interface in the
                // supplier interface namespace, so the service's own dependencies are resolved.
                // First throws if the class implements no such interface.
                Object obj = EVMETORContext.Current.Container.Get(t.GetInterfaces().First(i => i.Namespace.StartsWith("AlvaTo.Supplier.", StringComparison.Ordinal)));
                // Exceptions thrown inside the report method reach the caller wrapped in
                // TargetInvocationException from Invoke.
                ReportResponseModel gridModel = (ReportResponseModel)methodInfo.Invoke(obj, parameters);
                return gridModel;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// A null or empty filter gives null rules. Otherwise the JSON must be an array of
        /// condition rules; null-valued properties are skipped and keep their default values.
        /// </summary>
        public IList<EVMETOR.Core.Data.CondictionRule> GetCondictionRules(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            var filterList = JsonConvert.DeserializeObject<IList<EVMETOR.Core.Data.CondictionRule>>(filter, settings);
            return filterList;
        }


        #region 报表打印


        /// <summary>
        /// 保存报表打印数据到后台缓存
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string SaveReportPrintCache(ReportRequestModel requestParas)
        {
            // Starts as a success carrying an empty key; callers read the key from Data.
            WebResponseModel result = new WebResponseModel()
            {
                Success = true,
                Data = "",
                Message = ""
            };

            // Old entries are purged on each save, so the session does not build up print
            // requests.
            ClearTimeOutReportPrintCache();

            // The key is the prefix plus a hash code of a new GUID, an int that may be negative,
            // for example "PrintReportCH_-1234". CreateDate records when the entry was made, which
            // the purge uses to age it.
            BaseReportModel paras = new BaseReportModel()
            {
                Key = string.Format("PrintReportCH_{0}", Guid.NewGuid().GetHashCode().ToString()),
                CreateDate = DateTime.Now,
                PrintTitle = requestParas.PrintTitle,
                ShowTitle = requestParas.ShowTitle,
                GridColumns = requestParas.GridColumns,
                QueryAddress = requestParas.QueryAddress,
                Filter = requestParas.Filter
            };

            // Session storage ties the entry to the current user's session, so only requests in
            // that same session can find it with the key.
            Session.Add(paras.Key, paras);

            result.Data = paras.Key;
            // Returned as a JSON string through Utility.ToJson, not as an ActionResult.
            return Utility.ToJson(result);
        }


        /// <summary>
        /// 超时清理表头+报表打印后台缓存,超时限制(2小时)
        /// </summary>
        public void ClearTimeOutReportPrintCache()
        {
            // Removes every session entry with the print prefix that is null, older than two
            // hours, or not readable as a BaseReportModel. Keys are collected first and removed
            // after the loop, so the session's key collection is not changed while it is being
            // enumerated.
            List<string> _clearKeys = new List<string>();
            foreach (string keyItem in Session.Keys)
            {
                if (keyItem.StartsWith("PrintReportCH_"))
                {
                    try
                    {
                        if (Session[keyItem] == null)
                        {
                            _clearKeys.Add(keyItem);
                        }

                        BaseReportModel tempSession = (Session[keyItem] as BaseReportModel);
                        // Example: an entry created 2h05m ago is earlier than now minus two hours
                        // and is removed; one created 1h59m ago stays.
                        if (tempSession.CreateDate < DateTime.Now.AddHours(-2))
                        {
                            _clearKeys.Add(keyItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading or checking an entry is logged, and the entry is
                        // queued for removal.
                        Logger.Error(ex, "");
                        _clearKeys.Add(keyItem);
                    }
                }
            }

            // One key can be queued by more than one branch in the same pass, so duplicates are
            // dropped before removal.
            _clearKeys = _clearKeys.Distinct().ToList();
            foreach (string clearKeyItem in _clearKeys)
            {
                Session.Remove(clearKeyItem);
            }
        }




        /// <summary>
        /// Rebuilds the print table for a key from SaveReportPrintCache and returns JSON. On
        /// success, Data holds the display title and the HTML rows; on failure, Success is false
        /// and Message says why.
        /// </summary>
        public string GetReportPrintCache(string Key)
        {
            WebResponseModel result = new WebResponseModel()
            {
                Success = true,
                Data = new List<BaseReportModel>(),
                Message = ""
            };

            // A blank key, or one whose entry has expired or been purged, gets the message
            // 打印数据超时或丢失 ("print data timed out or lost").
            if (string.IsNullOrWhiteSpace(Key) || Session[Key.Trim()] == null)
            {
                result.Success = false;
                result.Message = "打印数据超时或丢失。";
                return Utility.ToJson(result);
            }
            Key = Key.Trim();

            try
            {

                BaseReportModel paras = (Session[Key] as BaseReportModel);

                // Saved column settings are looked up by the print title for the current user. If
                // any exist, they decide which columns print; if none exist, only the grid's
                // hidden flags count.
                IList<SheetDetailInfoModel> colSetList = GetColSettingList(paras.PrintTitle);
                bool isNewUse = colSetList.Count() == 0 ? false : true;


                var columns = (JArray)JsonConvert.DeserializeObject(paras.GridColumns);


                string[] args = paras.QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                // Runs the full query again with the stored address and filter, so the printout
                // shows current data, not a snapshot taken when the request was saved.
                var resultModel = GetReportData(args[0], args[1], args[2], paras.Filter);

                if (resultModel == null)
                {
                    result.Success = false;
                    result.Message = "打印数据超时或丢失。";
                    return Utility.ToJson(result);
                }

                var rows = (JArray)JsonConvert.DeserializeObject(resultModel.rows.ToJson());
                var footer = (JArray)JsonConvert.DeserializeObject(resultModel.footer.ToJson());


                StringBuilder sb = new StringBuilder();
                Dictionary<string, Column> colBindNameList = new Dictionary<string, Column>();


                string formatter = "";
                string align = "left";
                string rowspan = "";
                string colspan = "";
                string colTitle = string.Empty;
                int rowNum = 0;
                int colNum = 0;

                JToken lastcol = null;
                foreach (JToken coilmns_item in columns)
                {
                    lastcol = coilmns_item;
                }

                foreach (JToken coilmns_item in columns)
                {
                    sb.Append("<tr>");

                    if (rowNum == 0)
                    {
                        // As in the export, the row-number column spans every header row.
                        sb.Append(@"<th rowspan=" + Enumerable.Count(columns) + @">序号</th>");
                    }

                    foreach (JToken header in coilmns_item)
                    {
                        formatter = "";
                        align = "left";
                        rowspan = "";
                        colspan = "";

                        colTitle = header["title"].ToString().Trim();

                        // Column visibility for print. With no saved settings, a column whose
                        // hidden value is exactly "True" is dropped and the rest are kept. With
                        // saved settings, a column matched by title prints only if IsPrint is set;
                        // a hidden column with no match is dropped; a visible column with no match
                        // is kept.
                        if (header["hidden"] != null && header["hidden"].ToString() == "True")
                        {
                            if (isNewUse)
                            {
                                if (colSetList.Count(p => p.Headname == colTitle) > 0)
                                {
                                    if (!colSetList.Where(p => p.Headname == colTitle).First().IsPrint)
                                        continue;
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
                        else
                        {
                            if (isNewUse)
                            {
                                if (colSetList.Count(p => p.Headname == colTitle) > 0)
                                {
                                    if (!colSetList.Where(p => p.Headname == colTitle).First().IsPrint)
                                        continue;
                                }
                            }
                        }

                        if (header["align"] != null)
                        {
                            if (header["align"].ToString().Trim().ToLower() == "right")
                            {
                                align = "right";
                            }
                            else if (header["align"].ToString().Trim().ToLower() == "center")
                            {
                                align = "center";
                            }
                        }

                        if (header["formatter"] != null)
                        {
                            formatter = header["formatter"].ToString();
                        }


                        //添加绑定项
                        if (rowNum == 0)
                        {
                            if (header["field"] != null && !string.IsNullOrEmpty(header["field"].ToString()) && !colBindNameList.ContainsKey(header["field"].ToString()))
                            {
                                colBindNameList.Add(header["field"].ToString(), new Column { align = align, formatter = formatter });
                            }
                            else//如果是被父列覆盖的，需要特殊处理
                            {
                                // Group headers are expanded into their leaf columns only when the
                                // grid has more than one header row; with a single row, a column
                                // without a field is shown in the header but bound to no data.
                                if (Enumerable.Count(columns) > 1)
                                {
                                    int colspanValue = 0;
                                    colBindNameList = GetReportHeadChildList(colNum, out colspanValue, colBindNameList, lastcol, header);//获取父列的所有子列
                                    colNum += colspanValue;
                                }
                            }
                        }


                        if (header["rowspan"] != null && !string.IsNullOrEmpty(header["rowspan"].ToString()))
                        {
                            rowspan = " rowspan='" + header["rowspan"] + "' ";
                        }

                        if (header["colspan"] != null && !string.IsNullOrEmpty(header["colspan"].ToString()))
                        {
                            colspan = " colspan='" + header["colspan"] + "' ";
                        }

                        // The trimmed title is written as it is, the same text used to match saved
                        // settings.
                        sb.Append(string.Format("<th {1}{2}>{0}</th>", colTitle, rowspan, colspan));

                    }
                    rowNum++;
                    sb.Append("</tr>");
                }

                int newCurrentIndex = 1;
                string value = "";



                //打印报表数值处理
                SysCommonModel syscommonmodel = _sysParameterService.GetSysCommonModel();

                string datetimeformat = "yyyy-MM-dd";
                string datetimeformatwithtime = "yyyy-MM-dd HH:mm:ss";
                string datetimeformatwithtimesimp = "yyyy-MM-dd HH:mm";
                string timeFormat = "HH:mm:ss";
                string monthPickFormat = "yyyy-MM";
                DateTime temptime = DateTime.Now;

                // Only tr rows are emitted; the fragment has no surrounding table element.
                for (int i = 0; i < rows.Count; i++)
                {
                    sb.Append("<tr>");
                    sb.Append(string.Format("<td>{0}</td>", newCurrentIndex.ToString()));
                    foreach (string key in colBindNameList.Keys)
                    {
                        value = rows[i][key] == null ? "" : rows[i][key].ToString();
                        if (colBindNameList[key].formatter == "utils.formatPrice")
                        {
                            value = GetFormatterDecimal(value, syscommonmodel.store_pricebit);
                        }
                        else if (colBindNameList[key].formatter == "utils.formatQty")
                        {
                            value = GetFormatterDecimal(value, syscommonmodel.store_numbit);
                        }
                        else if (colBindNameList[key].formatter == "utils.formatAmount")
                        {
                            value = GetFormatterDecimal(value, syscommonmodel.store_amtbit);
                        }
                        else if (colBindNameList[key].formatter == "utils.formatRatio")
                        {
                            // Example: "12.5" with store_numbit 2 prints as "12.50%". A blank
                            // value stays empty.
                            value = string.IsNullOrWhiteSpace(value) ? "" : (GetFormatterDecimal(value, syscommonmodel.store_numbit) + "%");
                        }
                        else if (colBindNameList[key].formatter == "utils.formatDate")
                        {
                            value = DateTime.TryParse(value, out temptime) ? temptime.ToString(datetimeformat) : "";
                        }


                        else if (colBindNameList[key].formatter == "utils.formatTime")
                        {
                            value = DateTime.TryParse(value, out temptime) ? temptime.ToString(datetimeformatwithtime) : "";
                        }
                        else if (colBindNameList[key].formatter == "utils.formatTimeSimp")
                        {
                            value = DateTime.TryParse(value, out temptime) ? temptime.ToString(datetimeformatwithtimesimp) : "";
                        }
                        else if (colBindNameList[key].formatter == "utils.formatOnlyTime")
                        {
                            value = DateTime.TryParse(value, out temptime) ? temptime.ToString(timeFormat) : "";
                        }
                        else if (colBindNameList[key].formatter == "utils.formatMonth")
                        {
                            value = DateTime.TryParse(value, out temptime) ? temptime.ToString(monthPickFormat) : "";
                        }
                        else if (!string.IsNullOrEmpty(colBindNameList[key].formatter) && colBindNameList[key].formatter.IndexOf("yyyy-MM") > -1)
                        {
                            DateTime? times = value.TryDateTime();
                            if (times != null)
                            {
                                value = Convert.ToDateTime(times).ToString(colBindNameList[key].formatter);
                            }
                        }

                        // Alignment goes into an inline text-align style, and the value is
                        // HTML-encoded.
                        sb.Append(string.Format("<td style='text-align:{0};'>{1}</td>", colBindNameList[key].align, System.Web.HttpUtility.HtmlEncode(value)));
                    }
                    sb.Append("</tr>");
                    newCurrentIndex++;
                }

                if (footer != null)
                {
                    foreach (JToken footerItem in footer)
                    {
                        // Footer rows carry the FooterTR class so that they can be styled apart
                        // from the body, and they start with an empty row-number cell.
                        sb.Append("<tr class='FooterTR'>");
                        sb.Append(string.Format("<td></td>"));
                        foreach (string key in colBindNameList.Keys)
                        {
                            value = footerItem[key] == null ? "" : footerItem[key].ToString();
                            // Cells containing 合计 ("total") are printed exactly as received.
                            if (value.IndexOf("合计") > -1)
                            {
                            }
                            else if (colBindNameList[key].formatter == "utils.formatPrice")
                            {
                                value = GetFormatterDecimal(value, syscommonmodel.store_pricebit);
                            }
                            else if (colBindNameList[key].formatter == "utils.formatQty")
                            {
                                value = GetFormatterDecimal(value, syscommonmodel.store_numbit);
                            }
                            else if (colBindNameList[key].formatter == "utils.formatAmount")
                            {
                                value = GetFormatterDecimal(value, syscommonmodel.store_amtbit);
                            }
                            else if (colBindNameList[key].formatter == "utils.formatRatio")
                            {
                                value = string.IsNullOrWhiteSpace(value) ? "" : (GetFormatterDecimal(value, syscommonmodel.store_numbit) + "%");
                            }
                            else if (!string.IsNullOrEmpty(colBindNameList[key].formatter) && colBindNameList[key].formatter.IndexOf("yyyy-MM") > -1)
                            {
                                DateTime? times = value.TryDateTime();
                                if (times != null)
                                {
                                    value = Convert.ToDateTime(times).ToString(colBindNameList[key].formatter);
                                }
                            }
                            sb.Append(string.Format("<td style='text-align:{0};'>{1}</td>", colBindNameList[key].align, System.Web.HttpUtility.HtmlEncode(value)));
                        }
                        sb.Append("</tr>");
                        newCurrentIndex++;
                    }

                }
                string showTitle = string.Empty;
                showTitle = paras.PrintTitle;
                // ShowTitle replaces the stored PrintTitle unless it is blank or equals the
                // literal "undefind".
                if (!string.IsNullOrWhiteSpace(paras.ShowTitle) && paras.ShowTitle != "undefind")
                {
                    showTitle = paras.ShowTitle;
                }
                // TABLEHEADTITLE and TABLEHTML are the property names in the JSON that callers
                // read.
                result.Data = new { TABLEHEADTITLE = showTitle, TABLEHTML = sb.ToString() };
            }
            catch (Exception ex)
            {
                // Any exception during the rebuild, including one from the report method, turns
                // into a failed response whose message includes the exception text.
                result.Success = false;
                result.Message = "未知错误，显示打印数据失败！原因：" + ex.Message;
            }
            return Utility.ToJson(result);
        }

        /// <summary>
        /// 获得表头列设置信息
        /// </summary>
        /// <returns></returns>
        private IList<SheetDetailInfoModel> GetColSettingList(string reportName)
        {
            // The settings belong to the signed-in operator, so different users can print
            // different column sets for the same report.
            string userID = EVMETORContext.Current.CurrentUser.OperId;
            IList<SheetDetailInfoModel> list = new List<SheetDetailInfoModel>();
            try
            {
                list = this._columnSettingService.GetColSettingList(reportName, userID);
            }
            catch (Exception ex)
            {
                // On a service failure the error is logged and an empty list is returned, so the
                // print view falls back to the grid's hidden flags.
                Logger.Error("获得打印列设置信息错误", ex);
            }
            return list;
        }
        /// <summary>
        /// 供应商权限开关状态（Supplier/Report）
        /// </summary>
        /// <returns></returns>
        public ContentResult GetPermissionState()
        {
            // The content is whatever ToString gives for a default-constructed WebResponseModel;
            // no permission is checked here.
            return new ContentResult() { Content = (new WebResponseModel()).ToString() };
        }

        /// <summary>
        /// Formats a numeric string with the "N" standard format and bit decimal places, which adds
        /// group separators: "1234.5" with bit 2 gives "1,234.50" under a culture that uses commas
        /// and dots. Blank input returns empty, and text that Convert.ToDecimal cannot parse is
        /// returned unchanged.
        /// </summary>
        private string GetFormatterDecimal(string value, int bit)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            string newValue = string.Empty;
            try
            {
                // Both the parse and the output follow the current culture, so the separators
                // depend on the server's culture settings.
                newValue = Convert.ToDecimal(value).ToString(string.Format(@"N{0}", bit));
            }
            catch
            {
                newValue = value;
            }
            return newValue;
        }
        #endregion
    }
}
