/*
 * Talk info request holding the talk ID captured once at construction.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class TalkInfoApiRequest
  {
    //他クラスからは更新できない
    public int TalkID { get; private set; }
    // コンストラクタ
    public TalkInfoApiRequest()
    {
      this.TalkID = App.talkID;
    }
  }
}
