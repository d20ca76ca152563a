/*
 * Holds the header of a price change sheet: its branch, supplier, operator, approval and validity
 * data. It owns the list of item rows as Details, and the region at the end carries names and a
 * status string for display.
 */
using System;
using System.Collections.Generic;

namespace AlvaTo.Models.Supplier
{
    public class PriceFlowModel
    {
        public virtual string sheet_no { get; set; } // 单号

        public virtual string branch_no { get; set; } // 分店编码

        public virtual string trans_no { get; set; } // 供应商编码

        public virtual DateTime oper_date { get; set; } // 操作日期

        public virtual string oper_id { get; set; } // 操作人

        public virtual string confirm_man { get; set; } // 复核人

        public virtual DateTime work_date { get; set; } // 营业日期

        public virtual string dept_id { get; set; } // 部门

        public virtual DateTime valid_date { get; set; } // 生效日期

        public virtual string valid_flag { get; set; } // 是否生效

        public virtual string approve_flag { get; set; } // 复核状态

        public virtual string supcust_no { get; set; } // 来往单位

        public virtual string sale_way { get; set; } // 结算方式

        public virtual string memo { get; set; } // 备注

        public virtual string other1 { get; set; } // 其他内容1

        public virtual string other2 { get; set; } // 其他内容2

        public virtual string other3 { get; set; } // 其他内容3

        public virtual decimal sheet_amt { get; set; } // 进货金额

        /// <summary>
        /// As with the other dates here, end_date and the start_date1/end_date1 pair are
        /// non-nullable, so unset values read DateTime.MinValue.
        /// </summary>
        public virtual DateTime end_date { get; set; } // 结束日期

        public virtual DateTime start_date1 { get; set; } // 开始日期1

        public virtual DateTime end_date1 { get; set; } // 结束日期1

        public virtual string branch_flag { get; set; } // 分店标记

        public virtual string week { get; set; } // 星期

        public virtual string com_flag { get; set; } // 是否子表主体生效

        /// <summary>
        /// num1 and num2 are both decimals. Their comments say they count total and valid rows, but
        /// nothing in this class keeps them in step with Details.
        /// </summary>
        public virtual decimal num1 { get; set; } // 总行数

        public virtual decimal num2 { get; set; } // 生效行数

        public virtual string chgtype { get; set; } // 单据类型

        public virtual string branchlist { get; set; } // 分店方案

        public virtual string cls_brand_list { get; set; } // 类别与品牌方案

        public virtual string noitem_list { get; set; } // 分店除外商品

        /// <summary>
        /// Unlike the other members, this property is not virtual and has no initializer. It stays
        /// null until assigned, so callers must set it before iterating.
        /// </summary>
        public List<PriceFlowDetailModel> Details { get; set; } // 明细表

        #region View Model 模型属性
        /// <summary>
        /// 供应商名称
        /// </summary>
        public virtual string sup_name { get; set; }

        /// <summary>
        /// 分店名称
        /// </summary>
        public virtual string branch_name { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public virtual string sheet_status { get; set; }
        #endregion
    }
}
