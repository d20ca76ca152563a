/*
 * Holds a web user account record: id, name and password text, and per-area flags and logins
 * matching those in UserCookieModel. It also carries a branch flag and login, the last login IP
 * and time, a status string and an optional validity date.
 */
using System;

namespace AlvaTo.Models.Sys
{
    public class WebUserModel
    {
        public virtual string WebId { get; set; }

        public virtual string WebName { get; set; }

        public virtual string WebPwd { get; set; }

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
        /// LoginItme and ValidDate are nullable, so an account that has never logged in, or has no
        /// validity date, reads null.
        /// </summary>
        public virtual DateTime? LoginItme { get; set; }

        public virtual string sheet_branch { get; set; }

        public virtual string WebStatus { get; set; }

        public virtual DateTime? ValidDate { get; set; }
    }
}
