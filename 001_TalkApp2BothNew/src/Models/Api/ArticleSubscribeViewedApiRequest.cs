/*
 * Request to mark an article subscription as viewed; the constructor reads App.Member, so a member
 * must be signed in.
 */
namespace TalkApp2BothNew.Models.Api
{
    public class ArticleSubscribeViewedApiRequest
    {

        public ArticleSubscribeViewedApiRequest(int subscribeID)
        {
            TalkID = App.talkID;
            MemberID = App.Member.MemberID;
            SubscribeID = subscribeID;
        }


        public int TalkID { get; private set; }
        public string MemberID { get; private set; }

        public int SubscribeID { get; private set; }
    }
}
