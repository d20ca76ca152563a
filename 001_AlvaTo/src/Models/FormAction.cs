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
        add,
        /// <summary>
        /// 修改
        /// </summary>
        [Description("修改")]
        update,
        /// <summary>
        /// 删除
        /// </summary>
        [Description("删除")]
        delete,
        /// <summary>
        /// 批量删除
        /// </summary>
        [Description("批量删除")]
        batchDelete,
        /// <summary>
        /// 启用
        /// </summary>
        [Description("启用")]
        enable,
        /// <summary>
        /// 停用
        /// </summary>
        [Description("停用")]
        disable,
        /// <summary>
        /// 审核
        /// </summary>
        [Description("审核")]
        audit,
        /// <summary>
        /// 反审核
        /// </summary>
        [Description("反审核")]
        unAudit,
        /// <summary>
        /// 作废
        /// </summary>
        [Description("作废")]
        cancel,
        /// <summary>
        /// 复制
        /// </summary>
        [Description("复制")]
        copy,
        /// <summary>
        /// 处理
        /// </summary>
        [Description("处理")]
        handle,
        /// <summary>
        /// 提交
        /// </summary>
        [Description("提交")]
        submit,
        /// <summary>
        /// 收货
        /// </summary>
        [Description("收货")]
        receiving,
        /// <summary>
        /// 退货
        /// </summary>
        [Description("退货")]
        refund
    };

}
