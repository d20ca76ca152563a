using System;

namespace AlvaTo.Models.Sys
{
    /// <summary>
    /// An entry in the role permission tree; ParentId links it to its parent menu and Order sorts
    /// it among siblings.
    /// </summary>
    [Serializable]
    public class RoleMenuModel : BaseViewModel
    {
        /// <summary>
        /// 编码
        /// </summary>
        public virtual string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public virtual string Type { get; set; }

        /// <summary>
        /// 父菜单
        /// </summary>
        public virtual string ParentId { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public virtual string Url { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public virtual decimal Order { get; set; }

        /// <summary>
        /// 样式
        /// </summary>
        public virtual string IconCls { get; set; }

        /// <summary>
        /// 角色类型：1-菜单 2-控件
        /// </summary>
        public virtual string RoleType { get; set; }

        /// <summary>
        /// 显示网页查看
        /// </summary>
        public virtual bool IsShowPage { get; set; }
    }
}
