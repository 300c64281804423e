using System;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;
namespace TalkApp2BothNew.Models.Api
{
  /// <summary>
  /// ServerTime lets the caller measure auction times against the server clock rather than the
  /// device clock.
  /// </summary>
  public class TsMemberBidInfoApiResponse : IApiResponse
  {
    //実行可否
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

    /// <summary>
    ///入札オークション データ
    /// </summary>
    public TsAuctionMyInfo AuctionMyInfo { get; set; }

    //以下返却値
    public DateTime ServerTime { get; set; }
  }
}
