/*
 * Paged notification search. The request extends Device with the talk and member IDs and an item
 * range from BgItem to EndItem. The response returns that page of notifications as an observable
 * collection plus a HasMore flag.
 */
using System.Collections.ObjectModel;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;
namespace TalkApp2BothNew.Models.Api
{
  internal class TalkNotificationSearchApiRequest : Device
  {
    // Конструктор
    public TalkNotificationSearchApiRequest(int bgItem = 1, int endItem = 20)
    {
      this.TalkID = App.talkID;
      MemberID = App.Member != null ? App.Member.MemberID : "";
      this.BgItem = bgItem;
      this.EndItem = endItem;
    }
    public int TalkID { get; private set; }
    public string MemberID { get; set; }
    public int BgItem { get; private set; }
    public int EndItem { get; private set; }
  }

  internal class TalkNotificationSearchApiResponse : IApiResponse
  {
    /// <summary>
    /// 実行可否
    /// </summary>
    public bool Result { get; set; }
    /// <summary>
    /// エラーコード
    /// </summary>
    public ErrorCodes ErrCode { get; set; }
    /// <summary>
    /// エラーメッセージ(非公開）
    /// </summary>
    public string ErrMsg { get; set; }
    /// <summary>
    /// エラーメッセージ（顧客公開用））
    /// </summary>
    public string CustErrMsg { get; set; }

    public ObservableCollection<TalkNotification> TalkNotifications { get; set; }
    public bool HasMore { get; set; }
  }

}
