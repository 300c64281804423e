/*
 * Bindable counters and visibility flags for the member's badges: articles found, unread talk
 * messages, auction counts and unread online messages. Each count getter caps the displayed value
 * at 99. The setter stores the raw value through SetProperty, so capping affects only what is read
 * back. AuctionableAuctionCnt is the only count whose setter also updates its visibility flag. The
 * other visibility flags are independent properties that callers must set themselves.
 */
using TalkApp2BothNew.ViewModels;

namespace TalkApp2BothNew.Models
{
    public class MemberInfo : ViewModelBase
    {
        public int FindArticleCntSum
        {
            get
            {
                // Reads are capped at 99 while the stored field keeps the true value; for example,
                // setting 150 stores 150, but the getter returns 99.
                if (_findArticleCntSum > 99) return 99;
                else return _findArticleCntSum;
            }
            // The raw value goes to SetProperty; a negative value is stored and read back
            // unchanged, because only the upper bound is capped.
            set { SetProperty(ref _findArticleCntSum, value); }
        }
        private int _findArticleCntSum;

        public int TalkMsgNotReadCnt
        {
            get
            {
                if (_talkMsgNotReadCnt > 99) return 99;
                else return _talkMsgNotReadCnt;
            }
            set { SetProperty(ref _talkMsgNotReadCnt, value); }
        }
        private int _talkMsgNotReadCnt;

        public bool AuctionableAuctionVisible
        {
            get { return _auctionableAuctionVisible; }
            set { SetProperty(ref _auctionableAuctionVisible, value); }
        }
        private bool _auctionableAuctionVisible;

        public int AuctionableAuctionCnt
        {
            get
            {
                if (_auctionableAuctionCnt > 99) return 99;
                else return _auctionableAuctionCnt;
            }
            set
            {
                SetProperty(ref _auctionableAuctionCnt, value);
                // Visibility follows the uncapped incoming value, so any positive count shows the
                // badge and zero or a negative value hides it.
                AuctionableAuctionVisible = (value > 0);
            }
        }
        private int _auctionableAuctionCnt;

        public bool MyBiddingAuctionVisible
        {
            get { return _myBiddingAuctionVisible; }
            // This flag is not linked to MyBiddingAuctionCnt; setting the count leaves it
            // unchanged.
            set { SetProperty(ref _myBiddingAuctionVisible, value); }
        }
        private bool _myBiddingAuctionVisible;

        public int MyBiddingAuctionCnt
        {
            get
            {
                if (_myBiddingAuctionCnt > 99) return 99;
                else return _myBiddingAuctionCnt;
            }
            set { SetProperty(ref _myBiddingAuctionCnt, value); }
        }
        private int _myBiddingAuctionCnt;



        public bool MyFavoriteAuctionVisible
        {
            get { return _myFavoriteAuctionVisible; }
            // This flag is independent of MyFavoriteAuctionCnt and must be set separately.
            set { SetProperty(ref _myFavoriteAuctionVisible, value); }
        }
        private bool _myFavoriteAuctionVisible;

        public int MyFavoriteAuctionCnt
        {
            get
            {
                if (_myFavoriteAuctionCnt > 99) return 99;
                else return _myFavoriteAuctionCnt;
            }
            set { SetProperty(ref _myFavoriteAuctionCnt, value); }
        }
        private int _myFavoriteAuctionCnt;


        public int OnlineMessageUnreadCnt
        {
            get
            {
                if (_onlineMessageUnreadCnt > 99) return 99;
                else return _onlineMessageUnreadCnt;
            }
            set { SetProperty(ref _onlineMessageUnreadCnt, value); }
        }
        private int _onlineMessageUnreadCnt;

        public bool OnlineMessageUnreadCntVisible
        {
            get { return _onlineMessageUnreadCntVisible; }
            // This flag is independent of OnlineMessageUnreadCnt and must be set separately.
            set { SetProperty(ref _onlineMessageUnreadCntVisible, value); }
        }
        private bool _onlineMessageUnreadCntVisible;


    }
}
