/*
 * Request and response pair for getting a member's shopping order URI. The request captures the
 * talk ID and member ID at construction, beside the given order ID and action. The response adds
 * ShoppingOrderUri to the shared result and error fields.
 */
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;
namespace TalkApp2BothNew.Models.Api
{
  internal class MemShoppingOrderUriApiRequest
  {
    // Конструктор
    public MemShoppingOrderUriApiRequest(string orderID, ShoppingOrderActionEnum action)
    {
      this.TalkID = App.talkID;
      // With no logged-in member, MemberID is sent as an empty string instead of throwing.
      MemberID = App.Member != null ? App.Member.MemberID : "";
      this.OrderID = orderID;
      this.Action = action;
    }
    public int TalkID { get; private set; }
    public string MemberID { get; set; }
    public string OrderID { get; set; }
    public ShoppingOrderActionEnum Action { get; set; }
  }

  internal class MemShoppingOrderUriApiResponse : IApiResponse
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
    public string ShoppingOrderUri { get; set; }
  }

}
