/*
 * One page of articles: a list of AppOnlyArticle entries plus a HasMore flag; each entry has ID,
 * subject, picture, publish time, editor ID and pseudonym.
 */
using System;
using System.Collections.Generic;

namespace TalkApp2BothNew.Models
{
    public class AppOnlyArticlePage
    {
        public List<AppOnlyArticle> Articles { get; set; }
        public bool HasMore { get; set; }
    }

    public class AppOnlyArticle
    {
        public int ArticleID { get; set; }
        public string ArticleSubj { get; set; }
        public string ArticlePic { get; set; }
        public DateTime PublicTime { get; set; }
        public int EditorID { get; set; }
        public string Pseudonym { get; set; }
    }
}
