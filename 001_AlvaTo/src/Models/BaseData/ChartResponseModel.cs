/*
 * Response shape for chart data: a success flag, a message, and category and series lists.
 * ToString renders the object through Utility.ToJson.
 */
using System;
using System.Collections.Generic;
using AlvaTo.Utils;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// 图表响应模型
    /// </summary>
    [Serializable]
    public class ChartResponseModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public List<object> Categories { get; set; }
        public List<object> Series { get; set; }

        /// <summary>
        /// The defaults are success, an empty message and empty lists, so an untouched instance
        /// holds empty lists rather than null.
        /// </summary>
        public ChartResponseModel()
        {
            this.Success = true;
            this.Message = string.Empty;
            this.Categories = new List<object>();
            this.Series = new List<object>();
        }

        public override string ToString()
        {
            return Utility.ToJson(this);
        }
    }
}
