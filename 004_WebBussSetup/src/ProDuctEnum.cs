namespace WebBussSetup
{
    /// <summary>
    /// 产品代码，名称与 App.config 的 AppCode 相同（web.config SysKey）
    /// </summary>
    public enum ProDuctEnum
    {
        ISSYYTPROV3,
        ISSYYTV3,
        ISSZMV10
    }
}
