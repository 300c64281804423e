/*
 * Response to an article search: the standard IApiResponse fields plus a PageData result holding
 * the articles and a flag for whether more remain.
 */
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models.Api
{
    internal class ArticleSearchApiResponse : IApiResponse
    {

        public bool Result { get; set; }
        public ErrorCodes ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string CustErrMsg { get; set; }
        public ArticleSearchResult PageData { get; set; }
    }
}
