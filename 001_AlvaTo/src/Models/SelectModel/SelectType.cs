using System;

namespace AlvaTo.Models.SelectModel
{
   /// <summary>
   /// Picks how a query field is matched: as text, as a quantity or as an amount.
   /// </summary>
   public enum SelectType
    {
       /// <summary>
       /// 查询文本
       /// </summary>
       String,
       /// <summary>
       /// 查询数量
       /// </summary>
       Qty, 
       /// <summary>
       /// 查询金额
       /// </summary>
       Amount
    }
}
