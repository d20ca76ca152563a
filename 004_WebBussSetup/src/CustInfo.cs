namespace WebBussSetup
{
    /// <summary>
    /// 已安装客户（注册表 RegKey\位置号）
    /// </summary>
    public class CustInfo
    {
        /// <summary>
        /// One installed customer. iLocation is the slot number that ends its registry key,
        /// RegKey\iLocation.
        /// </summary>
        public int iLocation;
        public string CustName;
        public string WebAddress;
        public string WebSite;
        public string AppCode;
        public string AppName;
        public string DBName;
        public string Location;
        public string ProductGuid;
    }
}
