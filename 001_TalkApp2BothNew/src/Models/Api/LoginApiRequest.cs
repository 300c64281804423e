/*
 * Login payload of email, password and device, with TalkID read live from App.talkID.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class LoginApiRequest
  {
    public string EMail { get; set; }
    public string Password { get; set; }
    //他クラスからは更新できない
    public int TalkID { get { return App.talkID; } }
    public Device Device { get; set; }
  }
}
