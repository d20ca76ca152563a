/*
 * Holds the installer's settings as static properties shared by the whole process, so every page
 * reads and overwrites the same values. Strings start empty rather than null, booleans start false
 * and numbers start at 0.
 */
using System.Collections.Generic;
using WebBussSetup.Model;

namespace WebBussSetup
{
    /// <summary>
    /// 安装程序的全局参数：App.config 或卸载注册表项读入，各向导页面填写，FrmInstall 使用
    /// </summary>
    public static class SetupConfig
    {
        /// <summary>
        /// The public setters accept null, so the empty default only guarantees a non-null value
        /// until a caller assigns one.
        /// </summary>
        public static string Brand { get; set; } = "";
        public static string AppName { get; set; } = "";
        /// <summary>
        /// 产品代码（写入 web.config 的 SysKey）
        /// </summary>
        public static string AppCode { get; set; } = "";
        /// <summary>
        /// This starts as the enum value 0 until it is assigned.
        /// </summary>
        public static ProDuctEnum AppCodeEnum { get; set; }
        public static string Version { get; set; } = "";
        public static string WebSite { get; set; } = "";
        public static string WebAddress { get; set; } = "";
        public static string LockSrvAppName { get; set; } = "";
        public static string LockSrvName { get; set; } = "";
        public static string ProductGuid { get; set; } = "";
        public static string RegKey { get; set; } = "";
        public static string CustKey { get; set; } = "";
        public static string ProductName { get; set; } = "";
        public static string AppPoolFrameworkVersion { get; set; } = "";
        public static bool DebugLog { get; set; }
        public static bool IsUpgrade { get; set; }
        /// <summary>
        /// One list instance is shared by every reader, so adding to it changes what all of them
        /// see.
        /// </summary>
        public static List<UnProductModel> UnProductList { get; set; } = new List<UnProductModel>();

        /// <summary>
        /// 网站目录
        /// </summary>
        public static string Location { get; set; } = "";
        public static string SubDir { get; set; } = "";
        public static int iLocation { get; set; }
        public static string CustName { get; set; } = "";
        public static string CustPYM { get; set; } = "";
        public static bool IsMultiDB { get; set; }

        public static string DBName { get; set; } = "";
        public static string DBPath { get; set; } = "";
        public static string DBUser { get; set; } = "";
        public static string DBUsrPwd { get; set; } = "";
        public static bool IsInstallDB { get; set; }

        public static int SitePort { get; set; }
        public static string SiteIP { get; set; } = "";
        public static bool IsDesktopLink { get; set; }
        public static string vabname { get; set; } = "";
    }
}
