using System.ComponentModel;

namespace AlvaTo.Models
{
    /// <summary>
    /// 增加修改删除等操作
    /// </summary>
    public enum FormAction
    {
        /// <summary>
        /// 增加
        /// </summary>
        [Description("添加")]
        Add,
        /// <summary>
        /// 修改
        /// </summary>
        [Description("修改")]
        Update,
        /// <summary>
        /// 删除
        /// </summary>
        [Description("删除")]
        Delete,
        /// <summary>
        /// 批量删除
        /// </summary>
        [Description("批量删除")]
        BatchDelete,
        /// <summary>
        /// 启用
        /// </summary>
        [Description("启用")]
        Enable,
        /// <summary>
        /// 停用
        /// </summary>
        [Description("停用")]
        Disable,
        /// <summary>
        /// 审核
        /// </summary>
        [Description("审核")]
        Audit,
        /// <summary>
        /// 反审核
        /// </summary>
        [Description("反审核")]
        UnAudit,
        /// <summary>
        /// 作废
        /// </summary>
        [Description("作废")]
        Cancel,
        /// <summary>
        /// 复制
        /// </summary>
        [Description("复制")]
        Copy,
        /// <summary>
        /// 处理
        /// </summary>
        [Description("处理")]
        Handle,
        /// <summary>
        /// 提交
        /// </summary>
        [Description("提交")]
        Submit,
        /// <summary>
        /// 收货
        /// </summary>
        [Description("收货")]
        Receiving,
        /// <summary>
        /// 退货
        /// </summary>
        [Description("退货")]
        Refund,
        [Description("编辑")]
        Edit,
        [Description("审核")]
        Verify,
        [Description("修改")]
        Modify,
        [Description("确认")]
        Confirm,
        [Description("新建")]
        Create,
        [Description("新增")]
        Insert,
        [Description("收货")]
        Receive
    };

}
