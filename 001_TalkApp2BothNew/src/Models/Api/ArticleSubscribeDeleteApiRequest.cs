/*
 * Request to delete an article subscription by ID; the constructor reads App.Member, so a
 * signed-in member is required.
 */
namespace TalkApp2BothNew.Models.Api
{
    public class ArticleSubscribeDeleteApiRequest
    {
        public ArticleSubscribeDeleteApiRequest(int subscribeID)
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
