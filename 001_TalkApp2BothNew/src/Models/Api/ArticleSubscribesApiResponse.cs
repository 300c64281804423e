/*
 * Response holding one page of the member's article subscriptions, the standard error fields and a
 * HasMore flag for whether more pages follow.
 */
using System.Collections.ObjectModel;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models.Api
{
    internal class ArticleSubscribesApiResponse : IApiResponse
    {
        public bool Result { get; set; }
        public ErrorCodes ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string CustErrMsg { get; set; }

        public ObservableCollection<ArticleSubscription> ArticleSubscribes { get; set; }
        public bool HasMore { get; set; }
    }
}
