using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Models.Api
{
  /// <summary>
  /// Returns unread counts used to refresh badges after a device update.
  /// </summary>
  public class RefreshDeviceInfoApiResponse : IApiResponse
  {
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

    //以下返却値

    /// <summary>
    /// お知らせメッセージの未読数
    /// </summary>
    public int TalkMsgNotReadCnt { get; set; }
    /// <summary>
    /// 入札中のオークション数
    /// </summary>
    public int AuctionableAuctionCnt { get; set; }
  }  
}
