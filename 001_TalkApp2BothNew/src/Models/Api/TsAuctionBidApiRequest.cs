/*
 * Bid payload pairing an auction ID and a bid price with the logged-in member's ID, so App.Member
 * must be set before construction.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class TsAuctionBidApiRequest
  {
    public TsAuctionBidApiRequest(int auctionID, int bidPrice)
    {
      this.AuctionID = auctionID;
      this.MemberID = App.Member.MemberID;
      this.BidPrice = bidPrice;
    }
    public int AuctionID { get; set; }
    public string MemberID { get; set; }
    public int BidPrice { get; set; }
  }
}
