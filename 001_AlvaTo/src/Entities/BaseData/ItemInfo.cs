using System;

using EVMETOR.Core.Data;

namespace AlvaTo.Entities.BaseData
{
    #region 实体类

    /// <summary>
    ///
    /// 实体类
    /// </summary>

    [Serializable]
    public class ItemInfo : BaseEntity
    {
        #region Model

        /// <summary>
        ///
        /// 商品编号
        /// </summary>
        public virtual string ItemNo { get; set; }

        /// <summary>
        ///
        /// 商品子编号
        /// </summary>
        public virtual string ItemSubno { get; set; }

        /// <summary>
        ///
        /// 商品名称
        /// </summary>
        public virtual string ItemName { get; set; }

        /// <summary>
        ///
        /// 商品简称
        /// </summary>
        public virtual string ItemSubname { get; set; }

        /// <summary>
        ///
        /// 分类编号
        /// </summary>
        public virtual string ItemClsno { get; set; }

        /// <summary>
        ///
        /// 品牌编号
        /// </summary>
        public virtual string ItemBrand { get; set; }

        /// <summary>
        ///
        /// 品牌名称
        /// </summary>
        public virtual string ItemBrandname { get; set; }

        /// <summary>
        ///
        /// 计量单位
        /// </summary>
        public virtual string UnitNo { get; set; }

        /// <summary>
        ///
        /// 商品规格
        /// </summary>
        public virtual string ItemSize { get; set; }

        /// <summary>
        ///
        /// 产地
        /// </summary>
        public virtual string ProductArea { get; set; }

        /// <summary>
        ///
        /// 零售价(主售价)
        /// </summary>
        public virtual decimal Price { get; set; }

        /// <summary>
        ///
        /// 中心价
        /// </summary>
        public virtual decimal BasePrice { get; set; }

        /// <summary>
        ///
        /// 批价
        /// </summary>
        public virtual decimal SalePrice { get; set; }

        /// <summary>
        ///
        /// 是否为组合商品
        /// </summary>
        public virtual string CombineSta { get; set; }

        /// <summary>
        ///
        /// 是否启用0启用,9停用
        /// </summary>
        public virtual string Status { get; set; }

        /// <summary>
        ///
        /// 是否标示商品用于显示0于查询不显示,1于进销存查询显示,2只于查询平台显示,3于进销存且平合查询都显示
        /// </summary>
        public virtual string DisplayFlag { get; set; }

        /// <summary>
        ///
        /// 商品备注1
        /// </summary>
        public virtual string Other1 { get; set; }

        /// <summary>
        ///
        /// 商品备注2
        /// </summary>
        public virtual string Other2 { get; set; }

        /// <summary>
        ///
        /// 规格型号
        /// </summary>
        public virtual string Other3 { get; set; }

        /// <summary>
        ///
        /// 预留字段1
        /// </summary>
        public virtual decimal Num1 { get; set; }

        /// <summary>
        ///
        /// 预留字段2
        /// </summary>
        public virtual decimal Num2 { get; set; }

        /// <summary>
        ///
        /// 预留字段3
        /// </summary>
        public virtual decimal Num3 { get; set; }

        /// <summary>
        ///
        /// 采购天数
        /// </summary>
        public virtual int PoCycle { get; set; }

        /// <summary>
        ///
        /// 销售天数
        /// </summary>
        public virtual int SoCycle { get; set; }

        /// <summary>
        ///
        /// 是否启用安全库存量
        /// </summary>
        public virtual string AutominFlag { get; set; }

        /// <summary>
        ///
        /// 零售价启用0/停用9
        /// </summary>
        public virtual string EnDis { get; set; }

        /// <summary>
        ///
        /// 商品是否直送Y是N否
        /// </summary>
        public virtual string Direct { get; set; }

        /// <summary>
        ///
        /// 断码变价(启用)Y(停用)N
        /// </summary>
        public virtual string ChangePrice { get; set; }

        /// <summary>
        ///
        /// 进项税(%)
        /// </summary>
        public virtual decimal PurchaseTax { get; set; }

        /// <summary>
        ///
        /// 销项税(%)
        /// </summary>
        public virtual decimal SaleTax { get; set; }

        /// <summary>
        ///
        /// 采购提成(%)
        /// </summary>
        public virtual decimal PurchaseSpec { get; set; }

        /// <summary>
        ///
        /// 商品提成(%)
        /// </summary>
        public virtual decimal ShipmentSpec { get; set; }

        /// <summary>
        ///
        /// 供应商客户编号
        /// </summary>
        public virtual string ItemSupcust { get; set; }

        /// <summary>
        ///
        /// 主供应商
        /// </summary>
        public virtual string MainSupcust { get; set; }

        /// <summary>
        ///
        /// 商品的损耗率(%)
        /// </summary>
        public virtual decimal LoseRate { get; set; }

        /// <summary>
        ///
        /// 商品限供应商供应Y是N否
        /// </summary>
        public virtual string ItemSupFlag { get; set; }

        /// <summary>
        ///
        /// 商品库存是否要管制YESNO
        /// </summary>
        public virtual string ItemStock { get; set; }

