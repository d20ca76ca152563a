/*
 * Adds three string fields to SheetMasterModel and redeclares mp_flag.
 */
using System.ComponentModel.DataAnnotations;

using AlvaTo.Models.Order;

namespace AlvaTo.Models.Supplier
{
    public class KBMasterModel : SheetMasterModel
    {
        #region 自定义属性
        /// <summary>
        /// Because of new, code that holds a SheetMasterModel reference still reaches the base
        /// mp_flag.
        /// </summary>
        public new virtual string mp_flag { get; set; }
        public virtual string costsheet_flag { get; set; }
        public virtual string kb_type { get; set; }
        public virtual string kb_types { get; set; }
        #endregion
    }
}
