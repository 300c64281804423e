/*
 * Request for the home page, carrying only the talk ID.
 */
namespace TalkApp2BothNew.Models.Api
{
    public class HomePageApiRequest
    {
        public int TalkID { get; private set; }
        public HomePageApiRequest()
        {
            TalkID = App.talkID;
        }
    }
}