        /// <summary>
        ///
        /// 专柜编号
        /// </summary>
        public virtual string ItemCounter { get; set; }

        /// <summary>
        ///
        /// 商品供应商联保性
        /// </summary>
        public virtual decimal SupLyRate { get; set; }

        /// <summary>
        ///
        /// 创建日期
        /// </summary>
        public virtual DateTime BuildDate { get; set; }

        /// <summary>
        ///
        /// 修改日期
        /// </summary>
        public virtual DateTime ModifyDate { get; set; }

        /// <summary>
        ///
        /// 停用日期
        /// </summary>
        public virtual DateTime StopDate { get; set; }

        /// <summary>
        ///
        /// 退货比例
        /// </summary>
        public virtual decimal ReturnRate { get; set; }

        /// <summary>
        ///
        /// ABC分类
        /// </summary>
        public virtual string Abc { get; set; }

        /// <summary>
        ///
        /// 门店可否调整售价(Y/N)
        /// </summary>
        public virtual string Branprice { get; set; }

        /// <summary>
        ///
        /// 备注
        /// </summary>
        public virtual string ItemRem { get; set; }

        /// <summary>
        ///
        /// VIP会员价
        /// </summary>
        public virtual decimal VipPrice { get; set; }

        /// <summary>
        ///
        /// 售价保护价
        /// </summary>
        public virtual decimal SaleMinPrice { get; set; }

        /// <summary>
        ///
        /// 门店号
        /// </summary>
        public virtual string Branno { get; set; }

        /// <summary>
        ///
        /// 成本计算方式
        /// </summary>
        public virtual string CostCompute { get; set; }

        /// <summary>
        ///
        /// 门店规则类型(Y:启用价格类型，N:停用价格类型)
        /// </summary>
        public virtual string ComFlag { get; set; }

        /// <summary>
        ///
        /// 会员价1
        /// </summary>
        public virtual decimal BasePrice1 { get; set; }

        /// <summary>
        ///
        /// 会员价2
        /// </summary>
        public virtual decimal BasePrice2 { get; set; }

        /// <summary>
        ///
        /// 会员价3
        /// </summary>
        public virtual decimal BasePrice3 { get; set; }

        /// <summary>
        ///
        /// VIP账户计算方式
        /// </summary>
        public virtual string VipAccFlag { get; set; }

        /// <summary>
        ///
        /// VIP账户金额
        /// </summary>
        public virtual decimal VipAccNum { get; set; }

        /// <summary>
        ///
        /// 专柜管制方式(A:中心价 B:专柜价 C:零售价)
        /// </summary>
        public virtual string DpfmType { get; set; }

        /// <summary>
        ///
        /// 调拨价
        /// </summary>
        public virtual decimal TransPrice { get; set; }

        /// <summary>
        ///
        /// VIP会员价1
        /// </summary>
        public virtual decimal VipPrice1 { get; set; }

        /// <summary>
        ///
        /// VIP会员价2
        /// </summary>
        public virtual decimal VipPrice2 { get; set; }

        /// <summary>
        ///
        /// 会员价4
        /// </summary>
        public virtual decimal BasePrice4 { get; set; }

        /// <summary>
        ///
        /// 创建人
        /// </summary>
        public virtual string BuildMan { get; set; }

        /// <summary>
        ///
        /// 最后修改人
        /// </summary>
        public virtual string LastModiMan { get; set; }

        /// <summary>
        ///
        /// 订货人提成点数
        /// </summary>
        public virtual decimal OrderManRate { get; set; }

        /// <summary>
        ///
        /// 业务系统单据自动汇总审核商品标记
        /// </summary>
        public virtual string AutoFlag { get; set; }

        /// <summary>
        ///
        /// 主销售商品
        /// </summary>
        public virtual string MainSaleFlag { get; set; }

        /// <summary>
        ///
        /// 换季商品本季标记
        /// </summary>
        public virtual string SeasonNo { get; set; }

        /// <summary>
        ///
        /// 试验性结单开始日期
        /// </summary>
        public virtual DateTime TrialsDate { get; set; }

        /// <summary>
        ///
        /// 试验性结单结束日期
        /// </summary>
        public virtual DateTime TrialeDate { get; set; }

        /// <summary>
        ///
        /// 试验性结单数量
        /// </summary>
        public virtual decimal TrialAmt { get; set; }

        /// <summary>
        ///
        /// 试验性结单商品规则
        /// </summary>
        public virtual string TrialReg { get; set; }

        /// <summary>
        ///
        /// 门店能否销售
        /// </summary>
        public virtual string Bransale { get; set; }

        /// <summary>
        ///
        /// 处方商品是否可打折
        /// </summary>
        public virtual string CardDiscount { get; set; }

        /// <summary>
        ///
        /// 部门分类编号
        /// </summary>
        public virtual string DeptClsno { get; set; }

        #endregion Model

        #region 构造函数

        /// <summary>
        ///
        /// 构造函数
        /// </summary>
        public ItemInfo()
        {
        }

        #endregion 构造函数
    }

    #endregion 实体类
}
