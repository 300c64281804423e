/*
 * One row of an auction list: summary fields, the user's own bid and payer order, a viewing-time
 * flag, and the label to show.
 */
using System;

namespace TalkApp2BothNew.Models
{
    public class TsAuctionListModel
    {
        public int AuctionID { get; set; }

        public string AuctionName { get; set; }

        public string AuctionStatus { get; set; }

        public string AuctionPic { get; set; }

        public int ReservePrice { get; set; }

        public DateTime BgTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// This is the number of members who bid, not the number of bids.
        /// </summary>
        public int BidMemberCnt { get; set; }

        /// <summary>
        /// 目前付款人順位(正常為0)
        /// </summary>
        public int? CurrentPayOrder { get; set; }

        /// <summary>
        /// 得標會員ID
        /// </summary>
        public int? BuyMemberID { get; set; }



        #region 使用者個人資訊。
        /// <summary>
        /// 使用者出價金額。
        /// </summary>
        public int? LastBidPrice { get; set; }



        /// <summary>
        /// 付款人順位
        /// </summary>
        public int? PayOrder { get; set; }

        #endregion


        /// <summary>
        /// 是否已超過觀看時間。
        /// </summary>
        public bool GreatThenViewingTime { get; set; }

        /// <summary>
        /// The label is assigned separately; nothing here derives it from the status fields.
        /// </summary>
        public TsAuctionLabel Label { get; set; }

    }
}
