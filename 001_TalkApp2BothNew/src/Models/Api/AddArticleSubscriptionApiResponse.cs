/*
 * Response for adding an article subscription: a success flag, an error code, a system message and
 * a customer-facing message, with no payload.
 */
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models.Api
{
    public class AddArticleSubscriptionApiResponse : IApiResponse
    {
        public bool Result { get; set; }
        public ErrorCodes ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string CustErrMsg { get; set; }
    }
}
