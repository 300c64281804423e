/*
 * Member account data as exchanged with the server, including contact, password and address
 * fields.
 */
namespace TalkApp2BothNew.Models
{
    public class Member
    {
        public string MemberID { get; set; }
        public string WebMemberInfo { get; set; }

        public string Name { get; set; }

        public string Sex { get; set; }

        public string EMail { get; set; }

        public string Password { get; set; }

        public string Phone { get; set; }

        public int AddrZipID { get; set; }

        public string Addr { get; set; }
    }
}
