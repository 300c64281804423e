/*
 * A request model for a paged list query: the constructor copies the caller's keyword, ordering,
 * paging and viewing time, and adds the app-wide talk ID and the signed-in member's ID.
 */
using System;

namespace TalkApp2BothNew.Models.Api
{
  public class TsDisplayAuctionListApiRequest
  {
    public TsDisplayAuctionListApiRequest(string keyword, string orderBy, int pageSize, int page, DateTime viewingTime)
    {
      TalkID = App.talkID;
      // With no member signed in, MemberID is an empty string rather than null.
      MemberID = App.Member != null ? App.Member.MemberID : "";
      Keyword = keyword;
      OrderBy = orderBy;
      PageSize = pageSize;
      Page = page;
      ViewingTime = viewingTime;
    }

    public int TalkID { get; set; }
    public string MemberID { get; set; }
    public string Keyword { get; set; }
    public string OrderBy { get; set; }
    public int PageSize { get; set; }
    public int Page { get; set; }
    public DateTime ViewingTime { get; set; }
  }
}
