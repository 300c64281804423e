/*
 * Logout payload: device info plus TalkID read live from App.talkID.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class LogoutApiRequest
  {
    //他クラスからは更新できない
    public int TalkID { get { return App.talkID; } }
    public Device Device { get; set; }
  }
}
