/*
 * Serializable model carrying three strings: a parameter name, its value and its explanation.
 */
using System;

namespace AlvaTo.Models.Sys
{
    [Serializable]
    public class SysParameterModel : BaseViewModel
    {
        public virtual string Parameter { get; set; }
        public virtual string Value { get; set; }
        public virtual string Explain { get; set; }
    }
}
