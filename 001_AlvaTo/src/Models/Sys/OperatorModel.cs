using System;
using System.ComponentModel.DataAnnotations;
using AlvaTo.Utils;

namespace AlvaTo.Models.Sys
{
    /// <summary>
    /// Operator account data, with its permission flags and login grants.
    /// </summary>
    [Serializable]
    public class OperatorModel : BaseViewModel
    {
        #region 自动生成属性
        /// <summary>
        /// 仅为兼容
        /// </summary>
        public virtual string WebId { get; set; }

        /// <summary>
        /// 操作员编号
        /// </summary>
        public virtual string OperId { get; set; }

        /// <summary>
        /// 供应商编号
        /// </summary>
        public virtual string SupplierId { get; set; }

        /// <summary>
        /// 操作员名称
        /// </summary>
        public virtual string OperName { get; set; }

        /// <summary>
        /// 口令
        /// </summary>
        public virtual string Password { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public virtual string OperStatus { get; set; }

        /// <summary>
        /// 类别
        /// </summary>
        public virtual string OperType { get; set; }

        /// <summary>
        /// 等级号
        /// </summary>
        public virtual string OperClass { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public virtual DateTime ValidDate { get; set; }

        /// <summary>
        /// 对内单位权限标志
        /// </summary>
        public virtual string SupcustFlag { get; set; }

        /// <summary>
        /// 报表授权标志
        /// </summary>
        public virtual string ReportFlag { get; set; }

        /// <summary>
        /// 批发授权标志
        /// </summary>
        public virtual string WholesaleFlag { get; set; }

        /// <summary>
        /// 总部授权标志
        /// </summary>
        public virtual string SheetFlag { get; set; }

        /// <summary>
        /// 门店授权标志
        /// </summary>
        public virtual string BranchFlag { get; set; }

        /// <summary>
        /// 授权登录对内单位
        /// </summary>
        public virtual string LoginSupcust { get; set; }

        /// <summary>
        /// 授权登录报表
        /// </summary>
        public virtual string LoginReport { get; set; }

        /// <summary>
        /// 授权登录批发
        /// </summary>
        public virtual string LoginWholesale { get; set; }

        /// <summary>
        /// 授权登录总部
        /// </summary>
        public virtual string LoginSheet { get; set; }

        /// <summary>
        /// 授权登录门店
        /// </summary>
        public virtual string LoginBranch { get; set; }

        /// <summary>
        /// 录入首页标志
        /// </summary>
        public virtual string IndexFlag { get; set; }

        /// <summary>
        /// 总部和门店
        /// </summary>
        public virtual string SheetBranch { get; set; }

        /// <summary>
        /// Has no description, unlike OperName above it.
        /// </summary>
        public virtual string OperatorName { get; set; }

        /// <summary>
        /// 最后访问时间
        /// </summary>
        public virtual DateTime LastTime { get; set; }

        /// <summary>
        /// 角色名称
        /// </summary>
        public virtual string RoleName { get; set; }

        /// <summary>
        /// 职员工号列表
        /// </summary>
        public virtual string EmpNos { get; set; }
        #endregion

        #region 自定义属性

        /// <summary>
        /// 原密码
        /// </summary>
        public virtual string OriginalPwd { get; set; }

        /// <summary>
        /// 原加密的密码
        /// </summary>
        public virtual string OriginalEncryptPwd { get; set; }

        /// <summary>
        /// 提成百分比
        /// </summary>
        public virtual decimal OutputRate { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public virtual string Branno { get; set; }

        /// <summary>
        /// 数据授权
        /// </summary>
        public virtual string DataGrant { get; set; }

        /// <summary>
        /// F3权限验证密码
        /// </summary>
        public virtual string ConfirmPw { get; set; }

        /// <summary>
        /// F3是否可用
        /// </summary>
        public virtual string SpFlag { get; set; }


        /// <summary>
        /// 多营业范围
        /// </summary>
        public virtual string OperRange { get; set; }

        /// <summary>
        /// 操作员所用系统 0-SIS有权限，1-BOS有权限
        /// </summary>
        public virtual string OperSystem { get; set; }


        /// <summary>
        /// 折扣上限
        /// </summary>
        public virtual Decimal Discount { get; set; }
        #endregion
    }

    /// <summary>
    /// Operator data plus the fields a password change form sends.
    /// </summary>
    public class OperatorSetPwdModel : OperatorModel
    {
        /// <summary>
        /// Current password the user entered.
        /// </summary>
        public virtual string OldPassword { get; set; }
        /// <summary>
        /// New password, with ConfirmPassword as the repeated entry.
        /// </summary>
        public virtual string NewPassword { get; set; }
        public virtual string ConfirmPassword { get; set; }
    }
}
