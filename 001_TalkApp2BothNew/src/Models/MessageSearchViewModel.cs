/*
 * Message search criteria. The constructor stamps the talk ID, and paging comes from
 * SearchViewModelBase, page 1 of size 20 by default.
 */
using System;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Models
{
    public class MessageSearchViewModel : SearchViewModelBase
    {
        public MessageSearchViewModel()
        {
            TalkID = App.talkID;
        }

        public int TalkID { get; set; }
        public int MemberID { get; set; }

        /// <summary>
        /// The nullable filters can be left null to leave that criterion unset.
        /// </summary>
        public MsgFrom? MsgFrom { get; set; }

        public MsgType? MsgType { get; set; }
        /// <summary>
        /// Each time bound has its own comparison operator, which sets how BgTime and EndTime are
        /// compared.
        /// </summary>
        public ComparisonOperators? BgTimeOperator { get; set; }
        public DateTime? BgTime { get; set; }
        public ComparisonOperators? EndTimeOperator { get; set; }
        public DateTime? EndTime { get; set; }
        public string Keyword { get; set; }

        public OrderBy? orderBy { get; set; }
    }
}
