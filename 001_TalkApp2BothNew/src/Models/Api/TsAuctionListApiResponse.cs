/*
 * Response to an auction list request. It carries the shared success and error fields, an
 * observable collection of auction entries ready for binding, and a HasMore flag for paging.
 */
using System.Collections.ObjectModel;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;
namespace TalkApp2BothNew.Models.Api
{

  public class TsAuctionListApiResponse : IApiResponse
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

    //以下返却値
    public ObservableCollection<TsAuctionListModel> Auctions { get; set; }
    public bool HasMore { get; set; }
  }

}
