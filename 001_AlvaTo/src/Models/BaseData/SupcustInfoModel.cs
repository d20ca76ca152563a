using System;
namespace AlvaTo.Models.BaseData
{
    /// <summary>供应商服务类
    /// </summary>
    public class SupcustInfoModel
    {
        /// <summary>
        /// Supplier or customer record; SupcustFlag tells which kind it is.
        /// </summary>
        public virtual string SupcustNo { get; set; }
        public virtual string SupcustFlag { get; set; }
        public virtual string SupName { get; set; }
        public virtual string RegionNo { get; set; }
        public virtual string SupType { get; set; }

        /// <summary>联系人
        /// </summary>
        public virtual string SupMan { get; set; }

        /// <summary>地址
        /// </summary>
        public virtual string SupAddr { get; set; }

        public virtual string Zip { get; set; }
        /// <summary>Email
        /// </summary>
        public virtual string SupEmail { get; set; }
        /// <summary>电话
        /// </summary>
        public virtual string SupTel { get; set; }
        /// <summary>传真
        /// </summary>
        public virtual string SupFax { get; set; }
        /// <summary>开户行
        /// </summary>
        public virtual string SupAcctBack { get; set; }
        /// <summary>账户
        /// </summary>
        public virtual string SupAcctNo { get; set; }
        /// <summary>纳税号
        /// </summary>
        public virtual string SupTaxNo { get; set; }
        /// <summary>有效
        /// </summary>
        public virtual string DisplayFlag { get; set; }
        /// <summary>超期处理标志
        /// </summary>
        public virtual string CheckOutFlag { get; set; }
       
        /// <summary>对下结转日期
        /// </summary>
        public virtual Decimal CheckOutDate { get; set; }
        /// <summary>结转期长
        /// </summary>
        public virtual Decimal CheckOutDay { get; set; }
        /// <summary>信用额度
        /// </summary>
        public virtual Decimal CreditAmt { get; set; }

        /// <summary>备注
        /// </summary>
        public virtual string Other1 { get; set; }
        /// <summary>备用
        /// </summary>
        public virtual string Other2 { get; set; }
        /// <summary>备用
        /// </summary>
        public virtual string Other3 { get; set; }
        /// <summary>直属母公司
        /// </summary>
        public virtual string SubNo { get; set; }
        /// <summary>付款方式
        /// </summary>
        public virtual string PayFlag { get; set; }
        /// <summary>订货方式
        /// </summary>
        public virtual string OrderFlag { get; set; }
        /// <summary>订货天数
        /// </summary>
        public virtual int PurchaseDay { get; set; }

        //采购提前期
        public virtual int PoCycle { get; set; }

        /// <summary>付款方式  
        /// </summary>
        public virtual string AccLevel { get; set; }
        /// <summary>客商类型
        /// </summary>
        public virtual string RegType { get; set; }
        /// <summary>录入人代码
        /// </summary>
        public virtual string OperId { get; set; }
        /// <summary>订货日
        /// </summary>
        public virtual string PurchaseWeek { get; set; }

        //进销方式
        public virtual string SaleWay { get; set; }
        //卡号集合
        public virtual string Shopcard { get; set; }

        //修改日期
        public virtual DateTime ModifyDate { get; set; }

        //到货结算数
        public virtual string SettleBranch { get; set; }

        //合作标志
        public virtual string ComFlag { get; set; }

        /// <summary>
        /// 供应商手机号
        /// </summary>
        public virtual string Mobile { get; set; }


        /// <summary>
        /// 账龄
        /// </summary>
        public virtual decimal SupLyAmt { get; set; }

        /// <summary>
        /// 客商类别
        /// </summary>
        public virtual string CustClsno { get; set; }

        /// <summary>
        /// 对下返利率
        /// </summary>
        public virtual decimal SupLyRate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public virtual DateTime ValidDate { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public virtual string Status { get; set; }

        /// <summary>
        /// 返利生效日
        /// </summary>
        public virtual DateTime FmsDate { get; set; }

        /// <summary>
        /// 返利失效日
        /// </summary>
        public virtual DateTime FmeDate { get; set; }

        /// <summary>
        /// 返利结算方式
        /// </summary>
        public virtual string FkFlag { get; set; }

        /// <summary>
        /// 是否允许催交
        /// </summary>
        public virtual string RebateWay { get; set; }
    }
}
