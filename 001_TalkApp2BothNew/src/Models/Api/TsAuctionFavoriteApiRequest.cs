/*
 * Carries an auction ID and the current member's ID, so App.Member must be set first.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class TsAuctionFavoriteApiRequest
  {
    public TsAuctionFavoriteApiRequest(int auctionID)
    {
      this.AuctionID = auctionID;
      this.MemberID = App.Member.MemberID;
    }
    public int AuctionID { get; set; }
    public string MemberID { get; set; }
  }
}
