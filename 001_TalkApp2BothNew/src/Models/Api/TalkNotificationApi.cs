/*
 * Request and response for loading one talk notification. The request extends Device with the talk
 * ID, member ID, notification kind and notification ID. The response returns that notification as
 * PageData beside the shared result fields.
 */
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;
namespace TalkApp2BothNew.Models.Api
{
  internal class TalkNotificationApiRequest : Device
  {
    // Конструктор
    public TalkNotificationApiRequest(string notifyKind, int notifyID)
    {
      this.TalkID = App.talkID;
      // With no logged-in member, MemberID becomes an empty string rather than throwing.
      MemberID = App.Member != null ? App.Member.MemberID : "";
      this.NotifyKind = notifyKind;
      this.NotifyID = notifyID;
    }
    public int TalkID { get; private set; }
    public string MemberID { get; set; }
    public string NotifyKind { get; set; }
    public int NotifyID { get; set; }
  }

  internal class TalkNotificationApiResponse : IApiResponse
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

    public TalkNotification PageData { get; set; }
  }

}
