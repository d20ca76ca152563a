/*
 * Checks two rules in process, with no web site. The first is the lock state that
 * HomeController.GetLockerState builds from a hand-made context placed in the process-wide
 * Singleton<IContext> slot. The second is the sheet layout an Exporter produces, read back through
 * NPOI's WorkbookFactory. The singleton is swapped only inside try/finally, so each test leaves
 * the slot as it found it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using AlvaTo;
using AlvaTo.Exporter;
using AlvaTo.Models;
using EVMETOR.Core;
using MimeLio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using WebBuss.Controllers;
using Xunit;

namespace Backend.Tests.Areas.Site
{
    /// <summary>
    /// The rules the site jobs rest on, in process: the lock state that Home/GetLockerState computes from the
    /// context's LockerData (a registered state is never set here), and the workbook layout of the exporter.
    /// </summary>
    [Collection("MimeLio process-wide configuration")]
    public class SiteRuleTests
    {
        /// <summary>
        /// A 12-character serial shows only its last eight characters ("SN0123456789" gives
        /// "23456789"), a 4-character one is shown whole, and a null serial comes back as an empty
        /// string. A null state code gets the same name as "2".
        /// </summary>
        [Theory]
        [InlineData("3", "SN0123456789", "已停用", "23456789")]
        [InlineData("2", "SN01", "试用", "SN01")]
        [InlineData(null, null, "试用", "")]
        public void LockState_NamesTheStateCodeAndShowsTheLastEightCharactersOfTheSerial(string stateCode, string series, string stateName, string shown)
        {
            var saved = Singleton<IContext>.Instance;
            // The context is built without running any EVMETORContext constructor, and only
            // LockerData is filled in before the controller reads it.
            var context = (EVMETORContext)FormatterServices.GetUninitializedObject(typeof(EVMETORContext));
            context.LockerData = new LockerInfo { StateCode = stateCode, LockerNo = "L1", LockerSeriesNo = series };
            Singleton<IContext>.Instance = context;
            try
            {
                var state = JObject.Parse(new HomeController().GetLockerState().Content);
                Assert.Equal(stateName, (string)state["stateName"]);
                Assert.Equal(shown, (string)state["lockerSeriesNo"]);
                Assert.Equal("L1", (string)state["lockerNo"]);
            }
            finally
            {
                // The saved context is put back even when an assertion fails, so later tests in
                // the collection see the original one.
                Singleton<IContext>.Instance = saved;
            }
        }

        [Fact]
        public void Export_MergesTheHeadAndKeepsNumbersAsNumbersUnlessExportedAsText()
        {
            // There are two head rows. "no" has rowspan 2, and "数量" has colspan 2 over "qty" and
            // "code", which yields the merges A1:A2 and B1:C1.
            var titles = JsonConvert.DeserializeObject<List<List<Column>>>(@"[
                [{""field"":""no"",""title"":""编号"",""rowspan"":2},{""title"":""数量"",""colspan"":2},{""field"":""memo"",""title"":""备注"",""hidden"":true}],
                [{""field"":""qty"",""title"":""件数""},{""field"":""code"",""title"":""条码"",""exportVarChar"":true}]]");
            var data = JToken.Parse(@"{""rows"":[{""no"":""001"",""qty"":12.5,""code"":6901,""memo"":""x""},{""no"":""002"",""qty"":null,""code"":7}],
                                        ""footer"":[{""no"":""合计"",""qty"":12.5}]}");

            var book = WorkbookFactory.Create(new Exporter(null, new XlsExport(), new NoneCompress()).Export(data, titles, "t.xls"));

            var sheet = book.GetSheetAt(0);
            Assert.Equal(new[] { "A1:A2", "B1:C1" }, Enumerable.Range(0, sheet.NumMergedRegions).Select(i => sheet.GetMergedRegion(i).FormatAsString()));
            Assert.Equal(new[] { "编号", "数量" }, new[] { 0, 1 }.Select(x => sheet.GetRow(0).GetCell(x).StringCellValue));
            Assert.Equal(new[] { "件数", "条码" }, new[] { 1, 2 }.Select(x => sheet.GetRow(1).GetCell(x).StringCellValue));
            // Rows 0–1 are the head, 2–3 the data rows and 4 the footer. 12.5 stays numeric, 6901
            // becomes text because its column has exportVarChar, and the null qty in row 3 leaves
            // a blank cell.
            Assert.Equal(12.5, sheet.GetRow(2).GetCell(1).NumericCellValue);
            Assert.Equal("6901", sheet.GetRow(2).GetCell(2).StringCellValue);
            Assert.Equal(CellType.Blank, sheet.GetRow(3).GetCell(1).CellType);
            Assert.Equal("合计", sheet.GetRow(4).GetCell(0).StringCellValue);
            Assert.Equal(3, sheet.GetRow(0).LastCellNum);   // the hidden column is left out
            Assert.True(book.GetFontAt(sheet.GetRow(0).GetCell(0).CellStyle.FontIndex).IsBold);
        }
    }
}
