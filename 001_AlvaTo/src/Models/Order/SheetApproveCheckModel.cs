namespace AlvaTo.Models.Order
{
    /// <summary>
    /// 审批结果
    /// </summary>
    public class SheetApproveCheckModel
    {
        /// <summary>
        /// 标志
        /// </summary>
        public string result { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public string message { get; set; }
    }
}
