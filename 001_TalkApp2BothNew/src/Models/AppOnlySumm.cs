/*
 * Carries article, product and auction counts for one TalkID, plus a CreateTime, and implements
 * ICreateTime.
 */
using System;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models
{
    public class AppOnlySumm : ICreateTime
    {
        public int TalkID { get; set; }
        public int ArticleCnt { get; set; }
        public int ProdCnt { get; set; }
        public int AuctionCnt { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
