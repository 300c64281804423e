/*
 * Captures the talk ID and member ID once at construction, so App.Member must already be set.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class RefreshMemberInfoApiRequest
  {
    // コンストラクタ
    public RefreshMemberInfoApiRequest()
    {
      TalkID = App.talkID;
      MemberID = App.Member.MemberID;
    }

    public int TalkID { get; private set; }
    public string MemberID { get; private set; }
  }
}
