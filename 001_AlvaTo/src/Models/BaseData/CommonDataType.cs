using System.ComponentModel;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// Members carry explicit numbers, so renaming one keeps its value. Changing a number changes
    /// what any stored or transmitted value maps to.
    /// </summary>
    public enum CommonDataType
    {

        /// <summary>
        /// 门店
        /// </summary>
        bran = 1,

        /// <summary>
        /// Branches together with headquarters.
        /// </summary>
        branAndHQ=2,//门店+总部
        /// <summary>
        /// Branches, including data whose member card and wandao entries are not registered.
        /// </summary>
        BranchContainsUnregisted=3,//门店 会员卡和弯道未登记的数据数据
        /// <summary>
        /// All branches whose member card and wandao entries are registered or whose card issuing
        /// is stopped.
        /// </summary>
        BranchRegistedAndStopped=4,//门店 会员卡和弯道已经登记或者已经停发卡的  所有门店
        /// <summary>
        /// All branches. Numbered after the last member, so it keeps apart from oper (5).
        /// </summary>
        BranAll=24,//门店
        /// <summary>
        /// 操作员
        /// </summary>
        oper = 5,

        /// <summary>
        /// 角色
        /// </summary>
        role = 6,

        /// <summary>
        /// 部门
        /// </summary>
        dept = 7,

        /// <summary>
        /// 员工
        /// </summary>
        emp = 8,

        /// <summary>
        /// 采购员
        /// </summary>
        puremp = 9,

        /// <summary>
        /// 库管员
        /// </summary>
        stockemp = 10,

        /// <summary>
        /// 配送员
        /// </summary>
        sendemp = 11,

        /// <summary>
        /// 配送省市
        /// </summary>
        prov = 12,

        /// <summary>
        /// 促销类型
        /// </summary>
        mtspecial = 13,

        /// <summary>
        /// 仓库
        /// </summary>
        stock = 14,

        /// <summary>
        /// This member has no summary. It sits between stock and ms in the numbering.
        /// </summary>
        otherDept = 15,
        /// <summary>
        /// 商品主属性归口库
        /// </summary>
        ms = 16,
        /// <summary>
        /// 商品主属性类型
        /// </summary>
        mt = 17,
        /// <summary>
        /// 特殊属性归口库
        /// </summary>
        ds = 18,
        /// <summary>
        /// 特殊属性类型
        /// </summary>
        dt = 19,

        /// <summary>
        /// This member has no summary. Its value of 20 precedes bt.
        /// </summary>
        cashTable = 20,


        /// <summary>
        /// 单据类型
        /// </summary>
        bt = 21,


        /// <summary>
        /// 付款类型
        /// </summary>
        pt = 22,

        // 加载会员类型
        VipType = 23
    }

    /// <summary>
    /// No member has an explicit number, so each value is its position in the list. Inserting or
    /// reordering members shifts every later value.
    /// </summary>
    public enum SheetType
    {
        /// <summary>
        /// Only some members carry a Description. Code that reads the attribute gets none for the
        /// members without one.
        /// </summary>
        [Description("挂单会员结算单")]
        HangBalance, //挂单会员结算单
        [Description("门店促销单")]
        BranchPromotionSheet,     //门店促销
        [Description("门店要货单")]
        EnquirySheet,     //门店要货单
        [Description("加工单")]
        ProcessSheet,     //加工单

        [Description("配送计划单")]
        DeliveryPlanSheet, //配送计划
        [Description("配送出库单")]
        DeliveryOutSheet, //配送出库
        /// <summary>
        /// This member and the four after it have no Description.
        /// </summary>
        ReturnRequest,//中心退货申请
        ReturnGoodsHandling,//中心退货处理
        DirectPurchaseReturn,//直送退货配送单
        CreateReturnBill,//生成退货配送单
        SettlementBill,//结算单


        //采购和供应商数据单据类型
        [Description("采购调价单")]
        PurPriceManage, //采购调价
        [Description("预付款管理单")]
        ProviderBudget,//预付款
        [Description("部门采购订单")]
        DeptPurOrder,     //部门采购订单
        [Description("门店采购订单")]
        BranchPurOrder,//门店采购订单
        [Description("门店要货采购订单")]
        BranchRequestPurOrder, //门店要货采购订单
        [Description("采购入库单")]
        PurInStockSheet,     //采购入库单
        [Description("采购退货单")]
        PurOutStockSheet,     //采购退货单
        [Description("采购订单申请单")]
        PurOrderPlanSheet,     //采购订单申请单
        [Description("采购退货申请单")]
        PurOutPlanSheet,     //采购退货申请单
        [Description("门店采购退货单")]
        PurBranchRefundStockSheet, //门店采购退货单
        [Description("供应商结算单")]
        ProviderBalance, //供应商结算单

        //库存单据类型
        [Description("库存盘点单")]
        StockChecking,//盘点单
        /// <summary>
        /// This member has no Description, unlike its neighbours.
        /// </summary>
        StockInitial, //库存初始化
        [Description("转仓单")]
        StockTransfer, //转仓单
        [Description("部门领料单")]
        StockDeptRecevie, //部门领料单          
        [Description("部门退料单")]
        StockDeptRefund, //部门退料单           
        [Description("报损单")]
        StockFaulty, //报损单
        [Description("库存调整单")]
        StockAdjust, //库存调整单

        //加工单据类型
        [Description("加工领料单")]
        ProcessRequisition,//加工领料单
        [Description("加工退料单")]
        ProcessReturning, //加工退料单
        [Description("产成品入库单")]
        ProcessInstock, //产成品入库单

        //配送中心报表         
        [Description("配送中心间配送出库单")]
        DcenterOutStock, //配送中心间配送出库单

        [Description("配送中心间配送收货单")]
        DcenterInStock, //配送中心间配送收货单

        [Description("配送中间异常待处理")]
        DcenterDiffHandle,//配送中间异常待处理


        [Description("配送中心结算单据")]
        DcenterBalance, //配送中心结算单
        //调价单据类型
        DishAdjustPrice,
        /// <summary>
        /// This member and the ones around it take positional values after DcenterBalance.
        /// </summary>
        GenTicket,
        Null,

        DishSpecial,
        MaterialPrice

    }
}
