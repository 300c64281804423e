/*
 * Asks for order form data for one auction and sends the logged-in member's ID, so App.Member must
 * be set.
 */
namespace TalkApp2BothNew.Models.Api
{
//以下 同時入札用注文フォームデータ取得 用
  public class TsBidMemberOrderFormDataApiRequest
  {
    public TsBidMemberOrderFormDataApiRequest(int auctionID)
    {
      this.AuctionID = auctionID;
      this.MemberID = App.Member.MemberID;
    }
    public int AuctionID { get; set; }
    public string MemberID { get; set; }
  }
}
