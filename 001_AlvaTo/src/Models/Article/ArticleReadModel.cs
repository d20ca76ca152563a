/*
 * Holds one article read record: the decimal article id, the reader's user id and read time, plus
 * the user and supplier name strings carried beside them.
 */
using System;
using AlvaTo.Utils;

namespace AlvaTo.Models.Article
{
    public class ArticleReadModel
    {
        /// <summary>
        /// 文章Id
        /// </summary>
        public virtual Decimal ArticleId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public virtual String UserId { get; set; }

        /// <summary>
        /// 阅读时间
        /// </summary>
        public virtual DateTime ReadDate { get; set; }

        public virtual String UserName { get; set; }

        public virtual String SupcustNo { get; set; }

        public virtual String SupcustName { get; set; }
    }
}
