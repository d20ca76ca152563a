/*
 * Holds one menu entry as stored settings: ids, codes, display names, type and opening options,
 * several string flags, an icon name, a system number and a decimal SortNo. It is serializable,
 * inherits BaseViewModel and has no logic of its own.
 */
using System;

namespace AlvaTo.Models.Sys
{
    [Serializable]
    public class MenuModel : BaseViewModel
    {
        public virtual string MenuId { get; set; }

        public virtual string MenuName { get; set; }

        public virtual string MenuCode { get; set; }

        public virtual string MenuType { get; set; }

        public virtual string OpenType { get; set; }

        public virtual string OpenParameter { get; set; }

        public virtual string Branflag { get; set; }

        public virtual string NormalFlag { get; set; }

        public virtual string Flag1 { get; set; }

        public virtual string Flag2 { get; set; }

        public virtual string Flag3 { get; set; }

        public virtual string Memo { get; set; }

        public virtual string MenuDfName { get; set; }

        public virtual string MenuRem { get; set; }

        public virtual string IcoName { get; set; }

        public virtual decimal SortNo { get; set; }
        
        public virtual string SystemNo { get; set; }
    }
}
