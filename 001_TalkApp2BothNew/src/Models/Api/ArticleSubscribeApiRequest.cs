/*
 * Request for a single article subscription by ID, stamped with the talk ID and the current
 * member's ID.
 */
namespace TalkApp2BothNew.Models.Api
{
    public class ArticleSubscribeApiRequest
    {

        public ArticleSubscribeApiRequest(int subscribeID)
        {
            TalkID = App.talkID;
            MemberID = App.Member.MemberID;
            SubscribeID = subscribeID;
        }


        public int TalkID { get; private set; }
        /// <summary>
        /// Unlike the other members, MemberID keeps a public setter and can be replaced after
        /// construction.
        /// </summary>
        public string MemberID { get; set; }

        public int SubscribeID { get; private set; }
    }
}
