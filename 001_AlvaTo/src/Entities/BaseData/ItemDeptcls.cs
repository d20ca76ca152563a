/*
 * Holds one t_bd_item_deptcls record as three string properties, a code, a name and a parent code,
 * which ItemDeptclsMap binds to columns.
 */
using EVMETOR.Core.Data;
using System;

namespace AlvaTo.Entities.BaseData
{
    [Serializable]
    public class ItemDeptcls
        : BaseEntity
    {
        public virtual  string             ItemDeptclsno       { get; set; }
        public virtual  string             ItemDeptclsname     { get; set; }
        public virtual  string             DeptclsParent       { get; set; }
    }
}
