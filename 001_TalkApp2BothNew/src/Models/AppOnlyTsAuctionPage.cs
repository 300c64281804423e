/*
 * One page of auctions: a list of AppOnlyTsAuction entries plus a HasMore flag; each auction has
 * ID, name, picture, integer reserve price and a BgTime/EndTime pair.
 */
using System;
using System.Collections.Generic;

namespace TalkApp2BothNew.Models
{
    public class AppOnlyTsAuctionPage
    {
        public List<AppOnlyTsAuction> Auctions { get; set; }
        public bool HasMore { get; set; }
    }

    public class AppOnlyTsAuction
    {
        public int AuctionID { get; set; }
        public string AuctionName { get; set; }
        public string AuctionPic { get; set; }
        public int ReservePrice { get; set; }
        public DateTime BgTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
