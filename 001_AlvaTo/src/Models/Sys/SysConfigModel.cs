namespace AlvaTo.Models.Sys
{
    /// <summary>
    /// 个性化网站配置(t_sys_system中的iss_web_name、iss_web_logo、iss_web_logo_flag)
    /// </summary>
    public class SysConfigModel
    {
        /// <summary>
        /// 系统名称
        /// </summary>
        public virtual string SystemName { get; set; }
        /// <summary>
        /// 登录Logo地址
        /// </summary>
        public virtual string WebLogo { get; set; }
        /// <summary>
        /// 是否使用自定义Logo(1=是)
        /// </summary>
        public virtual string WebLogoFlag { get; set; }
    }
}
