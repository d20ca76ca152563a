/*
 * Carries the values kept in a login cookie: user id, token, session, per-area flags and logins,
 * and an expiry time. InitializeCS resets a default identity. Each Set method marks one area as
 * logged in and sets UpdateCookie, which tells the caller the cookie must be rewritten.
 */
using System;

namespace AlvaTo.Models.Sys
{
    public class UserCookieModel
    {
        public string UserId { get; set; }

        public string EncryptPwd { get; set; }

        public DateTime ExpiredTime { get; set; }

        public string TokenId { get; set; }

        public string SessionId { get; set; }

        public string OperClass { get; set; }

        public virtual string SupcustFlag { get; set; }

        public virtual string ReportFlag { get; set; }

        public virtual string WholesaleFlag { get; set; }

        public virtual string SheetFlag { get; set; }

        public virtual string LoginSupcust { get; set; }

        public virtual string LoginReport { get; set; }

        public virtual string LoginWholesale { get; set; }

        public virtual string LoginSheet { get; set; }

        public virtual string sheet_branch { get; set; }

        public virtual string IndexFlag { get; set; }

        ////////////////////
        ///页面传值属性
        ///
        public virtual bool UpdateCookie { get; set; }//是否需要更新浏览器的cookie

        public UserCookieModel()
        {

        }

        /// <summary>
        /// Returns this so the call can be chained onto the constructor. It clears token, session
        /// and password to empty strings but leaves every area flag and login untouched.
        /// </summary>
        public UserCookieModel InitializeCS()
        {
            this.UserId = "CS0000";
            this.OperClass = "2";
            this.TokenId = "";
            this.SessionId = "";
            this.EncryptPwd = "";
            // Expiry is one day after the current local time, computed at the moment of the call.
            this.ExpiredTime = DateTime.Now.AddDays(1);
            this.UpdateCookie = false;
            return this;
        }

        /// <summary>
        /// Sets only the supplier flag and login. Flags set by earlier calls stay, so calling
        /// SetSupplier and then SetReport leaves both SupcustFlag and ReportFlag at "1".
        /// </summary>
        public void SetSupplier(string loginSupcust)
        {
            this.UserId = "CS0000";
            this.OperClass = "2";
            this.SupcustFlag = "1";
            this.LoginSupcust = loginSupcust;
            this.ExpiredTime = DateTime.Now.AddDays(1);
            this.UpdateCookie = true;
        }

        public void SetReport(string loginReport)
        {
            this.UserId = "CS0000";
            this.OperClass = "2";
            this.ReportFlag = "1";
            this.LoginReport = loginReport;
            this.ExpiredTime = DateTime.Now.AddDays(1);
            this.UpdateCookie = true;
        }

        /// <summary>
        /// Like SetSupplier and SetReport, this sets only its own flag, SheetFlag, so
        /// anything that checks SheetFlag sees the sheet login.
        /// </summary>
        public void SetSheet(string loginSheet,string SheetBranch)
        {
            this.UserId = "CS0000";
            this.OperClass = "2";
            this.SheetFlag = "1";
            this.LoginSheet = loginSheet;
            // The branch passed in is stored as is, with no check for null or empty.
            this.sheet_branch = SheetBranch;
            this.ExpiredTime = DateTime.Now.AddDays(1);
            this.UpdateCookie = true;
        }
    }
}
