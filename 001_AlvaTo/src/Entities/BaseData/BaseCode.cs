/*
 * Carries six string properties, all nullable, with no key, mapping or behaviour declared in the
 * class.
 */
using System;
using EVMETOR.Core.Data;

namespace AlvaTo.Entities.BaseData
{
    /// <summary>
    /// 基础代码，属性与BaseCodeModel一一对应
    /// </summary>
    [Serializable]
    public class BaseCode : BaseEntity
    {
        public virtual string TypeNo { get; set; }
        public virtual string CodeId { get; set; }
        public virtual string CodeName { get; set; }
        public virtual string EnglishName { get; set; }
        public virtual string CodeType { get; set; }
        public virtual string Memo { get; set; }
    }
}
