/*
 * Holds one web menu entry: id, name, type, class, icon, URL, a parent id for building a tree, two
 * visibility bools, a decimal sort number and five free string fields. It has no logic of its own.
 */
namespace AlvaTo.Models.Sys
{
    public class WebMenuModel
    {
        public virtual string MenuId { get; set; }

        public virtual string MenuName { get; set; }

        public virtual string MenuType { get; set; }

        public virtual string MenuClass { get; set; }

        public virtual string MenuIcon { get; set; }

        public virtual string MenuUrl { get; set; }

        public virtual string ParentId { get; set; }

        public virtual bool IsShowPage { get; set; }

        public virtual bool IsShowAdmin { get; set; }

        public virtual decimal SortNo { get; set; }

        public virtual string Other1 { get; set; }

        public virtual string Other2 { get; set; }

        public virtual string Other3 { get; set; }

        public virtual string Other4 { get; set; }

        public virtual string Other5 { get; set; }
    }
}
