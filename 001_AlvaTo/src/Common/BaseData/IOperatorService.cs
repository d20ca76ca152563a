namespace AlvaTo.Common.BaseData
{
    /// <summary>
    /// 操作员信息
    /// </summary>
    public interface IOperatorService
    {
        /// <summary>
        /// 获取操作员名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        string GetOperatorName(string id);
    }
}
