using System.Web;

namespace AlvaTo.Exporter
{
    /// <summary>
    /// 通用导出：takes the data of the request (IDataGetter), lets the export (IExport) write the
    /// file, passes it through the compressor (ICompress) and sends it as a download. With no data or
    /// no export there is nothing to send, and the answer is 204 No Content.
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

        /// <summary>The request's data (MvcData), no compression; no IExport is in the tree.</summary>
        public static Exporter Instance()
        {
            return new Exporter(new MvcData(), null, new NoneCompress());
        }

        public void Download()
        {
            var context = HttpContext.Current;
            var data = _dataGetter.GetData(context);
            if (data == null || _export == null)
            {
                context.Response.StatusCode = 204;
                return;
            }
            _export.Init(data);
            var fileName = "export" + _compress.Suffix(_export.suffix);
            using (var stream = _compress.Compress(_export.SaveAsStream(), fileName))
            {
                context.Response.ContentType = "application/octet-stream";
                context.Response.AddHeader("Content-Disposition", "attachment; filename=" + fileName);
                stream.CopyTo(context.Response.OutputStream);
            }
        }
    }
}
