/*
 * Holds three strings: a department class code, its name and its DeptclsParent value.
 */
namespace AlvaTo.Models.BaseData
{
    public class ItemDeptclsModel
    {
        public virtual string ItemDeptclsno { get; set; }
        public virtual string ItemDeptclsname { get; set; }
        /// <summary>
        /// 上级分类
        /// </summary>
        public virtual string DeptclsParent { get; set; }
    }
}
