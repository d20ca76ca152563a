/*
 * A plain data holder with six string properties for a code entry: type number, code id, name,
 * English name, code type and memo.
 */
namespace AlvaTo.Models.BaseData
{
    public class BaseCodeModel
    {
        public virtual string TypeNo { get; set; }
        public virtual string CodeId { get; set; }
        public virtual string CodeName { get; set; }
        public virtual string EnglishName { get; set; }
        public virtual string CodeType { get; set; }
        public virtual string Memo { get; set; }
    }
}
