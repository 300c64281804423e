/*
 * Device info payload that adds the talk ID, read from App.talkID on each access.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class RefreshDeviceInfoApiRequest : Device
  {
    //他クラスからは更新できない
    public int TalkID { get { return App.talkID; } }
  }
}
