/*
 * Holds one t_web_chopgoods_info record, bound by tWebCutgoodsMap, with sheet_no as its key.
 * Property names are the column names themselves, lowercase with underscores, except UserType,
 * whose column is also named UserType. The DateTime, decimal and int properties are value types,
 * so unset ones read as their type defaults.
 */
using System;
using EVMETOR.Core.Data;

namespace AlvaTo.Entities.Merchant
{
    [Serializable]
    public class CutgoodsInfo
        : BaseEntity
    {
        public virtual  string             sheet_no                         {get; set;}       
        public virtual  string             item_no                          {get; set;}     
        public virtual  string             item_size                        {get; set;}     
        public virtual  decimal            purchase_qty                     {get; set;}     
        public virtual  DateTime           begin_date                       {get; set;}     
        public virtual  DateTime           end_date                         {get; set;}     
        public virtual  DateTime           oper_date                        {get; set;}     
        public virtual  int                delivery_cycle                   {get; set;}     
        public virtual  string             approve_flag                     {get; set;}     
        public virtual  string             oper_id                          {get; set;}     
        public virtual  string             UserType                         {get; set;}
        public virtual  string             memo                             {get; set;}     
     }
}
