using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlvaTo.Exporter
{
    /// <summary>
    /// 通用导出：takes the data of the request (IDataGetter), lets the export (IExport) write the
    /// file, passes it through the compressor (ICompress) and sends it as a download. With no data
    /// there is nothing to send, and the answer is 204 No Content.
    /// Request fields: dataAction, dataParams (MvcData), titles (the grid's column rows
    /// [[{field, title, rowspan, colspan, hidden, exportVarChar}]]), fileName, fileType (xls or xlsx).
    /// </summary>
    public class Exporter
    {
        private readonly IDataGetter _dataGetter;
        private readonly IExport _export;
        private readonly ICompress _compress;

        public Exporter(IDataGetter dataGetter, IExport export, ICompress compress)
        {
            _dataGetter = dataGetter;
            _export = export;
            _compress = compress;
        }

        /// <summary>The request's data (MvcData), the export its fileType names (xls unless xlsx), no compression.</summary>
        public static Exporter Instance()
        {
            var fileType = HttpContext.Current.Request["fileType"];
            IExport export = string.Equals(fileType, "xlsx", StringComparison.OrdinalIgnoreCase) ? new XlsxExport() : (IExport)new XlsExport();
            return new Exporter(new MvcData(), export, new NoneCompress());
        }

        public void Download()
        {
            var context = HttpContext.Current;
            var data = _dataGetter.GetData(context);
            if (data == null)
            {
                context.Response.StatusCode = 204;
                return;
            }
            var titles = JsonConvert.DeserializeObject<List<List<Column>>>(context.Request["titles"] ?? "[]");
            var name = string.IsNullOrEmpty(context.Request["fileName"]) ? "export" : context.Request["fileName"];
            var fileName = name + "." + _compress.Suffix(_export.suffix);
            using (var stream = Export(data, titles, fileName))
            {
                context.Response.ContentType = "application/octet-stream";
                context.Response.AddHeader("Content-Disposition", "attachment; filename*=UTF-8''" + Uri.EscapeDataString(fileName));
                stream.CopyTo(context.Response.OutputStream);
            }
        }

        /// <summary>
        /// Writes the head (the column rows, merged by rowspan/colspan; hidden columns left out), then one line per
        /// row and per footer row of the data ({rows, footer} or an array of rows) under the columns that have a field.
        /// </summary>
        public Stream Export(object data, List<List<Column>> titles, string fileName)
        {
            _export.Init(data);
            var taken = new HashSet<Tuple<int, int>>();
            var fields = new SortedDictionary<int, Column>();
            var width = 0;
            for (var y = 0; y < titles.Count; y++)
            {
                var x = 0;
                foreach (var column in titles[y].Where(c => !c.hidden))
                {
                    while (taken.Contains(Tuple.Create(x, y))) x++;
                    _export.FillData(x, y, column.field, column.title);
                    if (column.rowspan > 1 || column.colspan > 1)
                        _export.MergeCell(x, y, x + column.colspan - 1, y + column.rowspan - 1);
                    for (var dy = 0; dy < column.rowspan; dy++)
                        for (var dx = 0; dx < column.colspan; dx++)
                            taken.Add(Tuple.Create(x + dx, y + dy));
                    if (!string.IsNullOrEmpty(column.field)) fields[x] = column;
                    x += column.colspan;
                    width = Math.Max(width, x);
                }
            }
            if (titles.Count > 0 && width > 0) _export.SetHeadStyle(0, 0, width - 1, titles.Count - 1);

            var line = titles.Count;
            foreach (var row in Rows(data, "rows").Concat(Rows(data, "footer")))
            {
                foreach (var field in fields)
                    _export.FillData(field.Key, line, field.Value.field, Value(row[field.Value.field], field.Value));
                line++;
            }
            if (line > titles.Count && width > 0) _export.SetRowsStyle(0, titles.Count, width - 1, line - 1);
            return _compress.Compress(_export.SaveAsStream(), fileName);
        }

        private static IEnumerable<JObject> Rows(object data, string name)
        {
            var token = data as JToken;
            var rows = token is JObject ? token[name] : (name == "rows" ? token : null);
            return rows is JArray ? rows.OfType<JObject>() : Enumerable.Empty<JObject>();
        }

        /// <summary>A number stays a number unless the column is exported as text (exportVarChar); null stays empty.</summary>
        private static object Value(JToken value, Column column)
        {
            if (value == null || value.Type == JTokenType.Null) return null;
            if (!column.exportVarChar && (value.Type == JTokenType.Integer || value.Type == JTokenType.Float))
                return value.Value<double>();
            return value.Type == JTokenType.Date ? value.Value<DateTime>().ToString("yyyy-MM-dd HH:mm:ss") : value.ToString();
        }
    }
}
