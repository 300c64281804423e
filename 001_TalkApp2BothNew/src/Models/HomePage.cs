/*
 * Home page data: the top articles, the article lists grouped by category, and when the data was
 * created.
 */
using System;
using System.Collections.Generic;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models
{
    public class HomePage : ICreateTime
    {
        /// <summary>
        /// 輪播顯示的焦點文章
        /// </summary>
        public List<Article> TopArticles { get; set; }

        public List<HomePageArticleCat> ArticleCatalogs { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
