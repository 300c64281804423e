/*
 * Search criteria for an article query. The constructor stamps the app-wide talk ID and turns each
 * optional filter array into one comma-separated string. It passes the publish-time bounds and the
 * item range through unchanged.
 */
using System;
using System.Linq;

namespace TalkApp2BothNew.Models.Api
{
    internal class ArticleSearchApiRequest
    {
        public ArticleSearchApiRequest(int[] cats = null, string[] tags = null, int[] years = null, int[] editors = null, string[] keywords = null, DateTime? publicTimeBg = default, DateTime? publicTimeEnd = default, int bgItem = 1, int endItem = 20)
        {
            TalkID = App.talkID;
            // A null array becomes an empty string, and otherwise the values are joined with
            // commas; for example, cats {3, 7} gives "3,7".
            Cats = cats == null ? "" : string.Join(",", cats);
            Tags = tags == null ? "" : string.Join(",", tags);
            Years = years == null ? "" : string.Join(",", years);
            Editors = editors == null ? "" : string.Join(",", editors);
            Keyword = keywords == null ? "" : string.Join(",", keywords);
            // The DateTime? defaults are null, so an omitted bound is sent as null.
            PublicTimeBg = publicTimeBg;
            PublicTimeEnd = publicTimeEnd;
            // BgItem and EndItem default to 1 and 20 and have private setters, so the range is
            // fixed once the request is built.
            BgItem = bgItem;
            EndItem = endItem;
        }


        public int TalkID { get; private set; }
        public string Cats { get; set; }
        public string Tags { get; set; }
        public string Years { get; set; }
        public string Editors { get; set; }
        public string Keyword { get; set; }
        public DateTime? PublicTimeBg { get; set; }
        public DateTime? PublicTimeEnd { get; set; }
        public int BgItem { get; private set; }
        public int EndItem { get; private set; }
    }
}
