using System;
using System.Web;

namespace AlvaTo.Models.Sys
{
    /// <summary>
    /// A toolbar button; Method names the client-side function it calls.
    /// </summary>
    public class ButtonModel : BaseViewModel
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
        /// 客户端方法
        /// </summary>
        public virtual string Method { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public virtual string IconCls { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public virtual string Type { get; set; }
    }
}
