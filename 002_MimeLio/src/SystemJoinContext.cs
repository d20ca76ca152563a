/*
 * Holds the system flavour the application is joined to and derives per-flavour login and data
 * defaults from it. Initialize reads the "SysKey" app setting and sets System, and the Current
 * accessor hands out one shared instance held in Singleton<SystemJoinContext>. The getters branch
 * on that System value to return branch-code length, default branch, default warehouse, login-page
 * system name and logo path, with empty string or 0 for flavours not listed. Call Initialize on
 * Current before reading the getters, or they see the enum's default value.
 */
using EVMETOR.Core;
using System;
using System.Configuration;

namespace MimeLio
{
    public class SystemJoinContext
    {
        /// <summary>
        /// Stays at default(SystemJoinType) until Initialize or a caller assigns it, and the
        /// default value has its own branch in several getters below.
        /// </summary>
        public SystemJoinType System { get; set; }
        /// <summary>
        /// 门店码长度 ： 0不验证
        /// </summary>
        public int BranchLength
        {
            // Returns 6 for the default value, SR9, ESTORE10 and the three ISS flavours, and 0 for
            // any other value, which the summary defines as "skip the length check".
            get
            {
                if (System == default(SystemJoinType))
                {
                    return 6;
                }
                if (System == SystemJoinType.SR9)
                {
                    return 6;
                }
                if (System == SystemJoinType.ESTORE10)
                {
                    return 6;
                }
                // These three flavours are tested against the shared Current instance's System
                // rather than this instance's, and DefaultBranch, DefaultWarehouse and
                // DefaultSystemName do the same.
                if (Current.System == SystemJoinType.ISSYYTPROV3 || Current.System == SystemJoinType.ISSYYTV3|| Current.System == SystemJoinType.ISSZMV10)
                {
                    return 6;
                }
                return 0;
            }
        }
        /// <summary>
        /// 门店码默认值:/company/branch={DefaultBranch}
        /// </summary>
        public string DefaultBranch
        {
            get
            {
                // Each flavour has its own default branch, e.g. "0000" for the default value, "00"
                // for SR9 and ESTORE10, "000" for the ISS flavours, and empty for the rest.
                if (System == default(SystemJoinType))
                {
                    return "0000";
                }
                if (System == SystemJoinType.SR9)
                {
                    return "00";
                }
                if (System == SystemJoinType.ESTORE10)
                {
                    return "00";
                }
                if (Current.System == SystemJoinType.ISSYYTPROV3 || Current.System == SystemJoinType.ISSYYTV3 || Current.System == SystemJoinType.ISSZMV10)
                {
                    return "000";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 仓储代码
        /// </summary>
        public string DefaultWarehouse
        {
            get
            {
                if (System == default(SystemJoinType))
                {
                    return "000001";
                }
                if (System == SystemJoinType.SR9)
                {
                    return "0001";
                }
                if (System == SystemJoinType.ESTORE10)
                {
                    return "000001";
                }
                if (Current.System == SystemJoinType.ISSYYTPROV3 || Current.System == SystemJoinType.ISSYYTV3 || Current.System == SystemJoinType.ISSZMV10)
                {
                    return "000001";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 登陆页系统名称
        /// </summary>
        public string DefaultSystemName
        {
            get
            {
                // Only the three ISS flavours get a login-page name; every other value, including
                // ESTORE10, yields an empty string.
                if (Current.System == SystemJoinType.ISSYYTPROV3 || Current.System == SystemJoinType.ISSYYTV3 || Current.System == SystemJoinType.ISSZMV10)
                {
                    return "供应链系统";
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 登陆页logo
        /// </summary>
        public string DefaultLogo
        {
            get
            {
                // Unlike the other getters, every check here reads this instance's System, and the
                // default value and SR9 fall through to an empty path.
                if (System == SystemJoinType.ESTORE10)
                {
                    return "/Content/login/login-logo-2.png";
                }
                if (System == SystemJoinType.ISSYYTPROV3)
                {
                    return "/Content/login/login-logo-yytprov3.png";
                }
                if (System == SystemJoinType.ISSYYTV3)
                {
                    return "/Content/login/login-logo-yytv3.png";
                }
                if (System == SystemJoinType.ISSZMV10)
                {
                    return "/Content/login/login-logo-zmv10.png";
                }
                return string.Empty;
            }
        }
        public static SystemJoinContext Current
        {
            get
            {
                // Creates the shared instance on first access; later reads return that same
                // object, so System set through Current is seen everywhere.
                if (Singleton<SystemJoinContext>.Instance == null)
                {
                    Singleton<SystemJoinContext>.Instance = new SystemJoinContext();
                }
                return Singleton<SystemJoinContext>.Instance;
            }
        }

        public void Initialize()
        {
            var sykKey = ConfigurationManager.AppSettings["SysKey"];
            // A missing or blank setting becomes empty so ToUpper below does not run on null and
            // the switch falls to its default.
            sykKey = string.IsNullOrWhiteSpace(sykKey) ? string.Empty : sykKey;
            var baseName = AppDomain.CurrentDomain.BaseDirectory;
            // Matching is case-insensitive, e.g. "issyytv3" sets ISSYYTV3.
            switch (sykKey.ToUpper())
            {
                case "ESTORE10":
                    System = SystemJoinType.ESTORE10;
                    break;
                case "ISSYYTPROV3":
                    System = SystemJoinType.ISSYYTPROV3;
                    break;
                case "ISSYYTV3":
                    System = SystemJoinType.ISSYYTV3;
                    break;
                case "ISSZMV10":
                    System = SystemJoinType.ISSZMV10;
                    break;
                // Empty or unrecognised keys select ESTORE10, so after Initialize System never
                // keeps its default value; the switch has no SR9 case.
                default:
                    System = SystemJoinType.ESTORE10;
                    break;
            }
        }
    }
}
