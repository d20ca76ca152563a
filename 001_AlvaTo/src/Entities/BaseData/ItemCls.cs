/*
 * Holds one t_bd_item_cls record as virtual, settable properties (string codes and flags plus two
 * decimal rates), which ItemClsMap binds to columns.
 */
using EVMETOR.Core.Data;
using System;

namespace AlvaTo.Entities.BaseData
{
    [Serializable]
    public class ItemCls
        : BaseEntity
    {
        public virtual  string             ItemClsno   { get; set; }
        public virtual  string             ItemClsname {get; set;}
        public virtual  string             ItemFlag    {get; set;}
        public virtual  string             ClsParent   {get; set;}
        public virtual  string             DisplayFlag {get; set;}
        /// <summary>
        /// Decimals are value types, so an unset rate reads as 0, never null.
        /// </summary>
        public virtual  decimal            ProfitRate  {get; set;}
        public virtual  decimal            CompRate    {get; set;}
        public virtual  string             TransFlag   {get; set;}
    }
}
