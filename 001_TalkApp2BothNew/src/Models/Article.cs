/*
 * Plain record for one article: ID, subject, picture, editor ID with pseudonym, and publish time.
 */
using System;

namespace TalkApp2BothNew.Models
{
    public class Article
    {
        public int ArticleID { get; set; }
        public string ArticleSubj { get; set; }
        public string ArticlePic { get; set; }
        public int EditorID { get; set; }
        public string EditorPseudonym { get; set; }
        public DateTime PublicTime { get; set; }
        
    }
}
