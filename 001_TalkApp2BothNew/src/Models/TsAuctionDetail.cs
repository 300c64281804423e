/*
 * Full auction detail: item description, pricing, the bidding time window, the payment wait, and
 * the nested media and bidder records.
 */
using System;
using System.Collections.Generic;

namespace TalkApp2BothNew.Models
{
    public class TsAuctionDetail
    {
        public int AuctionID { get; set; }

        public string AuctionName { get; set; }

        public string AuctionStatus { get; set; }

        public string AuctionPic { get; set; }

        public string AuctionIntro { get; set; }

        public string AuctionDesc { get; set; }

        public int ReservePrice { get; set; }

        public int Freight { get; set; }

        public DateTime BgTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// This is a count of minutes, held as a short.
        /// </summary>
        public short PaymentWaitingMins { get; set; }

        /// <summary>
        /// The hammer price, payer order and buyer are nullable because they are not set for an
        /// auction that has not concluded.
        /// </summary>
        public int? HammerPrice { get; set; }

        public int? CurrentPayOrder { get; set; }

        public int? BuyMemberID { get; set; }

        /// <summary>
        /// Media entries; a media entry can carry both a picture file and a video URI, with
        /// ItemKind telling them apart.
        /// </summary>
        public List<VideoPic> VideoPics { get; set; }


        public List<BidMember> BidMembers { get; set; }


        /// <summary>
        /// One media item of the auction, identified by name and a byte-valued kind.
        /// </summary>
        public class VideoPic
        {
            public string ItemName { get; set; }

            public byte ItemKind { get; set; }

            public string PicFile { get; set; }

            public string VideoUri { get; set; }
        }

        /// <summary>
        /// One bidder's standing: their payment order, latest bid, and an optional payment window.
        /// </summary>
        public class BidMember
        {
            public int PayOrder { get; set; }

            public int LastBidPrice { get; set; }

            public DateTime LastBidTime { get; set; }


            public DateTime? PayBgTime { get; set; }

            public DateTime? PayEndTime { get; set; }

            /// <summary>
            /// LabelType selects the display label, matching the type used by TsAuctionLabel.
            /// </summary>
            public TalkApp2BothNew.Enums.TsAuctionLabelType LabelType { get; set; }
        }

    }
}
