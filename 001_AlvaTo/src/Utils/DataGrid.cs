/*
 * Reshapes DataTables for grid display. Summary totals the chosen numeric columns into a one-row
 * footer object and returns it together with the rows and the record count. TransferRowToColumn
 * pivots the distinct values of one column into new columns that hold summed figures, one result
 * row per group value.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace AlvaTo.Utils
{
    public static class DataGrid
    {

        /// <summary>
        /// 对DataTable进行小计处理，并将默认数据集转换为jqGrid需要的数据集
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="titleColumn">需要放置合计的字段名</param>
        /// <param name="summaryColumns">需要小计的字段名</param>
        /// <param name="isOnlySummaryRows">true-仅输出小计行；false-所有行</param>
        /// <returns></returns>
        public static object Summary(this DataTable dt, string titleColumn, string[] summaryColumns, bool isOnlySummaryRows = false)
        {
            // Requested columns missing from the table are dropped, so the lookups by name below
            // always find their column.
            summaryColumns = summaryColumns.Where(c => dt.Columns.Contains(c)).ToArray();

            var userdata = new JObject();
            userdata[titleColumn] = "合计：";
            var row = dt.NewRow();

            var items = new Dictionary<string, object>();

            var bRecompute = false;

            foreach (var item in summaryColumns)
            {
                if (dt.Columns[item].ExtendedProperties["ReComputedExpression"] != null)
                {
                    bRecompute = true;
                }
                if (dt.Columns.Contains("IsSummaryRow"))
                {
                    // When the table has an IsSummaryRow column, rows flagged true are left out so
                    // existing subtotals are not counted twice; DBNull counts as 0, so the values
                    // 10, DBNull and 5 give 15.
                    row[item] = dt.Rows.OfType<DataRow>().Where(r => !Convert.ToBoolean(r["IsSummaryRow"])).Sum(r => r[item] == DBNull.Value ? 0 : Convert.ToDecimal(r[item]));
                }
                else
                {
                    row[item] = dt.Rows.OfType<DataRow>().Sum(r => r[item] == DBNull.Value ? 0 : Convert.ToDecimal(r[item]));
                }


                items.Add(item, row[item]);
            }

            // The total row is added to the table for a moment; for columns whose
            // ReComputedExpression property is true, the value the attached row then holds
            // replaces the plain sum. Removing the row afterwards leaves the table's rows as they
            // were.
            if (bRecompute)
            {
                dt.Rows.Add(row);
                row.AcceptChanges();
                foreach (var item in summaryColumns)
                {
                    if (dt.Columns[item].ExtendedProperties["ReComputedExpression"] != null && Convert.ToBoolean(dt.Columns[item].ExtendedProperties["ReComputedExpression"]))
                    {
                        items[item] = row[item];
                    }
                }
                dt.Rows.Remove(row);
            }

            foreach (var item in summaryColumns)
            {
                // Each total is parsed as a JSON token, so 15.50 becomes a number in the footer;
                // null or DBNull becomes an empty string.
                userdata[item] = items[item] == DBNull.Value || items[item] == null ? "" : JToken.Parse(items[item].ToString());
            }

            // Copies only the rows with IsSummaryRow true, by value, into a clone of the schema;
            // without that column the flag is ignored and all rows are returned.
            if (isOnlySummaryRows && dt.Columns["IsSummaryRow"] != null)
            {
                var onlyRowTable = new DataTable();
                onlyRowTable = dt.Clone();
                var rowResult = dt.Select(string.Format(" {0}= true", "IsSummaryRow"));
                foreach (var item in rowResult)
                {
                    onlyRowTable.Rows.Add(item.ItemArray); //通过增加行的方式进行过滤，以便让新的datatabel被记录                
                }

                return new { rows = onlyRowTable, records = onlyRowTable.Rows.Count, userdata = new object[] { userdata } };
            }

            return new { rows = dt, records = dt.Rows.Count, userdata = new object[] { userdata } };
        }


        /// <summary>
        /// 透视一列值到列头
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="groupColumn">基准字段，通常是统计的行的依据字段，如商品类型编号</param>
        /// <param name="transferColumn">需要透视的字段，如日期</param>
        /// <param name="summaryColumn">需要统计的值，如销售金额、销售数量（数量字段需要数字类型）</param>
        /// <param name="newColumns">确定了哪些字段做为基础字段</param>
        /// <param name="addTotal">true-增加合计列；false-不增加</param>
        /// <returns></returns>
        public static DataTable TransferRowToColumn(this DataTable dt, string groupColumn, string transferColumn, string summaryColumn, out IList<string> newColumns, bool addTotal = true)
        {
            // newColumns is set first, so callers get an empty list even when dt lacks groupColumn
            // or transferColumn and is returned unchanged.
            newColumns = new List<string>();
            if (dt == null) throw new ArgumentException("参数dt不能为null");
            if (!dt.Columns.Contains(groupColumn)) return dt;
            if (!dt.Columns.Contains(transferColumn)) return dt;

            var ds = dt.Clone();
            // Each distinct transferColumn value becomes a column named by its text, in order of
            // first appearance, with 合计 added when addTotal is set.
            var rows2 = dt.Rows.OfType<DataRow>().GroupBy(r => r[transferColumn]);
            var tranferValues = new List<string>();
            foreach (var item in rows2)
            {
                ds.Columns.Add(item.Key.ToString());
                tranferValues.Add(item.Key.ToString());
                newColumns.Add(item.Key.ToString());
            }
            if (addTotal)
            {
                ds.Columns.Add("合计");
                newColumns.Add("合计");
            }

            var rows = dt.Rows.OfType<DataRow>().GroupBy(r => r[groupColumn]).OrderBy(r => r.Key);
            foreach (var item in rows)
            {
                var ro = ds.NewRow();
                
                // Every field except summaryColumn is copied from the group's first row, so
                // summaryColumn itself stays empty in the result.
                foreach (DataColumn i in dt.Columns)
                {
                    if (!i.ColumnName.Equals(summaryColumn))
                        ro[i.ColumnName] = item.First()[i.ColumnName];
                }

                var total = 0.0M;
                // Sums are matched by the text of the transfer value. Rows (A,Jan,10), (A,Feb,5)
                // and (B,Jan,3) give A: Jan 10, Feb 5, 合计 15 and B: Jan 3, Feb 0, 合计 3, because an
                // empty Sum is 0.
                foreach (var j in tranferValues)
                {
                    var r = item.Where(m => m[transferColumn].ToString().Equals(j)).Sum(m => Convert.ToDecimal(m[summaryColumn]));
                    total = total + r;
                    ro[j] = r;
                }

                if(addTotal)
                    ro["合计"] = total;


                ds.Rows.Add(ro);
            }
            return ds;
        }
    }
}
