namespace AlvaTo.Bills
{
    /// <summary>
    /// 加盟店公共资料，与门店单据公共资料相同
    /// </summary>
    public interface IFCommonService : IBCommonService
    {
    }
}
