using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Models.Api
{
  /// <summary>
  /// Member holds the logged-in member when Result is true.
  /// </summary>
  public class WebLoginGetApiResponse : IApiResponse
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

    public Member Member { get; set; }
  }
}
