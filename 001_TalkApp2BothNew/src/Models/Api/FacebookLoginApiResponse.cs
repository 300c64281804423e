/*
 * Response to a Facebook sign-in, carrying the resulting Member along with the standard success
 * and error fields.
 */
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models.Api
{
    public class FacebookLoginApiResponse : IApiResponse
    {
        public bool Result { get; set; }
        public ErrorCodes ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string CustErrMsg { get; set; }

        public Member Member { get; set; }
    }
}
