using System;
using AlvaTo.Utils;

namespace WebBussSetup
{
    /// <summary>
    /// 连接字符串加密（与网站解密用的 AlvaTo.Utils.SIEncrypt 相同）。此处不生成、不接受任何许可证。
    /// </summary>
    public class LicenseHelper
    {
        public LicenseHelper()
        {
        }

        public static string DESEncrypt(string plain)
        {
            // Output must match SIEncrypt exactly, because the website uses it to decrypt the
            // connection string.
            return SIEncrypt.DESEncrypt(plain);
        }

        /// <summary>
        /// 安装日期的加密（t_sys_system.pos_enter_new，试用期起点）。其算法属于许可证部分，这里没有，总是拒绝。
        /// </summary>
        public static string PbEncrypt(DateTime date)
        {
            // This always throws, so every caller has to catch NotSupportedException or stop.
            throw new NotSupportedException("许可证记录不可用");
        }
    }
}
