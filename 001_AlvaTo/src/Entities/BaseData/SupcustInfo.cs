/*
 * Holds one t_bd_supcust_info record as virtual, settable properties, which SupcustInfoMap binds
 * to columns with supcust_no as the key. Most properties are strings. Amounts and rates such as
 * CreditAmt and SupLyRate are decimals, PurchaseDay and PoCycle are ints, and four properties are
 * DateTime. Being value types, the decimal, int and DateTime properties can never hold null, so an
 * unset one reads as its type's default.
 */
using EVMETOR.Core.Data;
using System;

namespace AlvaTo.Entities.BaseData
{
    [Serializable]
    public class SupcustInfo
        : BaseEntity
    {
        public virtual  string             SupcustNo         {get; set;}       
        public virtual  string             SupcustFlag       {get; set;}
        public virtual  string             SupName           {get; set;} 
        public virtual  string             RegionNo          {get; set;}
        public virtual  string             SupType           {get; set;}
        public virtual  string             SupMan            {get; set;}
        public virtual  string             SupAddr           {get; set;}
        public virtual  string             Zip               {get; set;}
        public virtual  string             SupEmail          {get; set;}
        public virtual  string             SupTel            {get; set;}
        public virtual  string             SupFax             {get; set;}
        public virtual  string             SupAcctBack       {get; set;}
        public virtual  string             SupAcctNo         {get; set;}
        public virtual  string             SupTaxNo          {get; set;}
        public virtual  string             DisplayFlag       {get; set;}
        public virtual  string             CheckOutFlag      {get; set;}
        /// <summary>
        /// CheckOutDate is a decimal, not a DateTime, so it holds a number rather than a calendar
        /// value. CheckOutDay beside it is also a decimal.
        /// </summary>
        public virtual  decimal            CheckOutDate      {get; set;}
        public virtual  decimal            CheckOutDay       {get; set;}
        public virtual  decimal            CreditAmt         {get; set;}
        public virtual  string             Other1            {get; set;}
        public virtual  string             Other2            {get; set;}
        public virtual  string             Other3            {get; set;}
        public virtual  string             SubNo             {get; set;}
        public virtual  string             PayFlag           {get; set;}
        public virtual  string             OrderFlag         {get; set;}
        /// <summary>
        /// PurchaseDay and PoCycle are ints that read 0 when unset, unlike the decimal day fields
        /// such as CheckOutDay.
        /// </summary>
        public virtual  int                PurchaseDay       {get; set;}
        public virtual int                 PoCycle           {get; set;}
        public virtual  string             AccLevel          {get; set;}
        public virtual  string             RegType           {get; set;}
        public virtual  string             OperId            {get; set;}
        public virtual  string             PurchaseWeek      {get; set;}
        public virtual  string             SaleWay           {get; set;}
        public virtual  string             Shopcard          {get; set;}
        /// <summary>
        /// ModifyDate is a non-nullable DateTime, so a new instance that never sets it carries
        /// DateTime.MinValue, which is a real value rather than an absent one.
        /// </summary>
        public virtual  DateTime             ModifyDate        {get; set;}
        public virtual  string             SettleBranch      {get; set;}
        public virtual  string             ComFlag           {get; set;}
        public virtual  string             Mobile            {get; set;}
        public virtual  decimal            SupLyAmt          {get; set;}
        public virtual  string             CustClsno         {get; set;}
        public virtual  decimal            SupLyRate         {get; set;}
        /// <summary>
        /// ValidDate follows the same default rule as ModifyDate.
        /// </summary>
        public virtual  DateTime             ValidDate         {get; set;}
        public virtual  string             Status            {get; set;}
        /// <summary>
        /// FmsDate and FmeDate also default to DateTime.MinValue. They map to the columns fm_s_date
        /// and fm_e_date.
        /// </summary>
        public virtual  DateTime             FmsDate           {get; set;}
        public virtual  DateTime             FmeDate           {get; set;}
        public virtual  string             FkFlag            {get; set;}
        public virtual  string             RebateWay         {get; set;}
    }
}
