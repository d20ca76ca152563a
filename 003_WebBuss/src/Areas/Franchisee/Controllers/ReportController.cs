/*
 * Turns report query results into two outputs: an Excel download built as an HTML table, and an
 * HTML row fragment for on-screen printing. Both paths read the same JSON grid column definitions.
 * They flatten multi-row headers into one ordered map from field name to Column, call a report
 * service found by reflection from a slash-separated query address, and write one cell per mapped
 * field for each body and footer record. Printing takes two calls. SaveReportPrintCache first
 * stores the request in Session under a generated key, and GetReportPrintCache later reads that
 * key, re-runs the query and applies the operator's per-column print settings. Number precision
 * for both outputs comes from the system parameter service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Reflection;

using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo;
using AlvaTo.Utils;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Report;
using AlvaTo.Models.Sys;
using AlvaTo.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlvaTo.Exporter;
using MimeLio;
using AlvaTo.Supplier.Sys;
using MimeLio.DependencyManagement;

namespace WebBuss.Areas.Franchisee.Controllers
{
    /// <summary>
    /// 报表统计
    /// </summary>
    [EVMETORAuthorize]
    public class ReportController : Controller
    {
        /// <summary>
        /// Supplies the store precision settings (price, quantity and amount decimal places) that
        /// drive both the Excel number formats and the printed decimal formatting.
        /// </summary>
        ISysParameterService _sysParameterService;
        /// <summary>
        /// Used only through GetColSettingList, to load the current operator's print column choices
        /// for a report.
        /// </summary>
        ISColumnSettingService _columnSettingService;
        /// <summary>
        /// Both services are passed in by the dependency container; nothing else sets these fields.
        /// </summary>
        public ReportController(ISysParameterService sysParameterService, ISColumnSettingService columnSettingService)
        {
            this._sysParameterService = sysParameterService;
            this._columnSettingService = columnSettingService;
        }

        //
        // GET: /Franchisee/Report/Index
        /// <summary>
        /// 启动页面
        /// </summary>
        /// <returns>index.cshtml</returns>
        public ActionResult Index()
        {
            return View();
        }
        //
        // GET: /Franchisee/Report/CommonReportList
        /// <summary>
        /// 通用报表
        /// </summary>
        /// <returns>index.cshtml</returns>
        public ActionResult CommonReportList()
        {
            return View();
        }

        #region 导出excel
        [HttpPost]
        public ActionResult ExportExcel(FormCollection form)
        {
            // ExportMode is assigned "2" just below, so the table-building branch is the one that
            // runs.
            string ExportMode = string.Empty;//入库模式
            //入库模式
            ExportMode = "2";
            if (ExportMode == "2")
            {
                // GridTitle names the download, GridColumns holds the header rows as a JSON array
                // of arrays, QueryAddress locates the report service and method, and Filter
                // carries the query rules as JSON.
                string GridTitle = form["GridTitle"];
                string GridColumns = form["GridColumns"];
                string QueryAddress = form["QueryAddress"];
                string filter = form["Filter"];

                // The address needs at least three non-empty segments, read as namespace part,
                // service part and method name. For example, "a/b/c" resolves to type
                // AlvaTo.Franchisee.a.IbService and method c. Fewer segments make the indexing
                // below throw.
                string[] Qyarr = QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                //请求拼接参数
                AlvaTo.Models.BaseData.ReportResponseModel data = GetReportData(Qyarr[0], Qyarr[1], Qyarr[2], filter);

                // The header JSON is parsed before the data check, so malformed GridColumns fails
                // even when the report has no data.
                JArray ReportHeadList = (JArray)JsonConvert.DeserializeObject(GridColumns);//表头
                // A null result means the service type could not be resolved to a ServiceBase
                // instance. The client then receives an empty response instead of a file.
                if (data == null)
                {
                    return new EmptyResult();
                }

                #region Grid数据
                // Rows and footer are serialized and parsed back into JArrays so that cells can be
                // read by field name with record[col], whatever their model type.
                JArray rows = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(data.rows));//body内容
                JArray footer = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(data.footer));

                // The name is the title followed by the current date. With an empty GridTitle the
                // name is ReportExcel_ plus the date in yyyyMMdd form, with a .xls extension.
                string fileName = string.Format("{1}_{0}.xls", DateTime.Now.ToString("yyyyMMdd"), (string.IsNullOrEmpty(GridTitle) ? "ReportExcel" : GridTitle));

                StringBuilder builder = new StringBuilder("");
                builder.Append("<table border='1' cellspacing='0' cellpadding='0'>");
                // The defaults below show two decimals. A precision setting of 3 or 4 widens the
                // matching format, and any other value keeps the two-decimal default.
                SysCommonModel systemParaModel = _sysParameterService.GetSysCommonModel();
                string PriceBit = "#,##0.00";
                string QtyBit = "#,##0.00";
                string AmtBit = "#,##0.00";
                string RatioBit = "#0.00%";
                string DateFormat = "yyyy-MM-dd";
                string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string DateTimeFormats = "yyyy-MM-dd HH:mm";
                string TimeFormat = "HH:mm:ss";
                string MonthFormat = "yyyy-MM";
                if (systemParaModel != null)
                {
                    //金额
                    if (systemParaModel.store_amtbit == 3)
                    { AmtBit = "#,##0.000"; }
                    if (systemParaModel.store_amtbit == 4)
                    { AmtBit = "#,##0.0000"; }

                    //单价
                    if (systemParaModel.store_pricebit == 3)
                    { PriceBit = "#,##0.000"; }
                    if (systemParaModel.store_pricebit == 4)
                    { PriceBit = "#,##0.0000"; }

                    //数量
                    if (systemParaModel.store_numbit == 3)
                    {
                        RatioBit = "#0.000%";
                        QtyBit = "#,##0.000";
                    }
                    if (systemParaModel.store_numbit == 4)
                    {
                        RatioBit = "#0.0000%";
                        QtyBit = "#,##0.0000";
                    }
                }

                string formatter = "";
                string vAlign = "left";
                string rowspan = "";
                string colspan = "";
                bool isExportVarChar = false;
                int cur_col_num = 0;
                int cur_head_num = 0;

                JToken btnRow = null;
                // After this loop btnRow holds the last (bottom) header row. Its leaf columns fill
                // in the fields that sit under grouped headers in the first row.
                foreach (JToken line in ReportHeadList)
                {
                    btnRow = line;
                }

                // Maps each leaf field to its alignment, formatter and text flag. Its key order
                // sets the column order of every body and footer row.
                Dictionary<string, Column> Column_list = new Dictionary<string, Column>();
                // cur_col_num counts header rows, not columns. Only row 0 adds the serial-number
                // cell and fills Column_list; later rows only emit their header cells.
                foreach (JToken record in ReportHeadList)
                {
                    builder.Append("<tr style='font-size:14px;text-align:center; font-weight:bold;'>");

                    if (cur_col_num == 0)
                    {
                        // The serial-number header spans every header row. For example, with two
                        // header rows it is written as rowspan=2 and sits beside both.
                        builder.Append("<th rowspan=" + ReportHeadList.Count() + ">序号</th>");//添加显示序
                    }
                    foreach (JToken item in record)
                    {
                        formatter = "";
                        vAlign = "left";
                        rowspan = "";
                        colspan = "";
                        isExportVarChar = false;
                        // Hidden columns are skipped before the column map is built. They get no
                        // header cell, no data cell, and never advance cur_head_num.
                        if (item["hidden"] != null && item["hidden"].ToString().ToUpper() == "TRUE")
                        {
                            continue;
                        }
                        if (item["align"] != null)
                        {
                            if (item["align"].ToString().Trim().ToLower() == "right")
                            {
                                vAlign = "right";
                            }
                            else if (item["align"].ToString().Trim().ToLower() == "center")
                            {
                                vAlign = "center";
                            }
                        }
                        if (item["formatter"] != null)
                        {
                            formatter = item["formatter"].ToString();
                        }
                        if (item["exportVarChar"] != null)
                        {
                            // A column flagged exportVarChar is later written as Excel text, which
                            // keeps its value from being converted to a number.
                            isExportVarChar = (item["exportVarChar"].ToString().ToLower() == "true" ? true : false);
                        }
                        // A first-row item with a new, non-empty field is a leaf column. Any other
                        // item, such as a group header without a field or a repeated field, is
                        // expanded from the bottom row by its colspan.
                        if (cur_col_num == 0)
                        {
                            if (item["field"] != null && !string.IsNullOrEmpty(item["field"].ToString()) && !Column_list.ContainsKey(item["field"].ToString()))
                                Column_list.Add(item["field"].ToString(), new Column { align = vAlign, formatter = formatter, exportVarChar = isExportVarChar });
                            else
                            {
                                //多层表头
                                int colspanValue = 0;
                                // cur_head_num is the position in the bottom row where the next
                                // group's children start. Suppose row 0 is [a, G(colspan 2), d]
                                // and the bottom row is [b, c]. G then adds b and c from position
                                // 0, moves cur_head_num to 2, and the final column order is a, b,
                                // c, d.
                                Column_list = GetReportHeadChildList(cur_head_num, out colspanValue, Column_list, btnRow, item);
                                cur_head_num += colspanValue;
                            }
                        }
                        // rowspan and colspan are copied from the JSON as strings into the th
                        // attributes, so merged header cells line up as they do in the grid.
                        if (item["rowspan"] != null && !string.IsNullOrEmpty(item["rowspan"].ToString()))
                        {
                            rowspan = " rowspan='" + item["rowspan"].ToString() + "' ";
                        }
                        if (item["colspan"] != null && !string.IsNullOrEmpty(item["colspan"].ToString()))
                        {
                            colspan = " colspan='" + item["colspan"].ToString() + "' ";
                        }
                        builder.Append(string.Format("<th {1}{2}>{0}</th>", item["title"].ToString(), rowspan, colspan));
                    }
                    cur_col_num++;
                    builder.Append("</tr>");
                }

                string col_value = "";
                // Serial numbers start at 1 and count body rows only; footer rows get an empty
                // first cell instead.
                int rowNumber = 1;
                string Col_align_value = "";
                DateTime dtetime_result = System.DateTime.Now;
                foreach (JToken record in rows)
                {
                    builder.Append("<tr>");
                    builder.Append(string.Format("<td align='center'>{0}</td>", rowNumber.ToString()));
                    foreach (string col in Column_list.Keys)
                    {
                        Col_align_value = "";
                        // A field the record does not contain becomes an empty cell, which keeps
                        // every row the same width.
                        col_value = record[col] == null ? "" : record[col].ToString();
                        // The utils.* formatter names select one of the precision-based Excel
                        // number formats built above. Excel applies the format when it opens the
                        // HTML table.
                        if (Column_list[col].formatter == "utils.formatPrice")
                        {
                            Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceBit);
                        }
                        else if (Column_list[col].formatter == "utils.formatQty")
                        {
                            Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", QtyBit);
                        }
                        else if (Column_list[col].formatter == "utils.formatAmount")
                        {
                            Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", AmtBit);
                        }
                        else if (Column_list[col].formatter == "utils.formatRatio")
                        {
                            // A percent sign is appended to the raw value before the ratio format
                            // is applied. For example, "12.5" is written as "12.5%", and a blank
                            // value stays blank.
                            col_value = (String.IsNullOrWhiteSpace(col_value) ? "" : col_value + "%");
                            Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", RatioBit);
                        }
                        else if (Column_list[col].formatter == "utils.formatDate")
                        {
                            // Date-like formatters write the value as Excel text ("@") after
                            // reformatting it. A value that DateTime.TryParse rejects becomes an
                            // empty cell.
                            Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(DateFormat) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatTime")
                        {
                            Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(DateTimeFormat) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatTimeSimp")
                        {
                            Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(DateTimeFormats) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatOnlyTime")
                        {
                            Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(TimeFormat) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatMonth")
                        {
                            Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(MonthFormat) : "");
                        }
                        else if (!String.IsNullOrEmpty(Column_list[col].formatter))
                        {
                            // Any other formatter string is passed through unchanged as the Excel
                            // number format. A formatter that starts with yyyy-MM is handled as a
                            // date pattern instead.
                            Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", Column_list[col].formatter);
                            if (Column_list[col].formatter.StartsWith("yyyy-MM"))
                            {
                                Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                                // TryDateTime returns null when the value is not a date. In that
                                // case the original text is kept, still styled as text.
                                DateTime? convertValue = col_value.TryDateTime();
                                if (convertValue != null)
                                {
                                    DateTime d = Convert.ToDateTime(convertValue);
                                    col_value = d.ToString(Column_list[col].formatter);
                                }
                            }
                        }
                        else if (Column_list[col].exportVarChar)
                        {
                            Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                        }
                        else if (col_value.StartsWith("0") && !col_value.StartsWith("0.") && col_value != "0" && !col_value.Contains("-"))
                        {
                            //如果为0开头 特殊处理为字符串
                            Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                        }
                        // Only the cell value is HTML-encoded. The alignment and style come from
                        // the column map and the format strings above.
                        builder.Append(string.Format("<td align='{0}' {2}>{1}</td>", Column_list[col].align, HttpUtility.HtmlEncode(col_value), Col_align_value));
                    }
                    builder.Append("</tr>");
                    rowNumber++;
                }

                #region 脚表
                col_value = "";
                // The footer is optional. Its cells are looked up by the same field keys as the
                // body, so each footer row lines up under its columns.
                if (footer != null)
                {
                    foreach (JToken record in footer)
                    {
                        builder.Append("<tr>");
                        builder.Append(string.Format("<td></td>"));
                        foreach (string col in Column_list.Keys)
                        {
                            Col_align_value = "";
                            col_value = record[col] == null ? "" : record[col].ToString();
                            // A cell containing the total label (合计) gets no number format, so the
                            // label text is shown as it is.
                            if (col_value.IndexOf("合计") > -1)
                            {
                                Col_align_value = "";
                            }
                            else if (Column_list[col].formatter == "utils.formatPrice")
                            {
                                Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", PriceBit);
                            }
                            else if (Column_list[col].formatter == "utils.formatQty")
                            {
                                Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", QtyBit);
                            }
                            else if (Column_list[col].formatter == "utils.formatAmount")
                            {
                                Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", AmtBit);
                            }
                            else if (Column_list[col].formatter == "utils.formatRatio")
                            {
                                col_value = (String.IsNullOrWhiteSpace(col_value) ? "" : col_value + "%");
                                Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", RatioBit);
                            }
                            else if (!String.IsNullOrEmpty(Column_list[col].formatter))
                            {
                                Col_align_value = string.Format("style='vnd.ms-excel.numberformat: {0}'", Column_list[col].formatter);
                                if (Column_list[col].formatter.StartsWith("yyyy-MM"))
                                {
                                    Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                                    DateTime? convertValue = col_value.TryDateTime();
                                    if (convertValue != null)
                                    {
                                        col_value = Convert.ToDateTime(convertValue).ToString(Column_list[col].formatter);
                                    }
                                }
                            }
                            else if (col_value.StartsWith("0") && !col_value.StartsWith("0.") && col_value != "0" && !col_value.Contains("-"))
                            {
                                //如果为0开头 特殊处理为字符串
                                Col_align_value = string.Format("style='mso-number-format:\"@\"'");
                            }
                            builder.Append(string.Format("<td align='{0}' {2}>{1}</td>", Column_list[col].align, HttpUtility.HtmlEncode(col_value), Col_align_value));
                        }
                        builder.Append("</tr>");
                    }
                }
                #endregion

                builder.Append("</table>");
                // The table is wrapped in a minimal HTML page that declares UTF-8. Together with
                // the vnd.ms-excel content type and the .xls name, this makes Excel open the page
                // as a worksheet.
                string s = string.Format("<html><head><meta http-equiv=Content-Type content=\"text/html; charset=utf-8\"></head><body>{0}</body></html>", builder);
                return File(System.Text.Encoding.UTF8.GetBytes(s), "application/vnd.ms-excel", fileName);
                #endregion
            }
            else
            {
                return new EmptyResult();
            }
        }
        #endregion

        #region fun
        /// <summary>
        /// 获得Report头表子集.并绑定NameList
        /// </summary>
        /// <param name="CurrentColNum"></param>
        /// <param name="colspanValue"></param>
        /// <param name="HeadBindNameList"></param>
        /// <param name="LastHeadRow"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private static Dictionary<string, Column> GetReportHeadChildList(int CurrentColNum, out int colspanValue,
            Dictionary<string, Column> HeadBindNameList, JToken LastHeadRow, JToken column)
        {
            // resultList and HeadBindNameList refer to the same dictionary. Children are added to
            // the caller's map in place, and the same instance is returned.
            Dictionary<string, Column> resultList = HeadBindNameList;
            colspanValue = 0;
            int result = 0;
            string temp_colspan = "";
            if (column["colspan"] != null && !string.IsNullOrEmpty(column["colspan"].ToString()))
            {
                temp_colspan = column["colspan"].ToString();
            }
            // A missing or non-numeric colspan parses to 0. The method then returns at once with
            // colspanValue 0, so the caller's bottom-row position does not move.
            int.TryParse(temp_colspan, out result);
            colspanValue = result;

            if (result == 0)
                return resultList;
            int current_col = 0;
            string formatter = "";
            string vAlign = "";
            // current_col counts every item in the bottom row, hidden ones included. Children are
            // the items at positions CurrentColNum through CurrentColNum + colspan - 1. For
            // example, start 2 with colspan 3 takes positions 2, 3 and 4.
            foreach (JToken item in LastHeadRow)
            {
                if (current_col >= CurrentColNum && current_col < CurrentColNum + result)
                {
                    formatter = "";
                    vAlign = "left";
                    if (item["align"] != null)
                    {
                        if (item["align"].ToString().Trim().ToLower() == "right")
                        {
                            vAlign = "right";
                        }
                        else if (item["align"].ToString().Trim().ToLower() == "center")
                        {
                            vAlign = "center";
                        }
                    }
                    if (item["formatter"] != null)
                    {
                        formatter = item["formatter"].ToString();
                    }
                    // Bottom-row items without a field, or whose field is already mapped, are
                    // skipped but still use up a position in the range.
                    if (item["field"] != null && !string.IsNullOrEmpty(item["field"].ToString()) && !HeadBindNameList.ContainsKey(item["field"].ToString()))
                        HeadBindNameList.Add(item["field"].ToString(), new Column { align = vAlign, formatter = formatter });
                }
                current_col++;
            }
            return resultList;
        }
        /// <summary>
        /// 获得报表数据
        /// </summary>
        /// <param name="view"></param>
        /// <param name="controller"></param>
        /// <param name="method"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private ReportResponseModel GetReportData(string view, string controller, string method, string filter)
        {
            // Builds an assembly-qualified type name in the AlvaTo assembly. Type.GetType is
            // called with throwOnError false and ignoreCase true, so an unknown name yields null
            // instead of an exception, and the name is matched without regard to case.
            string route = string.Format("AlvaTo.Franchisee.{0}.I{1}Service,AlvaTo", view, controller);
            Type iface = Type.GetType(route, false, true);
            // The interface type is resolved from the current object container. The result is used
            // only if it is a ServiceBase; anything else leads to a null return.
            ServiceBase service = ObjectContainerManager.GetCurrentObjectContainer().Get(iface) as ServiceBase;
            if (service != null)
            {
                // The method is found by name on the interface. It must accept a single
                // ReportQueryModel and return a ReportResponseModel, or the Invoke call or the
                // cast throws.
                MethodInfo mi = iface.GetMethod(method);
                // Page 1 with a size of int.MaxValue asks for every matching row in one page, so
                // the export and the printout contain the full result.
                object[] param = new object[] { new ReportQueryModel { Rules = GetCondictionRules(filter), PageIndex = 1, PageSize = int.MaxValue } };
                ReportResponseModel result = (ReportResponseModel)mi.Invoke(service, param);
                return result;
            }
            return null;
        }

        /// <summary>
        /// 获得查询条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public IList<CondictionRule> GetCondictionRules(string filter)
        {
            // An empty filter yields null rules instead of an empty list.
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }
            else
            {
                // Ignoring nulls means JSON null values leave a CondictionRule property at its
                // default instead of setting it to null.
                JsonSerializerSettings jset = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                IList<CondictionRule> rules = JsonConvert.DeserializeObject<IList<CondictionRule>>(filter, jset);
                return rules;
            }
        }
        #endregion

        #region report print

        /// <summary>
        /// 初始化打印显示数据,且保存到Cache
        /// </summary>
        /// <param name="requestParas"></param>
        /// <returns></returns>
        public string SaveReportPrintCache(ReportRequestModel requestParas)
        {
            // Stores the print request parameters and returns their key. The data is fetched only
            // later, when GetReportPrintCache is called with that key.
            WebResponseModel result = new WebResponseModel { Success = true, Data = "", Message = "" };
            // Old print entries are purged on every save, which keeps Session from filling up with
            // abandoned print requests.
            ClearTimeOutReportPrintCache();
            BaseReportModel model = new BaseReportModel
            {
                Key = string.Format("PrintReportCH_{0}", Guid.NewGuid().GetHashCode().ToString()),
                CreateDate = DateTime.Now,
                PrintTitle = requestParas.PrintTitle,
                ShowTitle = requestParas.ShowTitle,    // 增加显示标题
                GridColumns = requestParas.GridColumns,
                QueryAddress = requestParas.QueryAddress,
                Filter = requestParas.Filter
            };

            // Session.Add is used, so the entry lives only in the calling user's session. The key
            // returned to the client works only within that session.
            this.Session.Add(model.Key, model);

            result.Data = model.Key;

            return Utility.ToJson(result);
        }

        /// <summary>
        /// 清除超过2小时数据
        /// </summary>
        public void ClearTimeOutReportPrintCache()
        {
            List<string> ListKey = new List<string>();
            // Only keys with the print prefix are examined. Other Session entries are never
            // removed here.
            foreach (string key in this.Session.Keys)
            {
                if (key.StartsWith("PrintReportCH_"))
                {
                    try
                    {
                        // A null entry is collected here, and reading CreateDate below then
                        // throws, so the catch collects the same key again. Entries of another
                        // type under the prefix also end up in the catch and are removed.
                        if (this.Session[key] == null)
                        {
                            ListKey.Add(key);
                        }
                        BaseReportModel temp_model = Session[key] as BaseReportModel;
                        //超时2小时
                        if (temp_model.CreateDate < DateTime.Now.AddHours(-2))
                        {
                            ListKey.Add(key);
                        }
                    }
                    catch (Exception e)
                    {
                        MimeLio.Logger.Error(e, "");
                        ListKey.Add(key);
                    }
                }
            }

            // Keys are collected first and removed after the loop, so Session is not changed while
            // its keys are being enumerated. Distinct drops the keys that were added twice.
            ListKey = ListKey.Distinct().ToList();
            foreach (string key in ListKey)
            {
                this.Session.Remove(key);
            }
        }

        /// <summary>
        /// 使用报表打印Key获得已处理的打印数据
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string GetReportPrintCache(string Key)
        {
            // Returns a JSON WebResponseModel. On success its Data is an object with printtitle
            // and printContent, where printContent holds header and data tr rows without an
            // enclosing table element.
            WebResponseModel result = new WebResponseModel { Success = true, Data = new List<BaseReportModel>(), Message = "" };
            // A blank key, or one whose entry has expired or been removed, produces a failure
            // response with a timeout/lost message instead of an exception.
            if (string.IsNullOrWhiteSpace(Key) || this.Session[Key.Trim()] == null)
            {
                result.Success = false;
                result.Message = "打印数据超时或丢失。";
                return Utility.ToJson(result);
            }
            Key = Key.Trim();
            try
            {
                BaseReportModel model = this.Session[Key] as BaseReportModel;
                // Print column settings are looked up by the report's PrintTitle for the current
                // operator. An empty list means no settings exist, and visibility then follows the
                // grid's hidden flags alone.
                IList<SheetDetailInfoModel> PrintColSetList = GetColSettingList(model.PrintTitle);//获取报表的列设置
                bool HaveSetCol = PrintColSetList.Count() == 0 ? false : true;
                JArray ReportHeadList = (JArray)JsonConvert.DeserializeObject(model.GridColumns);//表头
                // The stored QueryAddress is split the same way as in ExportExcel, and it must
                // likewise have at least three segments.
                string[] Qyarr = model.QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                AlvaTo.Models.BaseData.ReportResponseModel data = GetReportData(Qyarr[0], Qyarr[1], Qyarr[2], model.Filter);
                if (data == null)
                {
                    result.Success = false;
                    result.Message = "打印数据超时或丢失。";
                    return Utility.ToJson(result);
                }


                JArray Report_Body_Data = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(data.rows));//body内容
                JArray Report_Foot_Data = (JArray)JsonConvert.DeserializeObject(Utility.ToJson(data.footer));

                #region 处理表头

                StringBuilder builder = new StringBuilder();
                Dictionary<string, Column> Column_list = new Dictionary<string, Column>();
                string formatter = "";
                string vAlign = "left";
                string rowspan = "";
                string colspan = "";
                string colTitle = string.Empty;
                int cur_col_num = 0;
                int cur_head_num = 0;

                JToken btnRow = null;
                foreach (JToken line in ReportHeadList)
                {
                    btnRow = line;
                }

                foreach (JToken record in ReportHeadList)
                {
                    builder.Append("<tr>");

                    if (cur_col_num == 0)
                    {
                        builder.Append("<th rowspan=" + ReportHeadList.Count() + ">序号</th>");//添加显示序
                    }
                    foreach (JToken item in record)
                    {
                        formatter = "";
                        vAlign = "left";
                        rowspan = "";
                        colspan = "";
                        // The trimmed title is the key for matching print column settings, so a
                        // setting applies to every header cell with the same title text.
                        colTitle = item["title"].ToString().Trim();

                        //判断是否显示
                        #region 检验是否显示
                        if (item["hidden"] != null && item["hidden"].ToString() == "True")
                        {
                            if (!HaveSetCol) {
                                continue;
                            }
                            if (PrintColSetList.Where(p => p.Headname == colTitle).Count() == 0) {
                                continue;  
                            }
                            if (!PrintColSetList.Where(p => p.Headname == colTitle).First().IsPrint) {
                                continue; 
                            }
                        }else 
                        {
                            //存在设置列，且该列在设置列中，且未打印
                            if (HaveSetCol 
                                && PrintColSetList.Where(p => p.Headname == colTitle).Count() > 0 
                                && !PrintColSetList.Where(p => p.Headname == colTitle).First().IsPrint)
                            {
                                continue;
                            }
                        }
                        #endregion

                        if (item["align"] != null)
                        {
                            if (item["align"].ToString().Trim().ToLower() == "right")
                            {
                                vAlign = "right";
                            }
                            else if (item["align"].ToString().Trim().ToLower() == "center")
                            {
                                vAlign = "center";
                            }
                        }
                        if (item["formatter"] != null)
                        {
                            formatter = item["formatter"].ToString();
                        }
                        // With a single header row, an item without a usable field gets a header
                        // cell but adds no column. Group expansion happens only when there are at
                        // least two header rows.
                        if (cur_col_num == 0)
                        {
                            if (item["field"] != null && !string.IsNullOrEmpty(item["field"].ToString()) && !Column_list.ContainsKey(item["field"].ToString()))
                                Column_list.Add(item["field"].ToString(), new Column { align = vAlign, formatter = formatter });
                            else if (ReportHeadList.Count() > 1)
                            {
                                //多层表头
                                int colspanValue = 0;
                                Column_list = GetReportHeadChildList(cur_head_num, out colspanValue, Column_list, btnRow, item);
                                cur_head_num += colspanValue;
                            }
                        }
                        if (item["rowspan"] != null && !string.IsNullOrEmpty(item["rowspan"].ToString()))
                        {
                            rowspan = " rowspan='" + item["rowspan"].ToString() + "' ";
                        }
                        if (item["colspan"] != null && !string.IsNullOrEmpty(item["colspan"].ToString()))
                        {
                            colspan = " colspan='" + item["colspan"].ToString() + "' ";
                        }
                        builder.Append(string.Format("<th {1}{2}>{0}</th>", colTitle, rowspan, colspan));
                    }
                    cur_col_num++;
                    builder.Append("</tr>");
                }
                #endregion

                #region 处理表数据
                int rowNumber = 1;
                string col_value = "";
                // Any exception from here on, including a failed precision lookup, ends in the
                // catch below and becomes a failure message in the JSON.
                SysCommonModel systemParaModel = _sysParameterService.GetSysCommonModel();  //系统精度
                string DateFormat = "yyyy-MM-dd";
                string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string DateTimeFormats = "yyyy-MM-dd HH:mm";
                string TimeFormat = "HH:mm:ss";
                string MonthFormat = "yyyy-MM";
                DateTime dtetime_result = System.DateTime.Now;
                // Unlike the export, printed numbers are formatted to text here with
                // GetFormatterDecimal using the store precision. Excel styles play no part in this
                // output.
                for (int i = 0; i < Report_Body_Data.Count; i++)
                {
                    builder.Append("<tr>");
                    builder.Append(string.Format("<td>{0}</td>", rowNumber.ToString()));
                    foreach (string col in Column_list.Keys)
                    {
                        col_value = Report_Body_Data[i][col] == null ? "" : Report_Body_Data[i][col].ToString();
                        if (Column_list[col].formatter == "utils.formatPrice")
                        {
                            col_value = GetFormatterDecimal(col_value, systemParaModel.store_pricebit);
                        }
                        else if (Column_list[col].formatter == "utils.formatQty")
                        {
                            col_value = GetFormatterDecimal(col_value, systemParaModel.store_numbit);
                        }
                        else if (Column_list[col].formatter == "utils.formatAmount")
                        {
                            col_value = GetFormatterDecimal(col_value, systemParaModel.store_amtbit);
                        }
                        else if (Column_list[col].formatter == "utils.formatRatio")
                        {
                            // A ratio is formatted with the quantity precision and then gets a
                            // percent sign. For example, "12.5" with precision 2 becomes "12.50%".
                            col_value = (String.IsNullOrWhiteSpace(col_value) ? "" : GetFormatterDecimal(col_value, systemParaModel.store_numbit) + "%");

                        }
                        else if (Column_list[col].formatter == "utils.formatDate")
                        {
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(DateFormat) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatTime")
                        {
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(DateTimeFormat) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatTimeSimp")
                        {
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(DateTimeFormats) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatOnlyTime")
                        {
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(TimeFormat) : "");
                        }
                        else if (Column_list[col].formatter == "utils.formatMonth")
                        {
                            col_value = (DateTime.TryParse(col_value, out dtetime_result) ? dtetime_result.ToString(MonthFormat) : "");
                        }
                        else if (!String.IsNullOrEmpty(Column_list[col].formatter) && Column_list[col].formatter.IndexOf("yyyy-MM") > -1)
                        {
                            DateTime? convertValue = col_value.TryDateTime();
                            if (convertValue != null)
                            {
                                col_value = Convert.ToDateTime(convertValue).ToString(Column_list[col].formatter);
                            }
                        }
                        // Alignment is written as an inline text-align style. The value is
                        // HTML-encoded because the fragment is inserted into the page as markup.
                        builder.Append(string.Format("<td style='text-align:{0};'>{1}</td>", Column_list[col].align, HttpUtility.HtmlEncode(col_value)));
                    }
                    builder.Append("</tr>");
                    rowNumber++;
                }

                #region 脚表
                col_value = "";
                if (Report_Foot_Data != null)
                {
                    foreach (JToken record in Report_Foot_Data)
                    {
                        // The FooterTR class marks footer rows so the print page can style them
                        // apart from the body rows.
                        builder.Append("<tr class='FooterTR'>");
                        builder.Append(string.Format("<td></td>"));
                        foreach (string col in Column_list.Keys)
                        {
                            col_value = record[col] == null ? "" : record[col].ToString();
                            // Cells that contain the total label are left as-is. Only the numeric
                            // formatters and the yyyy-MM pattern are applied in the footer; the
                            // fixed date formatters are not.
                            if (col_value.IndexOf("合计") <= -1)
                            {
                                if (Column_list[col].formatter == "utils.formatPrice")
                                {
                                    col_value = GetFormatterDecimal(col_value, systemParaModel.store_pricebit);
                                }
                                else if (Column_list[col].formatter == "utils.formatQty")
                                {
                                    col_value = GetFormatterDecimal(col_value, systemParaModel.store_numbit);
                                }
                                else if (Column_list[col].formatter == "utils.formatAmount")
                                {
                                    col_value = GetFormatterDecimal(col_value, systemParaModel.store_amtbit);
                                }
                                else if (Column_list[col].formatter == "utils.formatRatio")
                                {
                                    col_value = (String.IsNullOrWhiteSpace(col_value) ? "" : GetFormatterDecimal(col_value, systemParaModel.store_numbit) + "%");
                                }
                                else if (!String.IsNullOrEmpty(Column_list[col].formatter) && Column_list[col].formatter.IndexOf("yyyy-MM") > -1)
                                {
                                    DateTime? convertValue = col_value.TryDateTime();
                                    if (convertValue != null)
                                    {
                                        col_value = Convert.ToDateTime(convertValue).ToString(Column_list[col].formatter);
                                    }
                                }
                            }
                            builder.Append(string.Format("<td style='text-align:{0};'>{1}</td>", Column_list[col].align, HttpUtility.HtmlEncode(col_value)));
                        }
                        builder.Append("</tr>");
                        rowNumber++;
                    }
                }
                #endregion

                #endregion

                string title = string.Empty;
                title = model.PrintTitle;
                // ShowTitle replaces PrintTitle unless it is blank or the literal "undefind". The
                // column settings above are still matched by PrintTitle.
                if (!string.IsNullOrWhiteSpace(model.ShowTitle) && model.ShowTitle != "undefind")
                {
                    title = model.ShowTitle;
                }
                result.Data = new
                {
                    printtitle = title,
                    printContent = builder.ToString()
                };

            }
            catch (Exception e)
            {
                result.Success = false;
                // The exception message is passed back inside the JSON message, so the client
                // always receives a well-formed response rather than an error page.
                result.Message = string.Format("未知错误，显示打印数据失败！原因：{0}", e.Message);
            }

            return Utility.ToJson(result);
        }

        /// <summary>
        /// 获取列设置
        /// </summary>
        /// <param name="reportName"></param>
        /// <returns></returns>
        private IList<SheetDetailInfoModel> GetColSettingList(string reportName)
        {
            // Settings are read for the operator in the current context, so two operators can
            // print the same report with different columns.
            string operid = MimeLio.EVMETORContext.Current.CurrentUser.OperId;

            IList<SheetDetailInfoModel> list = new List<SheetDetailInfoModel>();
            try
            {
                // Failures while loading the settings are logged and give an empty list. Printing
                // then goes ahead as if the report had no column settings.
                list = _columnSettingService.GetColSettingList(reportName, operid);
            }
            catch (Exception e)
            {
                MimeLio.Logger.Error("获得打印列设置信息错误", e);
            }
            return list;
        }
        #endregion

        #region 权限
        public ContentResult GetPermissionState()
        {
            // Returns the string form of a newly constructed WebResponseModel as plain content,
            // whatever the caller's permissions.
            return new ContentResult
            {
                Content = new WebResponseModel().ToString()
            };
        }
        #endregion

        #region 格式化小数点
        /// <summary>
        /// 格式化小数点
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bit"></param>
        /// <returns></returns>
        private string GetFormatterDecimal(string value, int bit)
        {
            // Null, empty or whitespace input gives an empty string, so missing values print as
            // blank cells.
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            string vlaue2 = "";
            try
            {
                // "N" plus the precision formats with group separators of the current culture. For
                // example, "1234.5" with precision 2 gives "1,234.50" under a culture that uses
                // commas.
                vlaue2 = Convert.ToDecimal(value).ToString(string.Format("N{0}", bit));
            }
            catch
            {
                // Text that Convert.ToDecimal rejects, such as a label, is returned unchanged
                // instead of failing the whole printout.
                vlaue2 = value;
            }
            return vlaue2;
        }
        #endregion
    }
}
