/*
 * Declares WebUser, a serializable BaseEntity made only of virtual auto-properties: mostly
 * strings, plus two nullable DateTime values. It holds no logic of its own.
 */
using System;
using EVMETOR.Core;
using EVMETOR.Core.Utils;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.Sys
{
    /// <summary>
    /// 用户表
    /// </summary>
    [Serializable]
    public class WebUser : BaseEntity
    {
        #region Model

        public virtual string WebId { get; set; }
        public virtual string WebName { get; set; }
        public virtual string WebPwd { get; set; }
        /// <summary>
        /// Each of SupcustFlag, ReportFlag, WholesaleFlag, SheetFlag and BranchFlag has a
        /// counterpart with the same stem prefixed by Login, from LoginSupcust through LoginBranch.
        /// </summary>
        public virtual string SupcustFlag { get; set; }
        public virtual string ReportFlag { get; set; }
        public virtual string WholesaleFlag { get; set; }
        public virtual string SheetFlag { get; set; }
        public virtual string BranchFlag { get; set; }
        public virtual string LoginSupcust { get; set; }
        public virtual string LoginReport { get; set; }
        public virtual string LoginWholesale { get; set; }
        public virtual string LoginSheet { get; set; }
        public virtual string LoginBranch { get; set; }
        public virtual string IndexFlag { get; set; }
        public virtual string UserIp { get; set; }
        /// <summary>
        /// LoginItme and ValidDate are nullable, so unset values stay null rather than
        /// DateTime.MinValue.
        /// </summary>
        public virtual DateTime? LoginItme { get; set; }
        public virtual string sheet_branch { get; set; }
        public virtual string WebStatus { get; set; }
        public virtual DateTime? ValidDate { get; set; }
        #endregion
    }

}
