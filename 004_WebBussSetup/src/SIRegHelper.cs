/*
 * Reads, writes and deletes registry values under HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER, and
 * each public method resolves its text path through OpenKey and disposes the key afterwards. The
 * read helpers let a bad root name throw, while SetRegistryKey catches every failure, logs it and
 * returns 0.
 */
using System;
using Microsoft.Win32;

namespace WebBussSetup
{
    /// <summary>
    /// 注册表读写，路径以根键名开头，如 HKEY_LOCAL_MACHINE\SOFTWARE\...
    /// (Mono 把注册表放在它的 registry 文件夹里，MONO_REGISTRY_PATH 可另指)
    /// </summary>
    public static class SIRegHelper
    {
        private static RegistryKey OpenKey(string keyPath, bool create)
        {
            // Root names match in any case, and a trailing backslash is dropped, so
            // "HKEY_CURRENT_USER\Software\" opens Software; a path with no backslash, such as a
            // bare root name, throws below.
            string path = keyPath.Trim().TrimEnd('\\');
            int i = path.IndexOf('\\');
            RegistryKey root;
            switch (i < 0 ? "" : path.Substring(0, i).ToUpper())
            {
                case "HKEY_LOCAL_MACHINE":
                    root = Registry.LocalMachine;
                    break;
                case "HKEY_CURRENT_USER":
                    root = Registry.CurrentUser;
                    break;
                default:
                    throw new ArgumentException("注册表路径错误：" + keyPath);
            }
            string sub = path.Substring(i + 1);
            // CreateSubKey makes any missing levels, while OpenSubKey opens the key for writing
            // and gives null when it is missing, which the callers test.
            return create ? root.CreateSubKey(sub) : root.OpenSubKey(sub, true);
        }

        /// <summary>
        /// 项存在且有该值
        /// </summary>
        public static bool IsRegKeyExists(string keyPath, string valueName)
        {
            using (RegistryKey key = OpenKey(keyPath, false))
            {
                return key != null && key.GetValue(valueName) != null;
            }
        }

        public static bool IsRegPathExists(string keyPath)
        {
            using (RegistryKey key = OpenKey(keyPath, false))
            {
                return key != null;
            }
        }

        public static string GetRegistryKey(string keyPath, string valueName, string defaultValue)
        {
            using (RegistryKey key = OpenKey(keyPath, false))
            {
                object value = key == null ? null : key.GetValue(valueName);
                // A non-string value comes back through ToString, so a DWORD 5 reads as "5".
                return value == null ? defaultValue : value.ToString();
            }
        }

        /// <summary>
        /// 写字符串值（项不存在时创建），成功返回1，失败返回0
        /// </summary>
        public static int SetRegistryKey(string keyPath, string valueName, string value)
        {
            try
            {
                using (RegistryKey key = OpenKey(keyPath, true))
                {
                    // A null value is stored as an empty string.
                    key.SetValue(valueName, value ?? "", RegistryValueKind.String);
                }
                return 1;
            }
            catch (Exception ex)
            {
                SILogger.WriteLog("写注册表失败：" + keyPath + " " + valueName + " " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// 删除 parentPath 下的 subKeyName 及其所有子项；不存在时不做什么
        /// </summary>
        public static void DelRegistryTree(string parentPath, string subKeyName)
        {
            using (RegistryKey key = OpenKey(parentPath, false))
            {
                if (key != null && !string.IsNullOrEmpty(subKeyName))
                {
                    // Passing false means a missing subkey raises no error.
                    key.DeleteSubKeyTree(subKeyName, false);
                }
            }
        }
    }
}
