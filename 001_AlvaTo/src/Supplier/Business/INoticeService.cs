namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// 供货通知书服务
    /// </summary>
    public interface INoticeService
    {
    }
}
