/*
 * The current member's standing in one auction: favourite flag, bid totals, latest bid, payment
 * order and window, the related order, and their bid and tip history.
 */
using System;
using System.Collections.ObjectModel;

namespace TalkApp2BothNew.Models
{
    public class TsAuctionMyInfo
    {
        public int AuctionID { get; set; }

        public int MemberID { get; set; }

        public bool IsFavorite { get; set; }

        public int MemberBidCnt { get; set; }
        /// <summary>
        /// These fields are nullable and stay null when the member has not bid or has no payment
        /// position.
        /// </summary>
        public int? LastBidPrice { get; set; }
        public DateTime? LastBidTime { get; set; }

        public int? PayOrder { get; set; }
        public DateTime? PayBgTime { get; set; }
        public DateTime? PayEndTime { get; set; }


        public string RelOrderID { get; set; }


        public ObservableCollection<Bid> Bids { get; set; }

        public ObservableCollection<Tip> Tips { get; set; }

        /// <summary>
        /// One bid placed by the member, with its price and time.
        /// </summary>
        public class Bid
        {
            public int BidID { get; set; }
            public int BidPrice { get; set; }
            public DateTime BidTime { get; set; }
        }

        /// <summary>
        /// One tip tied to a bid, recording the bidder count and the bid's position at TipTime.
        /// </summary>
        public class Tip
        {
            public byte TipID { get; set; }

            public int BidID { get; set; }

            public int BidMemberCnt { get; set; }

            public int BidPosition { get; set; }

            public DateTime TipTime { get; set; }
        }
    }
}
