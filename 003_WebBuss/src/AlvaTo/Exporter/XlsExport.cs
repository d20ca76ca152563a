/*
 * Builds a single-sheet Excel workbook for the exporter. Init makes the workbook and must come
 * first; FillData and MergeCell place values and merged ranges by 0-based column and row; the two
 * style methods give bordered cells to a rectangle; SaveAsStream returns the finished bytes.
 * XlsxExport swaps in an XSSF workbook and the xlsx suffix.
 */
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace AlvaTo.Exporter
{
    /// <summary>
    /// Excel 97-2003 workbook (NPOI HSSF) with one sheet; x is the column, y the row, both from 0.
    /// A double is written as a number cell, anything else as text.
    /// </summary>
    public class XlsExport : IExport
    {
        /// <summary>
        /// Both fields are set only by Init, and the other methods use them.
        /// </summary>
        private IWorkbook _workbook;
        private ISheet _sheet;

        public virtual string suffix
        {
            get { return "xls"; }
        }

        /// <summary>
        /// This is the hook that XlsxExport overrides to get an XSSF workbook instead.
        /// </summary>
        protected virtual IWorkbook CreateWorkbook()
        {
            return new HSSFWorkbook();
        }

        /// <summary>
        /// The data argument is not used; every call starts a new workbook with one sheet named
        /// Sheet1, dropping any earlier one.
        /// </summary>
        public void Init(object data)
        {
            _workbook = CreateWorkbook();
            _sheet = _workbook.CreateSheet("Sheet1");
        }

        /// <summary>
        /// The cell is always created, but a null value leaves it empty. Only a boxed double
        /// becomes a number cell, so an int or a decimal is written as its text.
        /// </summary>
        public void FillData(int x, int y, string field, object data)
        {
            var cell = Cell(x, y);
            if (data is double)
                cell.SetCellValue((double)data);
            else if (data != null)
                cell.SetCellValue(data.ToString());
        }

        /// <summary>
        /// CellRangeAddress takes rows first and then columns, which is why y1, y2 come before x1,
        /// x2; both ends are inclusive.
        /// </summary>
        public void MergeCell(int x1, int y1, int x2, int y2)
        {
            _sheet.AddMergedRegion(new CellRangeAddress(y1, y2, x1, x2));
        }

        /// <summary>
        /// The head cells get thin borders plus a bold font and text centred both ways.
        /// </summary>
        public void SetHeadStyle(int x1, int y1, int x2, int y2)
        {
            var style = BorderedStyle();
            var font = _workbook.CreateFont();
            font.IsBold = true;
            style.SetFont(font);
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            SetStyle(style, x1, y1, x2, y2);
        }

        /// <summary>
        /// Data rows get only the thin border.
        /// </summary>
        public void SetRowsStyle(int x1, int y1, int x2, int y2)
        {
            SetStyle(BorderedStyle(), x1, y1, x2, y2);
        }

        public Stream SaveAsStream()
        {
            using (var written = new MemoryStream())
            {
                // XSSF closes the stream it writes to, so the bytes are handed on in a new one.
                _workbook.Write(written);
                return new MemoryStream(written.ToArray());
            }
        }

        /// <summary>
        /// Missing rows and cells are created on demand, so any position can be filled or styled in
        /// any order.
        /// </summary>
        private ICell Cell(int x, int y)
        {
            var row = _sheet.GetRow(y) ?? _sheet.CreateRow(y);
            return row.GetCell(x) ?? row.CreateCell(x);
        }

        /// <summary>
        /// Each call creates a new cell style with thin borders on all four sides, and the caller
        /// adds to it.
        /// </summary>
        private ICellStyle BorderedStyle()
        {
            var style = _workbook.CreateCellStyle();
            style.BorderTop = style.BorderBottom = style.BorderLeft = style.BorderRight = BorderStyle.Thin;
            return style;
        }

        /// <summary>
        /// Both ranges are inclusive, and every cell in the rectangle shares one style object.
        /// </summary>
        private void SetStyle(ICellStyle style, int x1, int y1, int x2, int y2)
        {
            for (var y = y1; y <= y2; y++)
                for (var x = x1; x <= x2; x++)
                    Cell(x, y).CellStyle = style;
        }
    }

    /// <summary>Excel 2007 workbook (NPOI XSSF), otherwise as XlsExport.</summary>
    public class XlsxExport : XlsExport
    {
        public override string suffix
        {
            get { return "xlsx"; }
        }

        /// <summary>
        /// Everything except the workbook type and the suffix is inherited from XlsExport.
        /// </summary>
        protected override IWorkbook CreateWorkbook()
        {
            return new XSSFWorkbook();
        }
    }
}
