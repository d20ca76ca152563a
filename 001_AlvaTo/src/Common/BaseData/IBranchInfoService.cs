namespace AlvaTo.Common.BaseData
{
    /// <summary>
    /// 门店信息
    /// </summary>
    public interface IBranchInfoService
    {
        /// <summary>
        /// 根据门店编码获取门店名称
        /// </summary>
        /// <param name="id">门店号</param>
        /// <returns>门店名称</returns>
        string GetBranchName(string id);
    }
}
