/*
 * Shows one auction in a Xamarin.Forms page and drives the member's actions on it: bidding, bid
 * tips, following, paying and viewing the related order. On its first appearance the page checks
 * the network, loads the auction's cached detail and, for a logged-in member, their bid info, then
 * switches on the grid that matches the auction window and the member's standing. If the page was
 * built with an encrypted order ID, a browser page for that order opens after the load. Each
 * action handler calls ApiService, shows an alert, and most of them reload the auction through
 * BringAuctionAsync so the visible buttons follow the server state.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Interfaces;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    /// <summary>
    /// 拍賣網頁
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AuctionPage : ContentPage
    {
        /// <summary>
        /// The auction from the list; its AuctionID keys every API call and it is passed on to the
        /// login, pay and reloaded pages.
        /// </summary>
        TsAuctionListModel _auction;
        BrowserAction _browserAction;
        /// <summary>
        /// Passed unchanged to the pages this one opens (login return page, pay page, search page).
        /// </summary>
        string _which = "";
        /// <summary>
        /// When non-empty, OnAppearing opens a browser page for this order after the auction loads.
        /// </summary>
        string _newEncryptedOrderID = "";
        /// <summary>
        /// Filled by BringAuctionAsync only when the member's info carries a related order, and
        /// read by ViewOrderTapped.
        /// </summary>
        string _relOrderID = "";
        /// <summary>
        /// Cleared in OnAppearing's finally block, so only the first appearance loads data; coming
        /// back from a pushed page or the browser does not reload.
        /// </summary>
        bool _navigateFirst = true;  /* 初次進入，非回上一頁  */



        /// <summary>
        /// N:新月會 O:衛星檔 T:現場LiveStage
        /// </summary>
        /// <param name="which"></param>
        public AuctionPage(string which, TsAuctionListModel auction, string newEncryptedOrderID = "", BrowserAction browserAction = BrowserAction.None,
                           TitleLeftIconEnum titleLeftIcon = TitleLeftIconEnum.BackIcon)
        {
            InitializeComponent();

            _which = which;
            _auction = auction;
            _newEncryptedOrderID = newEncryptedOrderID;
            _browserAction = browserAction;

            TitleLabel.Text = _auction.AuctionName;

            // Two rows, each 7/19 of a quarter of the screen width plus 25. With a width of 360:
            // 360 / 4 = 90, 90 × 7 / 19 ≈ 33.2, plus 25 ≈ 58.2, doubled ≈ 116.3.
            actionGrid.HeightRequest = ((App.displayScreenWidth / 4) * 7.0 / 19.0 + 25) * 2;

            // 不是 很怪，但是要這樣做 才可以 拉長顯示高度
            addFavoriteLabel.FontSize = App.displayScreenWidth / 7 / 2;
            removeFavoriteLabel.FontSize = App.displayScreenWidth / 7 / 2;
            lastBidPriceLabel.FontSize = App.displayScreenWidth / 7 / 1.7;

            /* 軍標 或 無法 返回大首頁 時，不顯示 返回紐。 */
            var mainPage = Xamarin.Forms.Application.Current.MainPage;
            // && binds tighter than ||, so the menu shows either when a menu icon is requested or
            // when the main navigation page's root is an AuctionPage; the back button shows
            // otherwise.
            if (titleLeftIcon == TitleLeftIconEnum.MenuIcon || mainPage is NavigationPage && ((NavigationPage)mainPage).RootPage is AuctionPage)
            {
                MenuGrid.IsVisible = true;
                BackGrid.IsVisible = false;
            }
            else
            {
                MenuGrid.IsVisible = false;
                BackGrid.IsVisible = true;
            }
        }



        protected override async void OnAppearing()
        {
            try
            {
                // The offline return, a failed load and an exception all still pass through the
                // finally block, so no later appearance of this instance retries the load.
                if (_navigateFirst)
                {
                    // 離線，返回連結錯誤頁。
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }


                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(
                                            App.AppTheme.StatusBarBgColor.GetHexString(),
                                            App.AppTheme.StatusBarTextColor);
                    }


                    // Awaited first so the auction's grids are set before any browser page is
                    // opened on top.
                    await BringAuctionAsync();


                    /* 有付款，開啟網頁 */
                    if (!string.IsNullOrEmpty(_newEncryptedOrderID))
                    {
                        // Builds talkUri/page?OID=encoded-order-ID&app-and-member query.
                        // CreditCardAuth selects the card authorization page; OrderDetail and None
                        // both select the order detail page.
                        string uri = string.Format("{0}/{1}?OID={2}&{3}",
                                                   App.talkUri,
                                                   _browserAction == BrowserAction.CreditCardAuth ? "TsCreditCardAuthorizePage.aspx" : "TsOrderDetail.aspx",
                                                   WebUtility.UrlEncode(_newEncryptedOrderID),
                                                   App.GetWebViewAppAndMemberQueryString());

                        await App.OpenBrowser(uri);
                    }
                }
            }
            catch (Exception exp)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                return;
            }
            finally
            {
                _navigateFirst = false;
            }
        }





        /// <summary>
        /// 開始取得拍賣資料。
        /// </summary>
        async Task BringAuctionAsync()
        {
            // Any exception here sends the app to the system error page instead of letting it
            // reach the caller, so callers cannot tell a failed reload from a good one.
            try
            {
                /* Login的時候，必定需要用到 AppAndMember */
                CookieWebView.Source = $"{App.talkUri}/TsAuctionView.aspx?AuctionID={_auction.AuctionID}&{App.GetWebViewAppAndMemberQueryString()}";


                // A null detail means the auction cannot be shown, so the root is replaced with a
                // parameter error page.
                TsAuctionDetail auctionDetail = await ApiService.GetAuctionCacheFile(_auction.AuctionID);
                if (auctionDetail == null)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ParameterError), false);
                    return;
                }



                TsAuctionMyInfo myInfo = null;
                // Without a member this falls back to the device clock. It decides the bid tip
                // and whether the bid buttons show.
                DateTime serverTime = DateTime.Now;
                TsMemberBidInfoApiResponse response;
                // Bid info needs a logged-in member; a guest keeps myInfo null, which hides the
                // last-bid row and the bid tip and shows only the follow button.
                if (App.Member != null)
                {
                    response = await ApiService.GetTsMemberBidInfo(_auction.AuctionID);
                    if (!response.Result)
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                        return;
                    }
                    // Even with a good response myInfo may be null, so every check below tests it
                    // first.
                    myInfo = response.AuctionMyInfo;   // 會有null可能
                    serverTime = response.ServerTime;
                }



                //-------- Bid ------- Start
                // 最後出價金額
                if (myInfo != null && myInfo.LastBidPrice != null)
                {
                    lastBidTitleStackLayout.IsVisible = true;
                    lastBidPriceLabel.IsVisible = true;
                    // Formats with thousands separators, e.g. 12500 shows as "12,500";
                    // OnBiddingClicked strips the commas again.
                    lastBidPriceLabel.Text = myInfo.LastBidPrice.Value.ToString("#,##0");
                }



                // 出價提示
                if (myInfo != null && myInfo.LastBidTime != null && auctionDetail.EndTime.AddMinutes(-10) > serverTime &&
                    (myInfo.Tips == null || myInfo.Tips.Count < 3))
                    bidTipImage.IsVisible = true;
                else
                    bidTipImage.IsVisible = false;



                // 出價
                if (auctionDetail.BgTime < serverTime && auctionDetail.EndTime > serverTime)
                {
                    bidGrid.IsVisible = true;
                    if (myInfo != null && myInfo.LastBidPrice != null)
                    {
                        bidImage.Source = "AuctionBidAgain.png";
                    }

                }
                else if (myInfo != null && !string.IsNullOrEmpty(myInfo.RelOrderID))
                {
                    _relOrderID = myInfo.RelOrderID;
                    orderGrid.IsVisible = true;
                }
                else if (auctionDetail.AuctionStatus == "ExpiredAndPaying" && myInfo != null && (myInfo.PayOrder > auctionDetail.CurrentPayOrder)) // 待付款，未輪到
                {
                    unPayGrid.IsVisible = true;
                }
                else if (auctionDetail.AuctionStatus == "ExpiredAndPaying" && myInfo != null && (myInfo.PayOrder == auctionDetail.CurrentPayOrder)) // 待付款，輪到
                {
                    payGrid.IsVisible = true;
                }
                //-------- Bid ------- End



                //------- 顯示 Buttons ------ Start 
                // 判斷追蹤與取消追蹤按鈕的顯示
                addToFavoritesGrid.IsVisible = myInfo == null || myInfo.IsFavorite == false;
                removeFromFavoritesGrid.IsVisible = myInfo != null && myInfo.IsFavorite;
            }
            catch (Exception exp)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            //------- 顯示 Buttons ------ End 
        }




        void OnBrowserNavigating(object sender, WebNavigatingEventArgs e)
        {

        }




        void OnBrowserNavigated(object sender, WebNavigatedEventArgs e)
        {

        }




        async void BidTapped(object sender, EventArgs e)
        {
            try
            {
                // Shows the busy overlay; the finally block hides it again on every path,
                // including the login redirect.
                procUserCtrl.IsVisible = true;

                if (App.Member == null)
                {
                    // A guest is sent to login with a fresh AuctionPage as the return target,
                    // built without the order ID or browser action.
                    App.NavigateRootPage(new LoginWebPage(new AuctionPage(_which, _auction)), true);
                    return;
                }


                TsAuctionMyInfo myInfo = null;
                // Fetches bid info again instead of reusing BringAuctionAsync's result, so the
                // form shows the member's latest price.
                TsMemberBidInfoApiResponse response = await ApiService.GetTsMemberBidInfo(_auction.AuctionID);
                if (!response.Result)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                    return;
                }
                biddingGrid.IsVisible = true;

                /* 最新出價金額 */
                myInfo = response.AuctionMyInfo;
                // With no previous bid the three last-price rows collapse to height 0 instead of
                // being hidden.
                if (myInfo != null && myInfo.LastBidPrice != null)
                {
                    lastPriceRow_Title.Height = 25;
                    lastPriceRow_Label.Height = 45;
                    lastPriceRow_Space.Height = 10;
                    lastBidPriceNowLabel.Text = myInfo.LastBidPrice.Value.ToString("#,##0");
                }
                else
                {
                    lastPriceRow_Title.Height = 0;
                    lastPriceRow_Label.Height = 0;
                    lastPriceRow_Space.Height = 0;
                }
            }
            catch (Exception exp) // 有時會出現「Element not found. The native control was probably removed.」
            {
                await DisplayAlert("系統發生錯誤！", "", "OK");
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }




        async void BidTipTapped(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;

                // Guests are sent to login, and the finally block's reload then runs on this page
                // too.
                if (App.Member == null)
                {
                    App.NavigateRootPage(new LoginWebPage(new AuctionPage(_which, _auction)), true);
                    return;
                }

                ApiResponse response = await ApiService.GetTsAuctionBidTip(_auction.AuctionID);
                if (response.Result)
                {
                    // The tip text comes back in CustErrMsg on both success and failure.
                    await DisplayAlert("您的出價提示", response.CustErrMsg, "OK");
                }
                else
                {
                    await DisplayAlert("無法取得提示", response.CustErrMsg, "OK");
                    return;
                }
            }
            catch (Exception exp) // 有時會出現「Element not found. The native control was probably removed.」
            {
                await DisplayAlert("系統發生錯誤！", "", "OK");
            }
            finally
            {
                procUserCtrl.IsVisible = false;
                // Reloads after every outcome, so the tip button can disappear once the tip count
                // or time limit is reached.
                await BringAuctionAsync();
            }
        }



        /// <summary>
        /// 出價 - 確定出價
        /// </summary>
        async void OnBiddingClicked(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;
                /* 必須要登入會員，才可以 出價 */
                if (App.Member == null)
                {
                    App.NavigateRootPage(new LoginWebPage(new AuctionPage(_which, _auction)), true);
                    return;
                }



                /* 必須要輸入出價金額 */
                int oldPrice = Convert.ToInt32(lastBidPriceNowLabel.Text.Replace(",", ""));
                int nowPrice = 0;
                // A null entry becomes "" and fails TryParse, as does any non-integer text, so the
                // member is asked for a valid amount.
                if (!int.TryParse((bidPriceEntry.Text ?? "").Replace(",", ""), out nowPrice))
                {
                    await DisplayAlert("請輸入正確的出價金額！", "", "OK");
                    return;
                }



                /* 出價 > 舊的出價 */
                if (nowPrice <= oldPrice)
                {
                    await DisplayAlert($"本次出價金額必須大於上次出價金額{lastBidPriceNowLabel.Text}！", "", "OK");
                    return;
                }



                /* Call Api */
                ApiResponse response = await ApiService.BidTsAuction(_auction.AuctionID, nowPrice);
                if (response.Result)
                {
                    await DisplayAlert("出價成功！", "", "OK");
                    bidPriceEntry.Text = "";
                    biddingGrid.IsVisible = false;
                    // Refreshes the app's member info after a successful bid; the auction itself
                    // is reloaded below whether the bid succeeded or not.
                    App.RefreshMemberInfo();
                }
                else
                {
                    await DisplayAlert(response.CustErrMsg, "", "OK");
                }

                await BringAuctionAsync();
            }
            catch (Exception exp)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }




        /// <summary>
        /// 出價 - 取消
        /// </summary>
        void OnCancelBiddingClicked(object sender, EventArgs e)
        {
            try
            {
                biddingGrid.IsVisible = false;
            }
            catch (Exception exp)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }



        /// <summary>
        /// 付款(直接跳轉此頁)
        /// </summary>
        void PayTapped(object sender, EventArgs e)
        {
            // Pushes the pay page onto the stack, so this page stays beneath it and does not
            // reload on return.
            App.NavigatePushPage(new AuctionPayPage(_which, _auction));
        }



        /// <summary>
        /// 查看訂單
        /// </summary>
        async void ViewOrderTapped(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;

                // Uses the related order ID saved by BringAuctionAsync and asks for the
                // payment-deadline notice address, which is joined to talkUri and extended with
                // "&", so it is treated as already carrying a query.
                string url = await ApiService.GetShoppingOrderUri(_relOrderID, ShoppingOrderActionEnum.PayDeadlineNotify);  // 付款期限通知單
                await App.OpenBrowser($"{App.talkUri}/{url}&{App.GetWebViewAppAndMemberQueryString()}");
            }
            catch (Exception exp)
            {
                await DisplayAlert("", "", "OK");
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }



        /// <summary>
        /// 追蹤拍賣
        /// </summary>
        async void AddToFavoritesTapped(object sender, EventArgs e)
        {
            try
            {
                // Unlike removal, adding requires a member; a guest goes to login.
                if (App.Member == null)
                {
                    App.NavigateRootPage(new LoginWebPage(new AuctionPage(_which, _auction)), true);
                    return;
                }

                ApiResponse response = await ApiService.AddTsAuctionToFavorites(_auction.AuctionID);
                if (response.Result)
                {
                    // 判斷追蹤與取消追蹤按鈕的顯示
                    addToFavoritesGrid.IsVisible = false;
                    removeFromFavoritesGrid.IsVisible = !addToFavoritesGrid.IsVisible;

                    await DisplayAlert("已加入追蹤", "", "OK");
                    App.RefreshMemberInfo();
                }
                else
                {
                    await DisplayAlert("系統發生錯誤！", "", "OK");
                }
            }
            catch (Exception exp)
            {
                await DisplayAlert("系統發生錯誤！", "", "OK");
            }
        }



        /// <summary>
        /// 取消追蹤
        /// </summary>
        async void RemoveFromFavoritesTapped(object sender, EventArgs e)
        {
            try
            {
                // No member check: the remove button is only made visible when bid info exists,
                // which BringAuctionAsync fetches only for a logged-in member.
                ApiResponse response = await ApiService.RemoveTsAuctionFromFavorites(_auction.AuctionID);
                if (response.Result)
                {
                    // 判斷追蹤與取消追蹤按鈕的顯示
                    addToFavoritesGrid.IsVisible = true;
                    removeFromFavoritesGrid.IsVisible = !addToFavoritesGrid.IsVisible;

                    await DisplayAlert("已移除追蹤", "", "OK");
                    App.RefreshMemberInfo();
                }
                else
                {
                    await DisplayAlert("系統發生錯誤！", "", "OK");
                }
            }
            catch (Exception exp)
            {
                await DisplayAlert("系統發生錯誤！", "", "OK");
            }
        }




        /// <summary>
        /// 搜尋
        /// </summary>
        void OnSearchTapped(object sender, EventArgs e)
        {
            // Replaces the navigation root with a search page for the same _which, so this page is
            // not kept underneath it.
            App.NavigateRootPage(new AuctionSearchPage(_which), true);
        }



        /// <summary>
        ///  功能選單
        /// </summary>
        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }



        /// <summary>
        /// 返回前一頁。
        /// </summary>      
        async void OnBackTapped(object sender, EventArgs e)
        {
            // Pops this page from the navigation stack it was pushed onto.
            await Navigation.PopAsync();
        }




        //******************************
        // 硬體或軟體的返回鍵(Android系統)
        //******************************
        protected override bool OnBackButtonPressed()
        {
            // App.NavigatePopPage decides the return value; in Xamarin.Forms true means the back
            // press is handled and the default back behavior is skipped.
            return App.NavigatePopPage();
        }



        /// <summary>
        /// Chooses which web page OnAppearing opens for a new encrypted order ID; None is the
        /// constructor's default.
        /// </summary>
        public enum BrowserAction
        {
            CreditCardAuth = 0,
            OrderDetail = 1,
            None = 2,
        }
    }
}
