namespace AlvaTo
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 网站版本号在t_sys_system中的参数编号(sys_var_id)
        /// </summary>
        public static string Version_Name = "web_version";

        /// <summary>
        /// 升级记录(t_web_version_log.web_sys_name)中的系统名，升级时按接入的系统设置
        /// </summary>
        public static string DB_Parameter_Name = string.Empty;
    }
}
