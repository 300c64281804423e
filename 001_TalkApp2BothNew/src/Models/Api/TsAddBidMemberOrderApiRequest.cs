/*
 * Payload extending Device with an auction ID, the logged-in member's ID, a payment method, buyer
 * name, sex, email, phone, optional zip ID and address, and invoice kind, title and VAT number,
 * each copied straight from the constructor arguments.
 */
namespace TalkApp2BothNew.Models.Api
{
//以下 同時入札時の注文新規追加 用
  public class TsAddBidMemberOrderApiRequest : Device
  {
    public TsAddBidMemberOrderApiRequest(int auctionID, string paymentMethod,
                                        string buyerName, string buyerSex, string buyerEMail, string buyerPhone, int? buyerAddrZipID, string buyerAddr,
                                        int invoiceKind, string invoiceTitle, string invoiceVatNumber)
    {
      this.AuctionID = auctionID;
      // MemberID comes from App.Member, so a member must be logged in before construction.
      this.MemberID = App.Member.MemberID;
      this.PaymentMethod = paymentMethod;
      this.BuyerName = buyerName;
      this.BuyerSex = buyerSex;
      this.BuyerEMail = buyerEMail;
      this.BuyerPhone = buyerPhone;
      // A null zip ID is kept as null, since both the parameter and the property are nullable.
      this.BuyerAddrZipID = buyerAddrZipID;
      this.BuyerAddr = buyerAddr;
      this.InvoiceKind = invoiceKind;
      this.InvoiceTitle = invoiceTitle;
      this.InvoiceVatNumber = invoiceVatNumber;
    }
    public int AuctionID { get; set; }
    public string MemberID { get; set; }
    public string PaymentMethod { get; set; }
    public string BuyerName { get; set; }
    public string BuyerSex { get; set; }
    public string BuyerEMail { get; set; }
    public string BuyerPhone { get; set; }
    public int? BuyerAddrZipID { get; set; }
    public string BuyerAddr { get; set; }
    public int InvoiceKind { get; set; }
    public string InvoiceTitle { get; set; }
    public string InvoiceVatNumber { get; set; }
  }
}
