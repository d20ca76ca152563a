/*
 * Base code-and-name model whose SelectedText builds a display label. CommonSuppDataModel and
 * MemberTypeModel extend it with extra fields.
 */
using System;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// 基本数据模型
    /// </summary>
    public class CommonDataModel : BaseViewModel
    {
        public string No { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Other1 { get; set; }
        public string ParentId { get; set; }
        /// <summary>
        /// Empty No gives null, and "-1" gives the select placeholder. When No equals Name the
        /// label is No alone, so "A"/"A" gives "A". Otherwise the label is Name(No), so Name "Beer"
        /// with No "01" gives "Beer(01)".
        /// </summary>
        public string SelectedText
        {
            get
            {
                //不为空
                if(string.IsNullOrEmpty(this.No)){
                    return null;
                }
                if (this.No == "-1")
                {
                    return "--请选择--";
                }
                else
                {
                    // The check above guarantees No is non-null here. A null Name formats as
                    // empty, so No "01" gives "(01)".
                    return this.No.Equals(this.Name) ? this.No : string.Format("{0}({1})", this.Name, this.No);
                }
                 
            }
        }
    }
    /// <summary>
    /// 基本数据模型 获取供应商信息-后台主动取值
    /// </summary>
    public class CommonSuppDataModel : CommonDataModel
    {
        /// <summary>
        /// 供应商进销方式
        /// </summary>
        public string sale_way { get; set; }
        /// <summary>
        /// 供应商进销方式名称
        /// </summary>
        public string sale_way_name { get; set; }
    }
    /// <summary>
    /// 会员卡类型模型
    /// </summary>
    public class MemberTypeModel : CommonDataModel
    {
        public decimal discount { get; set; }
        public string memo { get; set; }
    }
}
