/*
 * Carries one item master record as a flat set of virtual auto-properties with no behaviour, so a
 * derived type can override any member. Codes and flags are strings, and prices, rates and
 * quantities are non-nullable decimals. Cycles are ints, and every date is a non-nullable
 * DateTime.
 */
using System;
namespace AlvaTo.Models.BaseData
{
    public class ItemInfoModel
    {
        public virtual string ItemNo { get; set; }
        public virtual string ItemSubno { get; set; }
        public virtual string ItemName { get; set; }
        public virtual string ItemSubname { get; set; }
        public virtual string ItemClsno { get; set; }
        public virtual string ItemBrand { get; set; }
        public virtual string ItemBrandname { get; set; }
        public virtual string UnitNo { get; set; }
        public virtual string ItemSize { get; set; }
        public virtual string ProductArea { get; set; }
        /// <summary>
        /// Price, BasePrice and SalePrice are non-nullable decimals, so an item whose price was
        /// never set reads 0, the same as a real zero price.
        /// </summary>
        public virtual decimal Price { get; set; }
        public virtual decimal BasePrice { get; set; }
        public virtual decimal SalePrice { get; set; }
        public virtual string CombineSta { get; set; }
        public virtual string Status { get; set; }
        public virtual string DisplayFlag { get; set; }
        public virtual string Other1 { get; set; }
        public virtual string Other2 { get; set; }
        public virtual string Other3 { get; set; }
        /// <summary>
        /// Num1 to Num3 are numeric slots alongside the text slots Other1 to Other3, and this class
        /// assigns them no meaning.
        /// </summary>
        public virtual decimal Num1 { get; set; }
        public virtual decimal Num2 { get; set; }
        public virtual decimal Num3 { get; set; }
        /// <summary>
        /// PoCycle and SoCycle are whole-number ints, unlike the decimal fields around them.
        /// </summary>
        public virtual int PoCycle { get; set; }
        public virtual int SoCycle { get; set; }
        public virtual string AutominFlag { get; set; }
        public virtual string EnDis { get; set; }
        public virtual string Direct { get; set; }
        public virtual string ChangePrice { get; set; }
        /// <summary>
        /// PurchaseTax and SaleTax are stored as given, and nothing here converts between
        /// percentages and fractions.
        /// </summary>
        public virtual decimal PurchaseTax { get; set; }
        public virtual decimal SaleTax { get; set; }
        public virtual decimal PurchaseSpec { get; set; }
        public virtual decimal ShipmentSpec { get; set; }
        public virtual string ItemSupcust { get; set; }
        public virtual string MainSupcust { get; set; }
        public virtual decimal LoseRate { get; set; }
        public virtual string ItemSupFlag { get; set; }
        public virtual string ItemStock { get; set; }
        public virtual string ItemCounter { get; set; }
        public virtual decimal SupLyRate { get; set; }
        /// <summary>
        /// BuildDate, ModifyDate and StopDate, like TrialsDate and TrialeDate below, are plain
        /// DateTime values. An unset one holds DateTime.MinValue, not null, unlike the nullable
        /// dates in BranchInfoModel.
        /// </summary>
        public virtual DateTime BuildDate { get; set; }
        public virtual DateTime ModifyDate { get; set; }
        public virtual DateTime StopDate { get; set; }
        public virtual decimal ReturnRate { get; set; }
        public virtual string Abc { get; set; }
        public virtual string Branprice { get; set; }
        public virtual string ItemRem { get; set; }
        public virtual decimal VipPrice { get; set; }
        public virtual decimal SaleMinPrice { get; set; }
        public virtual string Branno { get; set; }
        public virtual string CostCompute { get; set; }
        public virtual string ComFlag { get; set; }
        /// <summary>
        /// BasePrice1 to BasePrice4 and VipPrice1 and VipPrice2 are independent fields. Nothing
        /// here derives them from BasePrice or VipPrice.
        /// </summary>
        public virtual decimal BasePrice1 { get; set; }
        public virtual decimal BasePrice2 { get; set; }
        public virtual decimal BasePrice3 { get; set; }
        public virtual string VipAccFlag { get; set; }
        public virtual decimal VipAccNum { get; set; }
        public virtual string DpfmType { get; set; }
        public virtual decimal TransPrice { get; set; }
        public virtual decimal VipPrice1 { get; set; }
        public virtual decimal VipPrice2 { get; set; }
        public virtual decimal BasePrice4 { get; set; }
        public virtual string BuildMan { get; set; }
        public virtual string LastModiMan { get; set; }
        public virtual decimal OrderManRate { get; set; }
        public virtual string AutoFlag { get; set; }
        public virtual string MainSaleFlag { get; set; }
        public virtual string SeasonNo { get; set; }
        public virtual DateTime TrialsDate { get; set; }
        public virtual DateTime TrialeDate { get; set; }
        public virtual decimal TrialAmt { get; set; }
        public virtual string TrialReg { get; set; }
        public virtual string Bransale { get; set; }
        public virtual string CardDiscount { get; set; }
        /// <summary>
        /// 默认销售分类(小分类)
        /// </summary>
        public virtual string DeptClsno { get; set; }
    }
}
