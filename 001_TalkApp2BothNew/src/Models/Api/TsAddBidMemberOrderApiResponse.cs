using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;
namespace TalkApp2BothNew.Models.Api
{
  /// <summary>
  /// NewEncryptedOrderID identifies the new order and is only expected to be set when Result is
  /// true.
  /// </summary>
  public class TsAddBidMemberOrderApiResponse : IApiResponse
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

    //以下返却値
    public string NewEncryptedOrderID { get; set; }
  }
}
