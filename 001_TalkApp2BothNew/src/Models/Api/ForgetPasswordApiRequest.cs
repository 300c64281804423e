/*
 * Request that carries just the e-mail address for a password reset.
 */
namespace TalkApp2BothNew.Models.Api
{
    public class ForgetPasswordApiRequest
    {
        public ForgetPasswordApiRequest(string eMail)
        {
            EMail = eMail;
        }

        public string EMail { get; set; }
    }
}
