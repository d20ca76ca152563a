using System;

namespace AlvaTo.Models
{
    /// <summary>
    /// 配置信息
    /// </summary>
    [Serializable]
    public class Setting : ISetting
    {
        /// <summary>
        /// Key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }
    }
}
