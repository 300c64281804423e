/*
 * Response carrying one article subscription alongside the standard success flag, error code and
 * error messages.
 */
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models.Api
{
    public class ArticleSubscribeApiResponse : IApiResponse
    {
        public bool Result { get; set; }
        public ErrorCodes ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string CustErrMsg { get; set; }

        public ArticleSubscription ArticleSubscribe { get; set; }
    }
}
