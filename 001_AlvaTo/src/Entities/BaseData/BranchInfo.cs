/*
 * Carries one branch record as plain properties with no logic. Nullable types mark values that may
 * be missing: ComNo, Area, InitDate, ComDateUp and ComDateDown can be null. Every string may also
 * be null.
 */
using System;
using EVMETOR.Core.Data;

namespace AlvaTo.Entities.BaseData
{
    /// <summary>
    /// 门店资料(t_bd_branch_info)，属性与BranchInfoModel一一对应
    /// </summary>
    [Serializable]
    public class BranchInfo : BaseEntity
    {
        /// <summary>
        /// ComNo is a nullable decimal, while the identifying BranchNo is a string.
        /// </summary>
        public virtual decimal? ComNo { get; set; }
        public virtual string BranchNo { get; set; }
        public virtual string BranchName { get; set; }
        public virtual string Property { get; set; }
        public virtual string BranchMan { get; set; }
        public virtual string Address { get; set; }
        public virtual string Zip { get; set; }
        public virtual string BranchEmail { get; set; }
        public virtual string BranchTel { get; set; }
        public virtual string BranchFax { get; set; }
        public virtual string DisplayFlag { get; set; }
        public virtual string Other1 { get; set; }
        public virtual string Other2 { get; set; }
        public virtual string Other3 { get; set; }
        public virtual string SheetTag { get; set; }
        public virtual decimal? Area { get; set; }
        public virtual string TradeType { get; set; }
        public virtual string ComGrant { get; set; }
        public virtual string Account { get; set; }
        public virtual string ComInit { get; set; }
        /// <summary>
        /// InitDate, ComDateUp and ComDateDown are nullable, so callers must check HasValue before
        /// reading .Value.
        /// </summary>
        public virtual DateTime? InitDate { get; set; }
        public virtual string IndepBal { get; set; }
        public virtual string DcNo { get; set; }
        public virtual DateTime? ComDateUp { get; set; }
        public virtual DateTime? ComDateDown { get; set; }
        public virtual string ComOperUp { get; set; }
        public virtual string ComOperDown { get; set; }
        public virtual string CheckFlag { get; set; }
        public virtual string CheckSheetNo { get; set; }
        public virtual string CheckBranchNo { get; set; }
        public virtual string PriceType { get; set; }
        /// <summary>
        /// PriceRate is a plain decimal, so a new instance holds 0 until it is set, never null.
        /// </summary>
        public virtual decimal PriceRate { get; set; }
        public virtual string YhBranchNo { get; set; }
        public virtual string TranFlag { get; set; }
        public virtual string DjYw { get; set; }
        public virtual string BranchIp { get; set; }
        public virtual string DmCost { get; set; }
    }
}
