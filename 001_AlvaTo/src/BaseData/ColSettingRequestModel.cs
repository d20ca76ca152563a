using System.Security.Cryptography;
using System.Web.Script.Serialization;
using AlvaTo.Models;
using AlvaTo.Utils;
using Newtonsoft.Json;
namespace AlvaTo.BaseData
{
    /// <summary>
    /// 列设置请求参数
    /// </summary>
    public class ColSettingRequestModel
    {

        /// <summary>
        /// 表格id
        /// </summary>
        public string GridID { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string OperID { get; set; }

        /// <summary>
        /// 报表名称
        /// </summary>
        public string ReportName { get; set; }

        /// <summary>
        /// displayColumns
        /// </summary>
        public string displayColumns { get; set; }
        /// <summary>
        /// hideColumns
        /// </summary>
        public string hideColumns { get; set; }
        /// <summary>
        /// 表格列设置
        /// </summary>
        public string GridColumns { get; set; }

        /// <summary>
        /// 全部列
        /// </summary>
        public string ColSettings { get; set; }
        
    }
}
