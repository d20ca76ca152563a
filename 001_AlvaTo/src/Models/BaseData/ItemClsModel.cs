/*
 * Holds one item class row as virtual properties: code, name and flag strings, ClsParent,
 * TransFlag, and the decimal ProfitRate and CompRate.
 */
namespace AlvaTo.Models.BaseData
{
    public class ItemClsModel
    {
        public virtual string ItemClsno { get; set; }
        public virtual string ItemClsname { get; set; }
        public virtual string ItemFlag { get; set; }
        public virtual string ClsParent { get; set; }
        public virtual string DisplayFlag { get; set; }
        public virtual decimal ProfitRate { get; set; }
        public virtual decimal CompRate { get; set; }
        public virtual string TransFlag { get; set; }
    }
}
