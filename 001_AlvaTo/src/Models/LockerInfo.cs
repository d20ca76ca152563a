/*
 * Holds one locker site's details as ten string properties, with no logic or checks.
 */
using System.Web;


namespace AlvaTo.Models
{
    /// <summary>
    /// 锁柜站点信息
    /// </summary>
    public class LockerInfo
    {
        public string StateCode { get; set; }
        public string LockerType { get; set; }
        public string LockerNo { get; set; }
        public string LockerSeriesNo { get; set; }
        public string Certigier { get; set; }
        /// <summary>
        /// RegistCount, RegistTime and BoughtTime are strings, so counts and dates are kept exactly
        /// as given and never parsed.
        /// </summary>
        public string RegistCount { get; set; }
        public string LockerArea { get; set; }
        public string RegistTime { get; set; }
        /// <summary>
        /// 购入日期
        /// </summary>
        public string BoughtTime { get; set; }
        public string AgentOfLocker { get; set; }
    }
}
