/*
 * Registration payload that packs the given name, sex, email, password, phone, zip ID and address
 * into a new Member, with TalkID read live.
 */
namespace TalkApp2BothNew.Models.Api
{
  public class RegistrationApiRequest
  {
    public RegistrationApiRequest(string name, string sex, string email, string password, string phone, int addrZipID, string addr)
    {
      Member = new Member
      {
        Name = name,
        Sex = sex,
        EMail = email,
        Password = password,
        Phone = phone,
        AddrZipID = addrZipID,
        Addr = addr
      };
    }

    //他クラスからは更新できない
    public int TalkID { get { return App.talkID; } }
    public Member Member { get; set; }

    /// <summary>
    /// Each read builds a fresh Device, so changes made to a returned instance are not kept.
    /// </summary>
    public Device Device { get { return new Device(); } }
  }
}
