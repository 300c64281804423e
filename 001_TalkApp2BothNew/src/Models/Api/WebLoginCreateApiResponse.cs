/*
 * Response to creating a web login: the shared result and error fields plus the LoginID string.
 */
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Models.Api
{
  public class WebLoginCreateApiResponse : IApiResponse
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

    public string LoginID { get; set; }
  }
}
