/*
 * Pairs a decimal article id with a string user id as two settable virtual properties.
 */
using System;
using AlvaTo.Utils;

namespace AlvaTo.Models.Article
{
    public class ArticleUserModel
    {
        /// <summary>
        /// 文章Id
        /// </summary>
        public virtual Decimal ArticleId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public virtual String UserId { get; set; }

        
    }
}
