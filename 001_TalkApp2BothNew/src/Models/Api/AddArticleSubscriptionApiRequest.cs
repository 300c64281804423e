/*
 * Request body for adding an article subscription, stamped with the app-wide talk ID and the
 * current member's ID.
 */
namespace TalkApp2BothNew.Models.Api
{
    public class AddArticleSubscriptionApiRequest
    {
        public AddArticleSubscriptionApiRequest(ArticleSubscription subscribe)
        {
            TalkID = App.talkID;
            // App.Member is dereferenced directly, so a member must be signed in before this is
            // constructed.
            MemberID = App.Member.MemberID;
            Subscribe = subscribe;
        }

        public int TalkID { get; private set; }
        public string MemberID { get; private set; }

        public ArticleSubscription Subscribe { get; private set; }
    }
}
