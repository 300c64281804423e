/*
 * Paged request for the current member's article subscriptions. Without arguments it covers items
 * 1 through 20.
 */
namespace TalkApp2BothNew.Models.Api
{
    internal class ArticleSubscribesApiRequest
    {
        public ArticleSubscribesApiRequest(int bgItem = 1, int endItem = 20)
        {
            TalkID = App.talkID;
            MemberID = App.Member.MemberID;
            // Every property has a public setter, so callers may change the range after
            // construction.
            BgItem = bgItem;
            EndItem = endItem;
        }


        public string MemberID { get; set; }
        public int TalkID { get; set; }
        public int BgItem { get; set; }
        public int EndItem { get; set; }
    }
}
