/*
 * Tells the data-mapping layer how ItemInfo is stored: the constructor first names the table
 * t_bd_item_info, then, for each mapped property, picks it with a lambda, names its column, sets a
 * required flag and a maximum length, and ends each chain with AddToEntityMapping. ItemNo is the
 * single property marked as primary key. After all the property chains, one more
 * AddToEntityMapping call on the map itself finishes the configuration. The map declares no
 * fields; everything it sets up is recorded through calls on the base EntityMappingConfiguration.
 */
using EVMETOR.Core.Data.Mapping;

namespace AlvaTo.Entities.BaseData
{
    /// <summary>
    /// 映射类
    /// </summary>
    public class ItemInfoMap : EntityMappingConfiguration<ItemInfo>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ItemInfoMap()
        {
            // The table name is a literal string and this is the only place the map names
            // t_bd_item_info, so renaming the table means changing just this call.
            Table("t_bd_item_info");
            // ItemNo is the only column given HasPrimaryKey in this map, so it is the key of an
            // item row; item numbers longer than 20 characters do not fit the limit set here.
            this.Property(entity => entity.ItemNo).HasColumnName("item_no").HasRequired(false).HasMaxLength(20).HasPrimaryKey().AddToEntityMapping();
            // Every chain follows the same order: property selector, column name, required flag,
            // maximum length, then AddToEntityMapping. The selector is a lambda, so renaming a
            // property on ItemInfo is caught by the compiler, but the column string does not
            // change with it and must be edited by hand.
            this.Property(entity => entity.ItemSubno).HasColumnName("item_subno").HasRequired(false).HasMaxLength(15).AddToEntityMapping();
            this.Property(entity => entity.ItemName).HasColumnName("item_name").HasRequired(false).HasMaxLength(40).AddToEntityMapping();
            // The required flag is set column by column and is not derived from the property type.
            // Most columns pass true; the ones passing false are ItemNo, ItemSubno, ItemName,
            // ItemClsno, Price, BasePrice, SalePrice, CombineSta, Status and DeptClsno.
            this.Property(entity => entity.ItemSubname).HasColumnName("item_subname").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.ItemClsno).HasColumnName("item_clsno").HasRequired(false).HasMaxLength(12).AddToEntityMapping();
            this.Property(entity => entity.ItemBrand).HasColumnName("item_brand").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.ItemBrandname).HasColumnName("item_brandname").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.UnitNo).HasColumnName("unit_no").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.ItemSize).HasColumnName("item_size").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.ProductArea).HasColumnName("product_area").HasRequired(true).HasMaxLength(18).AddToEntityMapping();
            // Decimal properties such as Price also receive a HasMaxLength value. The money and
            // rate columns in this map use 9, while the five percentage columns purchase_tax,
            // sale_tax, purchase_spec, shipment_spec and lose_rate use 5.
            this.Property(entity => entity.Price).HasColumnName("price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.BasePrice).HasColumnName("base_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.SalePrice).HasColumnName("sale_price").HasRequired(false).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.CombineSta).HasColumnName("combine_sta").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Status).HasColumnName("status").HasRequired(false).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.DisplayFlag).HasColumnName("display_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Other1).HasColumnName("other1").HasRequired(true).HasMaxLength(100).AddToEntityMapping();
            this.Property(entity => entity.Other2).HasColumnName("other2").HasRequired(true).HasMaxLength(256).AddToEntityMapping();
            this.Property(entity => entity.Other3).HasColumnName("other3").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.Num1).HasColumnName("num1").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.Num2).HasColumnName("num2").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.Num3).HasColumnName("num3").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            // The int day counts PoCycle and SoCycle carry a length of 4, which shows that the
            // length argument is given for non-string types as well as for text.
            this.Property(entity => entity.PoCycle).HasColumnName("po_cycle").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.SoCycle).HasColumnName("so_cycle").HasRequired(true).HasMaxLength(4).AddToEntityMapping();
            this.Property(entity => entity.AutominFlag).HasColumnName("automin_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.EnDis).HasColumnName("en_dis").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Direct).HasColumnName("direct").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ChangePrice).HasColumnName("change_price").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.PurchaseTax).HasColumnName("purchase_tax").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.SaleTax).HasColumnName("sale_tax").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.PurchaseSpec).HasColumnName("purchase_spec").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.ShipmentSpec).HasColumnName("shipment_spec").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.ItemSupcust).HasColumnName("item_supcust").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.MainSupcust).HasColumnName("main_supcust").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.LoseRate).HasColumnName("lose_rate").HasRequired(true).HasMaxLength(5).AddToEntityMapping();
            this.Property(entity => entity.ItemSupFlag).HasColumnName("item_sup_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ItemStock).HasColumnName("item_stock").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ItemCounter).HasColumnName("item_counter").HasRequired(true).HasMaxLength(20).AddToEntityMapping();
            this.Property(entity => entity.SupLyRate).HasColumnName("sup_ly_rate").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            // The DateTime properties BuildDate, ModifyDate and StopDate use length 8, and so do
            // TrialsDate and TrialeDate further down.
            this.Property(entity => entity.BuildDate).HasColumnName("build_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.ModifyDate).HasColumnName("modify_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.StopDate).HasColumnName("stop_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.ReturnRate).HasColumnName("return_rate").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.Abc).HasColumnName("abc").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            // Column names are not always the snake-case form of the property name: Branprice maps
            // to branch_price, Branno to branch_no and Bransale to branch_sale. When tracing a
            // database column back to the entity, search by the column string rather than by the
            // property name.
            this.Property(entity => entity.Branprice).HasColumnName("branch_price").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ItemRem).HasColumnName("item_rem").HasRequired(true).HasMaxLength(10).AddToEntityMapping();
            this.Property(entity => entity.VipPrice).HasColumnName("vip_price").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.SaleMinPrice).HasColumnName("sale_min_price").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.Branno).HasColumnName("branch_no").HasRequired(true).HasMaxLength(6).AddToEntityMapping();
            this.Property(entity => entity.CostCompute).HasColumnName("cost_compute").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.ComFlag).HasColumnName("com_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.BasePrice1).HasColumnName("base_price1").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.BasePrice2).HasColumnName("base_price2").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.BasePrice3).HasColumnName("base_price3").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.VipAccFlag).HasColumnName("vip_acc_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.VipAccNum).HasColumnName("vip_acc_num").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.DpfmType).HasColumnName("dpfm_type").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.TransPrice).HasColumnName("trans_price").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.VipPrice1).HasColumnName("vip_price1").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.VipPrice2).HasColumnName("vip_price2").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.BasePrice4).HasColumnName("base_price4").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.BuildMan).HasColumnName("build_man").HasRequired(true).HasMaxLength(30).AddToEntityMapping();
            this.Property(entity => entity.LastModiMan).HasColumnName("last_modi_man").HasRequired(true).HasMaxLength(30).AddToEntityMapping();
            this.Property(entity => entity.OrderManRate).HasColumnName("order_man_rate").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.AutoFlag).HasColumnName("auto_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.MainSaleFlag).HasColumnName("main_sale_flag").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            // TrialsDate and TrialeDate map to trial_s_date and trial_e_date, which contain an
            // underscore that the property names lack.
            this.Property(entity => entity.TrialsDate).HasColumnName("trial_s_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.TrialeDate).HasColumnName("trial_e_date").HasRequired(true).HasMaxLength(8).AddToEntityMapping();
            this.Property(entity => entity.TrialAmt).HasColumnName("trial_amt").HasRequired(true).HasMaxLength(9).AddToEntityMapping();
            this.Property(entity => entity.TrialReg).HasColumnName("trial_reg").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.Bransale).HasColumnName("branch_sale").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            this.Property(entity => entity.CardDiscount).HasColumnName("card_discount").HasRequired(true).HasMaxLength(1).AddToEntityMapping();
            // DeptClsno is the only chain here that sets no length, and it is one of the few
            // columns marked as not required.
            this.Property(entity => entity.DeptClsno).HasColumnName("dept_clsno").HasRequired(false).AddToEntityMapping();
            // This call is made on the map itself after every property chain has been added, and
            // it completes the ItemInfo configuration. New property lines belong above it, which
            // matches how both maps in this code are built.
            this.AddToEntityMapping();
        }
    }
}
