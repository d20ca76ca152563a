/*
 * Serves report data in two forms: an HTML table sent as an Excel download, and a set of HTML
 * table rows for print preview, returned as JSON. Both paths split a query address into three
 * segments and resolve a service interface by name from the object container. They then invoke the
 * named method through reflection, passing the filter rules and a single page of unlimited size.
 * The JSON column definitions are an array of header rows. The first header row, and for grouped
 * headings the last row, build an ordered dictionary of bound fields that decides every data and
 * footer cell. Print preview takes two calls: SaveReportPrintCache stores the request in Session
 * under a generated key, and GetReportPrintCache later reads it back, applies the user's column
 * print settings and renders the rows.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlvaTo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using AlvaTo.Common;
using EVMETOR.Core.Data;
using AlvaTo.Models.BaseData;
using System.Web;
using MimeLio;
using AlvaTo.Models.Sys;
using AlvaTo.Exporter;
using AlvaTo.Models.Report;
using AlvaTo.Models;
using AlvaTo;
using AlvaTo.Supplier.Sys;

namespace WebBuss.Areas.Bills.Controllers
{
    /// <summary>
    /// The class-level attribute applies EVMETORAuthorize to every action below, including the JSON
    /// endpoints used by print preview.
    /// </summary>
    [EVMETORAuthorize]
    public class ReportController : Controller
    {
        /// <summary>
        /// Supplies the SysCommonModel whose store_pricebit, store_numbit and store_amtbit decide
        /// how many decimal places prices, quantities, ratios and amounts get, in both the export
        /// and the print preview.
        /// </summary>
        private ISysParameterService _sysParameterService;
        /// <summary>
        /// Looks up the current user's per-report column print settings; only GetColSettingList
        /// reads it, during print preview.
        /// </summary>
        private ISColumnSettingService _columnSettingService;

        /// <summary>
        /// Both services arrive through constructor injection, so the controller must be built by a
        /// resolver that can supply them.
        /// </summary>
        public ReportController(ISysParameterService sysParameterService, ISColumnSettingService columnSettingService)
        {
            _sysParameterService = sysParameterService;
            _columnSettingService = columnSettingService;
        }

        // GET: /Bills/Report/

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult CommonReportList()
        {
            return View();
        }

        /// <summary>
        /// 导出报表Execel
        /// </summary>
        /// <returns>The execel.</returns>
        /// <param name="form">Form.</param>
        public ActionResult ExportExcel(FormCollection form)
        {
            //1 HSSF   2  XSSF  暂时固定2
            string excelType = string.Empty;
            // excelType is pinned to "2", so the HTML-table branch always runs and the trailing
            // EmptyResult is reached only if this assignment changes.
            excelType = "2";
            if (excelType == "2")
            {

                // The form carries the grid title, the column definitions as a JSON array of
                // header rows, the query address, and the filter rules as JSON.
                string tableName = form["GridTitle"];
                string ColumnsStr = form["GridColumns"];
                string UrlStr = form["QueryAddress"];
                string filter = form["Filter"];
                // QueryAddress needs at least three non-empty segments; e.g. "/Store/Sale/GetList"
                // gives Store, Sale and GetList, passed to GetReportData as namespace part,
                // service name and method name. With fewer segments the indexing below throws
                // IndexOutOfRangeException.
                string[] UrlList = UrlStr.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                // Fetches every matching row in one call, since GetReportData asks for page 1 with
                // a page size of int.MaxValue.
                ReportResponseModel rs = GetReportData(UrlList[0], UrlList[1], UrlList[2], filter);
                //处理列头
                JArray Columns = (JArray)JsonConvert.DeserializeObject(ColumnsStr);
                // A null result means no service instance was resolved for the address, and the
                // request ends with an empty response instead of a file.
                if (rs == null) return new EmptyResult();
                // Rows and footer are round-tripped through JSON so each row can be indexed by
                // field name as a JToken whatever the model type; a field missing from a row reads
                // as null and becomes an empty cell.
                JArray DataRows = (JArray)JsonConvert.DeserializeObject(rs.rows.ToJson());
                JArray Footerer = (JArray)JsonConvert.DeserializeObject(rs.footer.ToJson());

                // The download name is the grid title, or ReportExcel when the title is empty,
                // then an underscore, today's date as yyyyMMdd, and .xls.
                string fileName = string.Format("{1}_{0}.xls", DateTime.Now.ToString("yyyyMMdd"), string.IsNullOrEmpty(tableName) ? "ReportExcel" : tableName);
                //table的Head和Body
                StringBuilder html = new StringBuilder("");
                // The workbook is really an HTML table; Excel opens it and applies the
                // mso-number-format and vnd.ms-excel.numberformat styles set on each cell below.
                html.Append("<table border='1' cellspacing='0' cellpadding='0'>");

                //解析小数位数  2个funtion
                SysCommonModel sysModel = _sysParameterService.GetSysCommonModel();
                // The defaults give two decimal places with thousands grouping. Only a setting of
                // exactly 3 or 4 widens them, so any other stored value, including 0 or 5, keeps
                // two places.
                string priceFormat = "#,##0.00";
                string numFormat = "#,##0.00";
                string amountFormat = "#,##0.00";
                string ratioFormat = "#0.00%";
                //日期格式
                string dateFormat = "yyyy-MM-dd";
                string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string dateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                string timeFormat = "HH:mm:ss";
                string monthFormat = "yyyy-MM";
                // Without system parameters, the two-place defaults stand for every numeric
                // formatter.
                if (sysModel != null)
                {
                    if (sysModel.store_amtbit == 3)
                    {
                        amountFormat = "#,##0.000";
                    }
                    if (sysModel.store_amtbit == 4)
                    {
                        amountFormat = "#,##0.0000";
                    }
                    if (sysModel.store_pricebit == 3)
                    {
                        priceFormat = "#,##0.000";
                    }
                    if (sysModel.store_pricebit == 4)
                    {
                        priceFormat = "#,##0.0000";
                    }

                    // Ratios follow the quantity precision rather than having a setting of their
                    // own; store_numbit 4 gives "#0.0000%".
                    if (sysModel.store_numbit == 3)
                    {
                        ratioFormat = "#0.000%";
                        numFormat = "#,##0.000";
                    }
                    if (sysModel.store_numbit == 4)
                    {
                        ratioFormat = "#0.0000%";
                        numFormat = "#,##0.0000";
                    }
                }
                //处理列标题及绑定字段名集合
                String formatter = "";
                String textAlign = "left";
                string tdSpan = "";
                string colSpan = "";
                bool exportVarChar = false;
                int i = 0;
                int columnIndex = 0;
                // After this loop, lastHeadRow is the final header row. GetReportHeadChildList
                // finds the leaf columns of grouped headings there by position.
                JToken lastHeadRow=null;
                foreach(var head in Columns){
                    lastHeadRow = head;
                }
                //存储叶子上绑定的字段集合
                Dictionary<string, AlvaTo.Exporter.Column> HeadBindNameList = new Dictionary<string, AlvaTo.Exporter.Column>();
                //输出列标题
                foreach (var head in Columns)
                {
                    html.Append("<tr style='font-size:14px;text-align:center; font-weight:bold;'>");
                    if (i == 0)
                    {
                        // The serial-number header spans all header rows, matching the row-number
                        // cell placed at the start of every data row.
                        html.Append("<th rowspan=" + Columns.Count() + ">序号</th>");
                    }
                    foreach (var column in head)
                    {
                        formatter = "";
                        textAlign = "left";
                        tdSpan = "";
                        colSpan = "";
                        exportVarChar = false;

                        // Hidden columns are dropped from both the header and the field
                        // dictionary, so their data never reaches the file; the test ignores case.
                        if (column["hidden"] != null && column["hidden"].ToString().ToUpper() == "TRUE")
                        {//隐藏列不导出----如果是精确到行精确到列的隐藏控制，这里需调整
                            continue;
                        }
                        if (column["align"] != null)
                        {
                            if (column["align"].ToString().Trim().ToLower() == "right")
                            {
                                textAlign = "right";
                            }
                            else if (column["align"].ToString().Trim().ToLower() == "center")
                            {
                                textAlign = "center";
                            }
                        }
                        if (column["formatter"] != null)
                        {
                            formatter = column["formatter"].ToString();
                        }
                        if (column["exportVarChar"] != null)
                        {   //sqlserver数据库千万不要改这个字符串 "mso-number-format:\\@"
                            // Only the text true, in any case, sets exportVarChar; the flag later
                            // styles the column as text so values keep their literal form.
                            exportVarChar = (column["exportVarChar"].ToString().ToLower() == "true" ? true : false);
                        }
                        // Only the first header row feeds the dictionary. A column with its own
                        // field is added directly; one without (a group heading), or whose field
                        // is already present, takes its leaf fields from the last header row.
                        if (i == 0)
                        {
                            //如果是第一个tr行。即，只有一行列标题时
                            if (column["field"] != null && !string.IsNullOrEmpty(column["field"].ToString()) && !HeadBindNameList.ContainsKey(column["field"].ToString()))
                            {
                                HeadBindNameList.Add(column["field"].ToString(), new AlvaTo.Exporter.Column { align = textAlign, formatter = formatter, exportVarChar = exportVarChar });
                            }
                            else//递归往子列表里找 
                            {
                                int nextRowWidth=0;
                                // columnIndex counts the last-row positions already used by
                                // earlier group headings; e.g. headings with colspan 2 and 3 read
                                // positions 0–1 and then 2–4. Columns with a field of their own do
                                // not advance it, so the last row must hold only children of group
                                // headings.
                                HeadBindNameList  = GetReportHeadChildList(columnIndex, out nextRowWidth, HeadBindNameList,lastHeadRow, column);
                                columnIndex += nextRowWidth;
                            }
                        }

                        // rowspan and colspan are copied verbatim so Excel rebuilds the merged
                        // header cells.
                        if (column["rowspan"] != null && !string.IsNullOrEmpty(column["rowspan"].ToString()))
                        {
                            //合并
                            tdSpan = " rowspan='" + column["rowspan"].ToString() + "' ";//合并单元格
                        }
                        if (column["colspan"] != null && !string.IsNullOrEmpty(column["colspan"].ToString()))
                        {
                            //合并
                            colSpan = " colspan='" + column["colspan"].ToString() + "' ";//合并单元格
                        }
                        html.Append(string.Format("<th {1}{2}>{0}</th>", column["title"].ToString(), tdSpan, colSpan));
                    }
                    i++;
                    html.Append("</tr>");
                }
                //处理数据
                string cellValue = "";
                int rowNum = 1;
                string style = "";
                // dt only receives the DateTime.TryParse output; its starting value is never
                // written to a cell.
                DateTime dt = DateTime.Now;
                foreach (var column in DataRows)
                {//每行数据
                    html.Append("<tr>");
                    // The serial number starts at 1 and counts data rows only; footer rows get an
                    // empty first cell instead.
                    html.Append(string.Format("<td align='center'>{0}</td>", rowNum.ToString()));
                    // Every row gets one cell per bound field, in dictionary key order, whether or
                    // not the row holds that field.
                    foreach (string key in HeadBindNameList.Keys)//每行数据中的列 即{农贸店，2}
                    {
                        style = "";
                        cellValue = column[key] == null ? "" : column[key].ToString();
                        // The first matching formatter wins. The named utils formatters map to the
                        // precision formats worked out above, and any other non-empty formatter
                        // string is handed to Excel as its number format.
                        if (HeadBindNameList[key].formatter == "utils.formatPrice")
                        {
                            style = string.Format("style='vnd.ms-excel.numberformat: {0}'", priceFormat);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatQty")
                        {
                            style = string.Format("style='vnd.ms-excel.numberformat: {0}'", numFormat);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                        {
                            style = string.Format("style='vnd.ms-excel.numberformat: {0}'", amountFormat);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                        {
                            // A literal % is appended, e.g. 12.5 becomes "12.5%"; an empty value
                            // stays empty instead of showing a lone %.
                            cellValue = string.IsNullOrWhiteSpace(cellValue) ? "" : cellValue + "%";
                            style = string.Format("style='vnd.ms-excel.numberformat: {0}'", ratioFormat);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatDate")
                        {
                            // Date and time cells are rewritten in a fixed pattern and styled "@"
                            // so Excel shows them exactly as written. A value that
                            // DateTime.TryParse rejects becomes an empty cell.
                            style = string.Format("style='mso-number-format:\"@\"'");
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(dateFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTime")
                        {
                            style = string.Format("style='mso-number-format:\"@\"'");
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(dateTimeFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTimeSimp")
                        {
                            style = string.Format("style='mso-number-format:\"@\"'");
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(dateTimeSimpFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatOnlyTime")
                        {
                            style = string.Format("style='mso-number-format:\"@\"'");
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(timeFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatMonth")
                        {
                            style = string.Format("style='mso-number-format:\"@\"'");
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(monthFormat) : "");
                        }
                        //yyyy-MM
                        else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter))
                        {
                            // e.g. a formatter of "0.0" would make Excel display 3.14 as 3.1.
                            style = string.Format("style='vnd.ms-excel.numberformat: {0}'", HeadBindNameList[key].formatter);
                            if (HeadBindNameList[key].formatter.StartsWith("yyyy-MM"))//解决 2014-02 这样的字段自动变成 2014-02-01问题，变为>>2014年2月
                            {
                                style = string.Format("style='mso-number-format:\"@\"'");
                                // When TryDateTime yields null, the raw text is kept unchanged but
                                // is still styled as text.
                                DateTime? dtLoc = cellValue.TryDateTime();
                                if (dtLoc != null)
                                {
                                    var time = Convert.ToDateTime(dtLoc);
                                    cellValue = time.ToString(HeadBindNameList[key].formatter);
                                }
                            }
                        }
                        else if (HeadBindNameList[key].exportVarChar)
                        {
                            style = string.Format("style='mso-number-format:\"@\"'");
                        }
                        else if (cellValue.StartsWith("0") && !cellValue.StartsWith("0.") && (cellValue != "0") && !cellValue.Contains("-"))
                        {//不是小数 以0开头  不是"0"  字符串无减号   解决 001 这样的字段自动变成1
                            style = string.Format("style='mso-number-format:\"@\"'");
                        }

                        // Cell text is HTML-encoded so characters such as < or & in the data
                        // cannot break the table markup; align comes from the column definition.
                        html.Append(string.Format("<td align='{0}' {2}>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(cellValue), style));
                    }
                    html.Append("</tr>");
                    rowNum++;

                }
             
                cellValue = "";
                // Footer rows follow the data with the same columns. Footerer is null when
                // rs.footer serializes to JSON null, and then no footer is written.
                if (Footerer != null)
                {
                    //输出尾行
                    foreach (var column in Footerer)
                    {//每行数据
                        html.Append("<tr>");
                        html.Append(string.Format("<td></td>"));
                        foreach (string key in HeadBindNameList.Keys)//每行数据中的列 即{农贸店，2}
                        {
                            // The footer has no date branches and ignores exportVarChar; only the
                            // numeric formatters, custom formatters, yyyy-MM patterns and the
                            // leading-zero rule apply.
                            style = "";
                            cellValue = column[key] == null ? "" : column[key].ToString();
                            // A cell whose text contains 合计 (total) is left unstyled, so the total
                            // label is not pushed through a number format.
                            if (cellValue.IndexOf("合计") > -1)
                            {//合计这个字段 暂时不作处理
                                style = "";
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatPrice")
                            {
                                style = string.Format("style='vnd.ms-excel.numberformat: {0}'", priceFormat);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatQty")
                            {
                                style = string.Format("style='vnd.ms-excel.numberformat: {0}'", numFormat);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                            {
                                style = string.Format("style='vnd.ms-excel.numberformat: {0}'", amountFormat);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                            {
                                cellValue = string.IsNullOrWhiteSpace(cellValue) ? "" : cellValue + "%";
                                style = string.Format("style='vnd.ms-excel.numberformat: {0}'", ratioFormat);
                            }
                            else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter))
                            {
                                style = string.Format("style='vnd.ms-excel.numberformat: {0}'", HeadBindNameList[key].formatter);
                                if (HeadBindNameList[key].formatter.StartsWith("yyyy-MM"))//解决 2014-02 这样的字段自动变成 2014-02-01问题，变为>>2014年2月
                                {
                                    style = string.Format("style='mso-number-format:\"@\"'");
                                    DateTime? dtLoc = cellValue.TryDateTime();
                                    if (dtLoc != null)
                                    {
                                        cellValue = Convert.ToDateTime(dtLoc).ToString(HeadBindNameList[key].formatter);
                                    }
                                }
                            }
                            else if (cellValue.StartsWith("0") && !cellValue.StartsWith("0.") && (cellValue != "0") && !cellValue.Contains("-"))
                            {//不是小数 以0开头  不是"0"  字符串无减号   解决 001 这样的字段自动变成1
                                style = string.Format("style='mso-number-format:\"@\"'");
                            }
                            html.Append(string.Format("<td align='{0}' {2}>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(cellValue), style));
                        }
                        html.Append("</tr>");
                    }
                }
                html.Append("</table>");
                // The full page with a UTF-8 meta tag lets Excel read non-ASCII text such as the
                // 序号 header, matching the UTF-8 bytes written next.
                var at = string.Format("<html><head><meta http-equiv=Content-Type content=\"text/html; charset=utf-8\"></head><body>{0}</body></html>", html);

                // The application/vnd.ms-excel content type and the .xls name make browsers hand
                // the HTML to Excel.
                return File(Encoding.UTF8.GetBytes(at), "application/vnd.ms-excel", fileName);

            }
            return new EmptyResult();
        }

        /// <summary>
        /// 递归方法（获取报表列头的子列表） 主要目的是获取 叶子的子列
        /// </summary>
        /// <param name="HeadBindNameList">叶子上绑定的字段名集合</param>
        /// <param name="LastHeadRow">最后一行列头的列集合</param>
        /// <param name="column">当前列头节点</param>
        /// <returns></returns>
        static Dictionary<string, AlvaTo.Exporter.Column> GetReportHeadChildList(int CurrentColNum, out int colspanValue, Dictionary<string, AlvaTo.Exporter.Column> HeadBindNameList, JToken LastHeadRow, JToken column)
        {
            // Adds the leaf fields under one group heading to the dictionary it is given, and
            // returns that same instance, so the caller's reassignment keeps the in-place
            // additions.
            Dictionary<string, AlvaTo.Exporter.Column> _HeadBindNameList = HeadBindNameList;
            colspanValue = 0;
            //如果column下面还有子列表colspan，递归 否则返回field绑定名
            int colspan = 0; string colspanStr = "";
            if (column["colspan"] != null && !string.IsNullOrEmpty(column["colspan"].ToString()))
            {
                colspanStr = column["colspan"].ToString();
            }
            // A missing, empty or non-numeric colspan parses to 0. Nothing is then added, and
            // colspanValue 0 leaves the caller's column index where it was.
            int.TryParse(colspanStr, out colspan);
            colspanValue = colspan;
            //没有子列表，找到了字段绑定名
            if (colspan == 0)
            {
                return _HeadBindNameList;
            }
            //递归往子列表里找 
            int j = 0;
            string childFormatter = "";
            string childTextAlign = "";
            foreach (var childColunm in LastHeadRow)
            {
                // Positions run from CurrentColNum up to, but not including, CurrentColNum +
                // colspan; e.g. CurrentColNum 2 with colspan 3 takes children 2, 3 and 4. Hidden
                // children still advance j, so they use up a position without being added.
                if (j >= CurrentColNum && j < (CurrentColNum + colspan) && (childColunm["hidden"] == null || childColunm["hidden"].ToString().ToUpper() != "TRUE"))
                {
                    childFormatter = "";
                    childTextAlign = "left";
                    if (childColunm["align"] != null)
                    {
                        if (childColunm["align"].ToString().Trim().ToLower() == "right")
                        {
                            childTextAlign = "right";
                        }
                        else if (childColunm["align"].ToString().Trim().ToLower() == "center")
                        {
                            childTextAlign = "center";
                        }
                    }
                    if (childColunm["formatter"] != null)
                    {
                        childFormatter = childColunm["formatter"].ToString();
                    }
                    // Children are added with align and formatter only, leaving exportVarChar at
                    // its default; a field already present is skipped.
                    if (childColunm["field"] != null && !string.IsNullOrEmpty(childColunm["field"].ToString()) && !HeadBindNameList.ContainsKey(childColunm["field"].ToString()))
                    {
                        HeadBindNameList.Add(childColunm["field"].ToString(), new AlvaTo.Exporter.Column { align = childTextAlign, formatter = childFormatter });
                    }
                }
                j++;
            }

            return _HeadBindNameList;
        }

        /// <summary>
        /// Returns null when the object container yields nothing that is a ServiceBase, and callers
        /// treat that as no data.
        /// </summary>
        private ReportResponseModel GetReportData(string view, string controller, string method, string filter)
        {
            // e.g. view Store and controller Sale give "AlvaTo.Bills.Store.ISaleService,AlvaTo".
            // GetType with ignoreCase true matches regardless of case and returns null instead of
            // throwing when nothing matches.
            string reposistryName = string.Format("AlvaTo.Bills.{0}.I{1}Service,AlvaTo", view, controller);
            var type = Type.GetType(reposistryName, false, true);
            var repository = MimeLio.DependencyManagement.ObjectContainerManager.GetCurrentObjectContainer().Get(type) as MimeLio.ServiceBase;
            if (repository != null)
            {
                // GetMethod looks up a public method by name alone, so it throws
                // AmbiguousMatchException if the name is overloaded. The method is invoked with
                // one ReportQueryModel and its result is cast to ReportResponseModel, so it must
                // accept and return exactly those types.
                var methodItem = type.GetMethod(method);
                Object[] parameters = new Object[]{new ReportQueryModel() { 
                    Rules = GetCondictionRules(filter),
                    PageIndex = 1,
                    PageSize=int.MaxValue
                }};
                ReportResponseModel resultItem = (ReportResponseModel)methodItem.Invoke(repository, parameters);
                return resultItem;
            }
            return null;
        }

        /// <summary>
        /// Converts the filter JSON, an array of CondictionRule objects, into a list. A null or
        /// empty filter yields null rather than an empty list, and ReportQueryModel.Rules carries
        /// that null as is; malformed JSON throws from JsonConvert.
        /// </summary>
        public IList<CondictionRule> GetCondictionRules(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Null JSON properties are skipped instead of overwriting the defaults of
            // CondictionRule.
            settings.NullValueHandling = NullValueHandling.Ignore;

            IList<CondictionRule> filterList = JsonConvert.DeserializeObject<IList<CondictionRule>>(filter, settings);

            return filterList;
        }
        #region 报表打印预览

        /// <summary>
        /// 保存打印预览信息到Session 后续请求数据从session中获取
        /// </summary>
        /// <returns>The report print cache.</returns>
        /// <param name="requestParas">Request paras.</param>
        public string SaveReportPrintCache(ReportRequestModel requestParas)
        {
            WebResponseModel response = new WebResponseModel { Success = true, Data = "", Message = "" };
            // Expired entries are swept each time a new preview is saved; nothing else in this
            // controller removes these keys.
            ClearTimeOutReportPrintCache();//清理过期的打印信息
            // The key is PrintReportCH_ plus the hash of a fresh Guid, a signed int that can be
            // negative, e.g. PrintReportCH_-1234. ClearTimeOutReportPrintCache matches on that
            // prefix, and CreateDate starts the two-hour expiry.
            BaseReportModel requestModel = new BaseReportModel()
            {
                Key = string.Format("PrintReportCH_{0}", Guid.NewGuid().GetHashCode().ToString()),
                CreateDate = DateTime.Now,
                PrintTitle = requestParas.PrintTitle,
                ShowTitle = requestParas.ShowTitle,
                GridColumns = requestParas.GridColumns,
                QueryAddress = requestParas.QueryAddress,
                Filter = requestParas.Filter
            };
            // Only the request parameters are stored, not report data; the report is queried again
            // when the preview is built.
            Session.Add(requestModel.Key, requestModel);
            response.Data = requestModel.Key;
            // The client gets the key in Data and must send it to GetReportPrintCache within the
            // same session.
            return response.ToJson();
        }

        /// <summary>
        /// 执行CTL中所有的打印查询超过2小时的打印记录 清除
        /// </summary>
        public void ClearTimeOutReportPrintCache()
        {
            // Keys are gathered first and removed after the loop, because removing from Session
            // while enumerating Session.Keys would invalidate the enumerator.
            List<string> requestKeys = new List<string>();
            foreach (string key in Session.Keys)
            {
                if (key.StartsWith("PrintReportCH_"))
                {
                    try
                    {
                        if (Session[key] == null)//数据不存在
                        {
                            requestKeys.Add(key);
                        }
                        var requestItem = Session[key] as BaseReportModel;
                        // Entries created more than two hours ago are dropped; e.g. one saved at
                        // 09:00 is removed by any save made after 11:00.
                        if (requestItem.CreateDate < DateTime.Now.AddHours(-2))
                        {
                            requestKeys.Add(key);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A null entry, or one that is not a BaseReportModel, fails when
                        // CreateDate is read; it is logged and removed as well.
                        Logger.Error(ex, "");
                        requestKeys.Add(key);//清理失败的存储
                    }
                }
            }
            // Distinct removes the second copy of a null entry's key, which the null check adds
            // once and the catch adds again.
            requestKeys = requestKeys.Distinct().ToList();
            foreach (string item in requestKeys)
            {
                Session.Remove(item);
            }
        }

        public string GetReportPrintCache(string Key)
        {
            // Always answers with JSON. Success is false with a timeout message when the key is
            // blank or its entry is gone; otherwise Data holds the title and the rendered rows.
            WebResponseModel response = new WebResponseModel { Success = true, Data = new List<BaseReportModel>(), Message = "" };
            // The key is trimmed for the lookup, so surrounding spaces from the client are
            // tolerated.
            if (string.IsNullOrWhiteSpace(Key) || Session[Key.Trim()] == null)
            {
                response.Success = false;
                response.Message = "打印数据超时或丢失。";
                return response.ToJson();
            }
            Key = Key.Trim();

            try
            {
                BaseReportModel item = Session[Key] as BaseReportModel;
                // Column settings are keyed by the print title and the current user. An empty
                // list, whether none are saved or the lookup failed, turns off all print-setting
                // checks below.
                IList<SheetDetailInfoModel> colSettingList = GetColSettingList(item.PrintTitle);//列设置列表
                bool hasColSetting = colSettingList.Count() == 0 ? false : true;
                //处理列表设置
                //新版报表列设置 格式转换
                JArray ColumnsGridNew = (JArray)JsonConvert.DeserializeObject(item.GridColumns);
                //处理成数据格式为
                string[] UrlList = item.QueryAddress.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                //获取数据 根据查询地址 filter UrlList[3] 获取数据 注意这里处理时间
                ReportResponseModel rs = GetReportData(UrlList[0], UrlList[1], UrlList[2], item.Filter);
                if (rs == null)
                {
                    response.Success = false;
                    response.Message = "打印数据超时或丢失。";
                    return response.ToJson();
                }
                JArray DataRows = (JArray)JsonConvert.DeserializeObject(rs.rows.ToJson());
                JArray Footerer = (JArray)JsonConvert.DeserializeObject(rs.footer.ToJson());

                //table的Head和Body
                StringBuilder returnTable = new StringBuilder();

                //处理列标题及绑定字段名集合
                Dictionary<string, AlvaTo.Exporter.Column> HeadBindNameList = new Dictionary<string, AlvaTo.Exporter.Column>();//存储绑定字段集合

                String formatter = "";
                String textAlign = "left";
                string tdSpan = "";
                string colSpan = "";
                // The trimmed title is both the header text and the key matched against each
                // setting's Headname.
                string colTitle = string.Empty;//列头视图标题，打印标题同样使用该列头
                int i = 0;
                int columnIndex = 0;

                JToken lastHeadRow = null;
                foreach (var head in ColumnsGridNew)
                {
                    lastHeadRow = head;
                }

                foreach (var head in ColumnsGridNew)
                {
                    // Unlike the export, the preview returns only tr rows with no table element,
                    // so the receiving page must supply it.
                    returnTable.Append("<tr>");
                    if (i == 0)
                    {
                        returnTable.Append("<th rowspan=" + ColumnsGridNew.Count() + ">序号</th>");
                    }

                    foreach (var column in head)
                    {
                        formatter = "";
                        textAlign = "left";
                        tdSpan = "";
                        colSpan = "";
                        colTitle = column["title"].ToString().Trim();

                        //打印设置处理
                        if (column["hidden"] != null && column["hidden"].ToString() == "True")
                        {
                            if (!hasColSetting) continue;//隐藏列不参与处理
                            if (colSettingList.Where(p => p.Headname == colTitle).Count() == 0) continue;//没有标题也跳过
                            if (!(colSettingList.Where(p => p.Headname == colTitle).First().IsPrint)) continue;
                        }
                        else
                        {
                            // A visible column is dropped only when a matching setting has IsPrint
                            // false; columns with no setting are printed.
                            if (hasColSetting)
                            {
                                if (colSettingList.Where(p => p.Headname == colTitle).Count() > 0)
                                {
                                    if (!(colSettingList.Where(p => p.Headname == colTitle).First().IsPrint)) continue;
                                }
                            }
                        }

                        if (column["align"] != null)
                        {
                            if (column["align"].ToString().Trim().ToLower() == "right")
                            {
                                textAlign = "right";
                            }
                            else if (column["align"].ToString().Trim().ToLower() == "center")
                            {
                                textAlign = "center";
                            }
                        }
                        if (column["formatter"] != null)
                        {
                            formatter = column["formatter"].ToString();
                        }
                        if (i == 0)
                        {
                            //如果是第一个tr行。即，只有一行列标题时  ，列ID没有的话处理合并列头ID集合
                            if (column["field"] != null && !string.IsNullOrEmpty(column["field"].ToString()) && !HeadBindNameList.ContainsKey(column["field"].ToString()))
                            {
                                HeadBindNameList.Add(column["field"].ToString(), new AlvaTo.Exporter.Column { align = textAlign, formatter = formatter });
                            }
                            else if (ColumnsGridNew.Count() > 1)//递归往子列表里找 
                            {
                                int nextRowWidth = 0;
                                HeadBindNameList = GetReportHeadChildList(columnIndex, out nextRowWidth, HeadBindNameList, lastHeadRow, column);
                                columnIndex += nextRowWidth;
                            }
                        }
                        //处理tdSpan
                        if (column["rowspan"] != null && !string.IsNullOrEmpty(column["rowspan"].ToString()))
                        {
                            //合并
                            tdSpan = " rowspan='" + column["rowspan"].ToString() + "' ";//合并单元格
                        }
                        if (column["colspan"] != null && !string.IsNullOrEmpty(column["colspan"].ToString()))
                        {
                            //合并
                            colSpan = " colspan='" + column["colspan"].ToString() + "' ";//合并单元格
                        }
                        returnTable.Append(string.Format("<th {1}{2}>{0}</th>", colTitle, tdSpan, colSpan));
                    }
                    i++;
                    returnTable.Append("</tr>");
                }


                //处理具体数据
                string cellValue = "";
                //序号
                int rowNum = 1;
                //解析小数位数  2个funtion
                SysCommonModel sysModel = _sysParameterService.GetSysCommonModel();
                //日期格式
                string dateFormat = "yyyy-MM-dd";
                string dateTimeFormat = "yyyy-MM-dd HH:mm:ss";
                string dateTimeSimpFormat = "yyyy-MM-dd HH:mm";
                string timeFormat = "HH:mm:ss";
                string monthFormat = "yyyy-MM";
                DateTime dt = DateTime.Now;
                // Preview cells get their final text here instead of Excel styles. Numeric
                // formatters round through GetFormatterDecimal with the system precision; e.g. a
                // price of 3.14159 with store_pricebit 2 prints as 3.14.
                for (int r = 0; r < DataRows.Count; r++)
                {
                    returnTable.Append("<tr>");
                    returnTable.Append(string.Format("<td>{0}</td>", rowNum.ToString()));
                    foreach (string key in HeadBindNameList.Keys)
                    {
                        //列表数据中是无 序号 列的，第一行的序号需要额外手动添加
                        cellValue = DataRows[r][key] == null ? "" : DataRows[r][key].ToString(); ;
                        if (HeadBindNameList[key].formatter == "utils.formatPrice")
                        {
                            cellValue = GetFormatterDecimal(cellValue, sysModel.store_pricebit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatQty")
                        {
                            cellValue = GetFormatterDecimal(cellValue, sysModel.store_numbit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                        {
                            cellValue = GetFormatterDecimal(cellValue, sysModel.store_amtbit);
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                        {
                            // e.g. 12.3456 with store_numbit 2 gives "12.35%"; an empty value
                            // stays empty.
                            cellValue = string.IsNullOrWhiteSpace(cellValue) ? "" : GetFormatterDecimal(cellValue, sysModel.store_numbit) + "%";
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatDate")
                        {
                            // Unparseable date and time values print as empty, as in the export.
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(dateFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTime")
                        {
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(dateTimeFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatTimeSimp")
                        {
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(dateTimeSimpFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatOnlyTime")
                        {
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(timeFormat) : "");
                        }
                        else if (HeadBindNameList[key].formatter == "utils.formatMonth")
                        {
                            cellValue = (DateTime.TryParse(cellValue, out dt) ? dt.ToString(monthFormat) : "");
                        }
                        //yyyy-MM
                        else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter) && HeadBindNameList[key].formatter.IndexOf("yyyy-MM") > -1)
                        {
                            // Here any formatter containing yyyy-MM, not only one starting with
                            // it, is used as a date pattern. Other custom formatters leave the
                            // value untouched.
                            DateTime? dtLoc = cellValue.TryDateTime();
                            if (dtLoc != null)
                            {
                                cellValue = Convert.ToDateTime(dtLoc).ToString(HeadBindNameList[key].formatter);
                            }
                        }

                        // Alignment goes into an inline text-align style, and values are
                        // HTML-encoded as in the export.
                        returnTable.Append(string.Format("<td style='text-align:{0};'>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(cellValue)));
                    }
                    returnTable.Append("</tr>");
                    rowNum++;
                }
                if (Footerer != null)
                {
                    //尾行处理
                    foreach (var column in Footerer)
                    {//每行数据
                        // Footer rows carry the FooterTR class and an empty serial cell. They skip
                        // date reformatting except for yyyy-MM patterns, and any text containing
                        // 合计 passes through unchanged.
                        returnTable.Append("<tr class='FooterTR'>");
                        returnTable.Append(string.Format("<td></td>"));
                        foreach (string key in HeadBindNameList.Keys)//每行数据中的列
                        {
                            cellValue = column[key] == null ? "" : column[key].ToString();
                            if (cellValue.IndexOf("合计") > -1)
                            {
                                //合计这个字段 暂时不作处理
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatPrice")
                            {
                                cellValue = GetFormatterDecimal(cellValue, sysModel.store_pricebit);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatQty")
                            {
                                cellValue = GetFormatterDecimal(cellValue, sysModel.store_numbit);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatAmount")
                            {
                                cellValue = GetFormatterDecimal(cellValue, sysModel.store_amtbit);
                            }
                            else if (HeadBindNameList[key].formatter == "utils.formatRatio")
                            {
                                cellValue = string.IsNullOrWhiteSpace(cellValue) ? "" : GetFormatterDecimal(cellValue, sysModel.store_numbit) + "%";
                            }
                            else if (!string.IsNullOrEmpty(HeadBindNameList[key].formatter) && HeadBindNameList[key].formatter.IndexOf("yyyy-MM") > -1)
                            {
                                DateTime? dtLoc = cellValue.TryDateTime();
                                if (dtLoc != null)
                                {
                                    cellValue = Convert.ToDateTime(dtLoc).ToString(HeadBindNameList[key].formatter);
                                }
                            }

                            returnTable.Append(string.Format("<td style='text-align:{0};'>{1}</td>", HeadBindNameList[key].align, HttpUtility.HtmlEncode(cellValue)));
                        }
                        returnTable.Append("</tr>");
                        rowNum++;
                    }
                }
                string showTitle = string.Empty;
                showTitle = item.PrintTitle;
                // ShowTitle replaces the print title unless it is blank or the literal text
                // undefind.
                if (!string.IsNullOrWhiteSpace(item.ShowTitle) && item.ShowTitle != "undefind")
                {
                    showTitle = item.ShowTitle;
                }
                // The client reads the title and rows under the exact property names PrintTile and
                // PrintTable.
                response.Data = new { PrintTile = showTitle, PrintTable = returnTable.ToString() };
            }
            catch (Exception ex)
            {
                // Any failure while building is returned as Success false with the exception
                // message instead of an error page, e.g. a missing title on a column or a short
                // query address.
                response.Success = false;
                response.Message = string.Format("未知错误，显示打印数据失败！原因：" + ex.Message);
            }

            return response.ToJson();
        }
        /// <summary>
        /// 获得打印列设置信息
        /// </summary>
        /// <param name="reportName">报表编号按照路径规则"~/Areas/Reports/Store/**"</param>
        /// <returns>列名，打印状态列表</returns>
        private IList<SheetDetailInfoModel> GetColSettingList(string reportName)
        {
            //获得当前用户
            string opUser = EVMETORContext.Current.CurrentUser.OperId;
            IList<SheetDetailInfoModel> colSettingList = new List<SheetDetailInfoModel>();
            // The list starts empty, so a failing lookup is logged and treated as having no
            // settings. Every visible column is then printed and no hidden one.
            try
            {
                colSettingList = _columnSettingService.GetColSettingList(reportName, opUser);
            }
            catch (Exception ex)
            {
                Logger.Error("获得打印列设置信息错误", ex);
            }
            return colSettingList;
        }



        #endregion

        /// <summary>
        /// 打开报表窗体 获取页面隐藏项的操作权限
        /// </summary>
        /// <returns></returns>
        public ContentResult GetPermissionState()
        {
            //the return result not used for now, just for compatibility
            return new ContentResult { Content = new WebResponseModel().ToString() };
        }

        /// <summary>
        /// Rounds to bit decimal places with group separators through the "N" format of the current
        /// culture; e.g. "1234.5" with bit 3 gives 1,234.500 under an en-US culture. Blank input
        /// returns empty.
        /// </summary>
        private string GetFormatterDecimal(string value, int bit)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            string cellValue = string.Empty;
            try
            {
                // Text that Convert.ToDecimal cannot parse with the current culture, such as a
                // label, lands in the catch and is returned unchanged.
                cellValue = Convert.ToDecimal(value).ToString(string.Format("N{0}", bit));
            }
            catch
            {
                cellValue = value;
            }
            return cellValue;
        }
    }
}
