/*
 * Looks up a web login by the given ID, sending the current talk ID and a Device created at
 * construction.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class WebLoginGetApiRequest
  {
    // コンストラクタ
    public WebLoginGetApiRequest(string loginID)
    {
      LoginID = loginID;
      TalkID = App.talkID;
      Device = new Device();
    }

    public string LoginID { get; set; }
    public int TalkID { get; set; }
    public Device Device { get; set; }
  }
}
