/*
 * Column definition for a selection grid, serialized together with its owning BaseSelectViewModel.
 * Header alignment is fixed, while cell alignment can be set or derived from columntype.
 */
using System;
using AlvaTo.Utils;
using Newtonsoft.Json;

namespace AlvaTo.Models.SelectModel
{
    /// <summary>
    /// 基础自定义选择窗体模型-列定义
    /// </summary>
    [Serializable]
    public class BaseSelectViewColumn : BaseViewModel
    {
        /// <summary>
        /// An empty value means no explicit alignment, which lets the align getter choose one.
        /// </summary>
        private string _align = string.Empty;

        public virtual string title { get; set; }
        public virtual string field { get; set; }
        public virtual int width { get; set; }
        public virtual string halign { get { return "center"; } }
        public bool hidden { get; set; }
        /// <summary>
        /// 选择列表的默认列类
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public SelectType columntype { get; set; }
        /// <summary>
        /// An explicit value wins. Otherwise Amount and Qty columns align right and every other
        /// columntype aligns left. Setting "" or null goes back to the derived choice.
        /// </summary>
        public virtual string align
        {
            get
            {
                if (string.IsNullOrEmpty(this._align))
                {
                    if (this.columntype == SelectType.Amount || this.columntype == SelectType.Qty)
                    {
                        return "right";
                    }
                    else
                    {
                        return "left";
                    }
                }
                else
                {
                    return this._align;
                }
            }
            set
            {
                this._align = value;
            }
        }
    }
}
