namespace WebBussSetup.Model
{
    /// <summary>
    /// 要卸载的产品
    /// </summary>
    public class UnProductModel
    {
        /// <summary>
        /// Plain data holder. Every property stays null until the caller sets it.
        /// </summary>
        public string Name { get; set; }
        public string WebSite { get; set; }
        public string Location { get; set; }
        public string Guid { get; set; }
        /// <summary>
        /// 桌面快捷方式名称（AppName + " " + ProductName）
        /// </summary>
        public string ProductName { get; set; }
    }
}
