/*
 * Paged query for a member's auctions by keyword. It captures the talk and member IDs at
 * construction and passes the page size and page number through as given.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class TsMyAuctionListApiRequest
  {
    public TsMyAuctionListApiRequest(string keyword, int pageSize, int page)
    {
      TalkID = App.talkID;
      MemberID = App.Member.MemberID;
      Keyword = keyword;
      PageSize = pageSize;
      Page = page;
    }

    public int TalkID { get; set; }
    public string MemberID { get; set; }
    public string Keyword { get; set; }
    public int PageSize { get; set; }
    public int Page { get; set; }
  }
}
