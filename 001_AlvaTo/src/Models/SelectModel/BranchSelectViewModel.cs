/*
 * Selection dialog for branches. It uses BranchNo as the row id, a fixed prompt and eight fixed
 * columns.
 */
using System.Collections.Generic;
using AlvaTo.Utils;

namespace AlvaTo.Models.SelectModel
{
    /// <summary>
    /// 门店选择窗体
    /// </summary>
    public class BranchSelectViewModel : BaseSelectViewModel
    {
        /// <summary>
        /// Only the getter is overridden, so reads always give BranchNo whatever is assigned
        /// through the inherited setter.
        /// </summary>
        public override string idField
        {
            get
            {
                return "BranchNo";
            }
        }

        public override string Prompt
        {
            get
            {
                return "门店编码，门店名称";
            }
        }
    
        /// <summary>
        /// Three of the eight columns are hidden (DcNo, SeriesTypeNo and SeriesNo), leaving five
        /// visible. Each hidden code column sits just before its visible name column. None sets
        /// align, so each takes the alignment derived from its columntype.
        /// </summary>
        public override void GetColumns(IList<BaseSelectViewColumn> columns)
        {
            columns.Add(new BaseSelectViewColumn() { title = "门店编码", field = "BranchNo", width = 80 });
            columns.Add(new BaseSelectViewColumn() { title = "门店名称", field = "BranchName", width = 120 });
            columns.Add(new BaseSelectViewColumn() { title = "配送中心编码", field = "DcNo", width = 0, hidden = true });
            columns.Add(new BaseSelectViewColumn() { title = "配送中心", field = "DcName", width = 80 });
            columns.Add(new BaseSelectViewColumn() { title = "小分类编码", field = "SeriesTypeNo", width = 80, hidden = true });
            columns.Add(new BaseSelectViewColumn() { title = "小分类", field = "SeriesTypeName", width = 80 });
            columns.Add(new BaseSelectViewColumn() { title = "大分类编码", field = "SeriesNo", width = 0, hidden = true });
            columns.Add(new BaseSelectViewColumn() { title = "大分类", field = "SeriesName", width = 80 });
        }

    }
}
