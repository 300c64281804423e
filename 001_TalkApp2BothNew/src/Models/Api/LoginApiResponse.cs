using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;
namespace TalkApp2BothNew.Models.Api
{
  /// <summary>
  /// Login result; Member is only expected to be meaningful when Result is true.
  /// </summary>
  public class LoginApiResponse : IApiResponse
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
    /// 会員情報
    /// </summary>
    public Member Member { get; set; }
  }
}
