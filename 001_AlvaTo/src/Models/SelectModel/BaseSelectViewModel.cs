/*
 * Base settings for a selection grid dialog, serialized to JSON by ToString. The grid options come
 * from private fields with fixed initial values and have getters only. Subclasses supply idField
 * and Prompt and add columns by overriding GetColumns, which ToString calls to refill the column
 * list before serializing.
 */
using System;
using System.Collections.Generic;
using AlvaTo.Utils;
using Newtonsoft.Json;

namespace AlvaTo.Models.SelectModel
{
    /// <summary>
    /// 基础自定义选择窗体模型
    /// </summary>
    [Serializable]
    public class BaseSelectViewModel : BaseViewModel
    {
        /// <summary>
        /// 选择窗体定义
        /// </summary>
        private bool _singleSelect = true;
        /// <summary>
        /// The options have getters only, so they cannot be assigned from outside. Only a subclass
        /// overriding the virtual ones can change what is serialized.
        /// </summary>
        public virtual bool singleSelect
        {
            get
            {
                return _singleSelect;
            }
        }

        /// <summary>
        /// 网格样式
        /// </summary>
        private bool _striped = true;
        public virtual bool striped
        {
            get
            {
                return _striped;
            }
        }
        private bool _fitColumns = false;
        public virtual bool fitColumns
        {
            get
            {
                return _fitColumns;
            }
        }
        /// <summary>
        /// 显示行号
        /// </summary>
        private bool _rownumbers = true;
        public virtual bool rownumbers
        {
            get
            {
                return _rownumbers;
            }
        }

        /// <summary>
        /// 启用分页
        /// </summary>
        private bool _pagination = true;
        public virtual bool pagination
        {
            get
            {
                return _pagination;
            }
        }

        /// <summary>
        /// 当前页码
        /// </summary>
        private int _pageNumber = 1;
        public int pageNumber
        {
            get
            {
                return _pageNumber;
            }
        }

        /// <summary>
        /// 每页条数
        /// </summary>
        private List<int> _pageList = new List<int>() { 10, 20, 30, 40, 50 };
        /// <summary>
        /// The getter hands out the field's own list, so a caller who adds to it changes the page
        /// size choices of this instance.
        /// </summary>
        public List<int> pageList
        {
            get
            {
                return _pageList;
            }
        }

        private int _pageSize = 20;

        public virtual int pageSize { get { return _pageSize; } }
        public virtual string idField { get; set; }
        private IList<BaseSelectViewColumn> _columns = new List<BaseSelectViewColumn>();
        /// <summary>
        /// 明细列定义
        /// </summary>
        public IList<IList<BaseSelectViewColumn>> columns
        {
            // The single column list is wrapped as the one row of an outer list. Each read builds
            // a new outer list around the same inner list.
            get
            {
                return new List<IList<BaseSelectViewColumn>>() { _columns };
            }
        }

        /// <summary>
        /// 输入提示
        /// </summary>
        public virtual string Prompt { get; set; }

        public virtual void GetColumns(IList<BaseSelectViewColumn> columns)
        {

        }

        /// <summary>
        /// Clearing before GetColumns stops repeated calls from piling up columns, so a second
        /// ToString on a BranchSelectViewModel still yields 8 columns, not 16. Until ToString runs,
        /// columns holds one empty row.
        /// </summary>
        public override string ToString()
        {
            this._columns.Clear();
            this.GetColumns(this._columns);
            var view = Utility.ToJson(this);
            return view;
        }
    }
}
