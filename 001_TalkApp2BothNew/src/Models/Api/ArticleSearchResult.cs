/*
 * One page of article search results, with its creation time and a flag for whether further
 * articles match the same criteria.
 */
using System;
using System.Collections.ObjectModel;

namespace TalkApp2BothNew.Models.Api
{
    public class ArticleSearchResult
    {
        /// <summary>
        /// 文章資料。
        /// </summary>
        public ObservableCollection<Article> Articles { get; set; }


        /// <summary>
        /// Timestamp of when the result was produced, as sent by the server.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 此查詢條件下後面是否還有文章。
        /// </summary>
        public bool HasMore { get; set; }


    }
}
