/*
 * A slide-in side menu whose sections, sub-entries and login state are built from server data. The
 * constructor parks the view just off the left edge of the screen, starts SetMenu and
 * CheckLiveStream without awaiting them, and repeats the live-stream check every three minutes
 * through a MyTimer. SetMenu turns TalkInfo and AppOnlySumm into visible grids and tappable rows,
 * and CheckLiveStream stores the current stream's details in fields that OnLiveStreamTapped later
 * reads. Show and Hide only animate TranslationX, and Hide then calls AfterHide. Tap handlers
 * either navigate through App.NavigateRootPage or expand and collapse a section.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Pages;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.UserCtrls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuUserCtrl : ContentView
    {
        /// <summary>
        /// Live-stream details from the last non-null CheckLiveStream result. A null result hides
        /// the grid but keeps the old values, and before any successful check they are 0 and "".
        /// </summary>
        int _lsID = 0;
        string _lsVideoUri = "";
        /// <summary>
        /// Negative screen width minus one, so the whole view sits just past the left edge. For
        /// example, a width of 360 gives -361.
        /// </summary>
        int hideX = Convert.ToInt32(App.displayScreenWidth) * -1 - 1;
        /// <summary>
        /// Length in milliseconds of the slide animation in both Show and Hide.
        /// </summary>
        uint animationDuration = 150;

        /// <summary>
        /// Called after the hide animation has finished, so the handler sees the menu already
        /// off-screen.
        /// </summary>
        public AfterHideDelegate AfterHide { get; set; }
        string _lsName = "";
        MyTimer _checkLiveStreamTimer;

        public MenuUserCtrl()
        {
            InitializeComponent();
            // Starting off-screen means the first Show slides the menu in from the left.
            this.TranslationX = hideX;
            // SetMenu is async void, so the constructor returns before the menu is filled in.
            SetMenu();
            // The returned task is not awaited. CheckLiveStream catches its own exceptions, so the
            // discarded task does not fault.
            CheckLiveStream();
            _checkLiveStreamTimer = new MyTimer(
                TimeSpan.FromMinutes(3),
                async () => {
                    await CheckLiveStream();
                }
            );
               _checkLiveStreamTimer.Start(true);
        }


        private async Task CheckLiveStream()
        {
            // Any failure, including from App.CheckLiveStream, is swallowed and leaves the grid's
            // visibility and the stored fields as they were.
            try
            {
                // A null result is treated as "no live stream right now".
                TsLiveStreamListVM result = await App.CheckLiveStream();
                if (result != null)
                {
                    this.LiveStreamGrid.IsVisible = true;
                    _lsID = result.LsID;
                    _lsName = result.LsName;
                    _lsVideoUri = result.VideoUri;
                }
                else
                {
                    this.LiveStreamGrid.IsVisible = false;
                }
            }
            catch (Exception)
            {
            }
        }

        void OnSubSideTapped(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// async void, so callers cannot await the slide. It animates from wherever the view
        /// currently is to the on-screen position.
        /// </summary>
        public async void Show()
        {
            await this.TranslateTo(0, 0, animationDuration);
        }
        public async void Hide()
        {
            await this.TranslateTo(hideX, 0, animationDuration);
            // The callback is checked for null because no handler has to be assigned.
            if (AfterHide != null)
                AfterHide();
        }

        /// <summary>
        /// Each call appends rows and gesture recognizers and clears nothing first, so a second
        /// call adds the same entries again. Any exception stops the build partway and leaves what
        /// was already added.
        /// </summary>
        internal async void SetMenu()
        {
            try
            {
                TalkInfo talkInfo = await ApiService.GetTalkInfo();

                // Without talk info nothing below runs, including the app-only entries and the
                // login/logout visibility.
                if (talkInfo == null) return;

                AppOnlySumm appOnlySumm = await ApiService.GetAppOnlySumm();

                ShoppingGrid.IsVisible = talkInfo.MenuHasShopping;
                AuctionGrid.IsVisible = talkInfo.MenuHasAuction;
                CalendarGrid.IsVisible = talkInfo.MenuHasCalendar;


                if (talkInfo.ArticleCats.Count > 0)
                {
                    ArticleCatDisplayGrid.IsVisible = true;
                    ArticleCatShowIcon.IsVisible = true;

                    // Only level-1 categories get a row, ordered by Sort and then CatID. For
                    // example, (Sort 1, ID 7), (Sort 2, ID 3) and (Sort 1, ID 5) come out as ID 5,
                    // ID 7, ID 3.
                    foreach (var cat in talkInfo.ArticleCats.Where(x => x.Lv == 1).OrderBy(x => x.Sort).ThenBy(x => x.CatID))
                    {
                        TapGestureRecognizer catGridTap = new TapGestureRecognizer();
                        // Each iteration has its own cat variable, so every row opens its own
                        // category, passed as a one-element ID array.
                        catGridTap.Tapped += (s, e) => App.NavigateRootPage(new ArticlesPage(cat.CatName, new int[] { cat.CatID }), true);

                        ArticleCatStackLayout.Children.Add(CreateLv2MenuGrid(cat.CatName, catGridTap));
                    }
                }

                if (talkInfo.ShoppingMenus.Count > 0)
                {
                    ShoppingCatDisplayGrid.IsVisible = true;
                    ShoppingCatShowIcon.IsVisible = true;

                    foreach (var menu in talkInfo.ShoppingMenus)
                    {
                        TapGestureRecognizer catGridTap = new TapGestureRecognizer();
                        // Each shopping row opens its own LinkUrl in a web view titled for
                        // shopping.
                        catGridTap.Tapped += (s, e) => App.NavigateRootPage(
                            new WebViewPage(menu.LinkUrl, "行動購物", "Shopping", TitleLeftIconEnum.MenuIcon), 
                            false
                            );

                        ShoppingCatStackLayout.Children.Add(CreateLv2MenuGrid(menu.MenuName, catGridTap));
                    }
                }


                if (appOnlySumm != null)
                {
                    // The app-only group appears when at least one of the three counts is
                    // positive. Each positive count then enables its own entry.
                    if (appOnlySumm.ArticleCnt > 0 || appOnlySumm.ProdCnt > 0 || appOnlySumm.AuctionCnt > 0)
                    {
                        AppOnlyGrid.IsVisible = true;

                        if (appOnlySumm.ArticleCnt > 0)
                        {
                            // One recognizer is shared by the fixed app-only grid and a row
                            // appended to the article list, so both open the same page. That row
                            // comes after all level-1 categories because those were added earlier.
                            TapGestureRecognizer catGridTap = new TapGestureRecognizer();
                            catGridTap.Tapped += (s, e) => App.NavigateRootPage(new AppOnlyArticlesPage(), true);

                            AppOnlyArticleGrid.IsVisible = true;
                            AppOnlyArticleGrid.GestureRecognizers.Add(catGridTap);
                            
                            ArticleCatStackLayout.Children.Add(CreateLv2MenuGrid("會員專屬", catGridTap));
                        }
                        if (appOnlySumm.ProdCnt > 0)
                        {
                            // Like the article case, this recognizer is shared by the fixed grid
                            // and a row appended after the shopping menus.
                            TapGestureRecognizer catGridTap = new TapGestureRecognizer();
                            catGridTap.Tapped += (s, e) => App.NavigateRootPage(new AppOnlyTsProdsPage(), true);

                            AppOnlyProdGrid.IsVisible = true;
                            AppOnlyProdGrid.GestureRecognizers.Add(catGridTap);

                            ShoppingCatStackLayout.Children.Add(CreateLv2MenuGrid("會員專屬", catGridTap));
                        }
                        if (appOnlySumm.AuctionCnt > 0)
                        {
                            // Auctions get no generated row. The same recognizer is attached to
                            // two fixed grids instead.
                            TapGestureRecognizer catGridTap = new TapGestureRecognizer();
                            catGridTap.Tapped += (s, e) => App.NavigateRootPage(new AppOnlyTsAuctionsPage(), true);

                            AppOnlyAuctionGrid.IsVisible = true;
                            AppOnlyAuctionGrid.GestureRecognizers.Add(catGridTap);

                            AuctionAppOnlyGrid.IsVisible = true;
                            AuctionAppOnlyGrid.GestureRecognizers.Add(catGridTap);
                        }
                    }
                }

                // Login and logout visibility reflects App.Member at the moment SetMenu reaches
                // this point.
                if (App.Member != null)
                {
                    LoginGrid.IsVisible = false;
                    LogoutGrid.IsVisible = true;
                }
                else
                {
                    LoginGrid.IsVisible = true;
                    LogoutGrid.IsVisible = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a 28-unit-high row with one left-aligned, vertically centred label in the theme's
        /// level-2 colour. With a null recognizer the row is not tappable. If building the label
        /// throws, the grid is returned without it.
        /// </summary>
        Grid CreateLv2MenuGrid(string name, TapGestureRecognizer catGridTap)
        {
            Grid grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HeightRequest = 28
            };

            try
            {
                if (catGridTap != null)
                    grid.GestureRecognizers.Add(catGridTap);

                Label label = new Label
                {
                    Text = name,
                    TextColor = App.AppTheme.MenuBottomLv2Color,
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                grid.Children.Add(label, 0, 0);
            }
            catch (Exception)
            {
            }

            return grid;
        }

        void OnGoToMainPageTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new MainPage(), true);
        }
        /// <summary>
        /// All four toggle handlers flip the section's stack layout. The "show" icon is visible
        /// while the section is collapsed and the "hide" icon while it is expanded, so the pair
        /// always mirrors the layout.
        /// </summary>
        void OnArticleCatDisplayTapped(object sender, EventArgs e)
        {
            if (this.ArticleCatStackLayout.IsVisible)
            {
                this.ArticleCatStackLayout.IsVisible = false;
                this.ArticleCatShowIcon.IsVisible = true;
                this.ArticleCatHideIcon.IsVisible = false;
            }
            else
            {
                this.ArticleCatStackLayout.IsVisible = true;
                this.ArticleCatShowIcon.IsVisible = false;
                this.ArticleCatHideIcon.IsVisible = true;
            }
        }

        void OnAuctionListDisplayTapped(object sender, EventArgs e)
        {
            if (this.AuctionListStackLayout.IsVisible)
            {
                this.AuctionListStackLayout.IsVisible = false;
                this.AuctionListShowIcon.IsVisible = true;
                this.AuctionListHideIcon.IsVisible = false;
            }
            else
            {
                this.AuctionListStackLayout.IsVisible = true;
                this.AuctionListShowIcon.IsVisible = false;
                this.AuctionListHideIcon.IsVisible = true;
            }
        }

        void OnShoppingCatDisplayTapped(object sender, EventArgs e)
        {
            if (this.ShoppingCatStackLayout.IsVisible)
            {
                this.ShoppingCatStackLayout.IsVisible = false;
                this.ShoppingCatShowIcon.IsVisible = true;
                this.ShoppingCatHideIcon.IsVisible = false;
            }
            else
            {
                this.ShoppingCatStackLayout.IsVisible = true;
                this.ShoppingCatShowIcon.IsVisible = false;
                this.ShoppingCatHideIcon.IsVisible = true;
            }
        }

        void OnAppOnlyListDisplayTapped(object sender, EventArgs e)
        {
            if (this.AppOnlyListStackLayout.IsVisible)
            {
                this.AppOnlyListStackLayout.IsVisible = false;
                this.AppOnlyListShowIcon.IsVisible = true;
                this.AppOnlyListHideIcon.IsVisible = false;
            }
            else
            {
                this.AppOnlyListStackLayout.IsVisible = true;
                this.AppOnlyListShowIcon.IsVisible = false;
                this.AppOnlyListHideIcon.IsVisible = true;
            }
        }

        void OnGoToShoppingIndexTapped(object sender, EventArgs e)
        {
                // The shopping index address is App.talkUri with the index page path appended.
                App.NavigateRootPage(new WebViewPage(App.talkUri + "/tsindex.aspx", "行動購物", "Shopping", TitleLeftIconEnum.MenuIcon), false);
        }

        void OnGoToDisplayAuctionsPageTapped(object sender, EventArgs e)
        {
            // These three handlers differ only in the first AuctionsPage argument: empty,
            // "MyBidding" or "MyFavorites".
            App.NavigateRootPage(new AuctionsPage("", "", ""), true);
        }

        void OnGoToMyBiddingAuctionsPageTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new AuctionsPage("MyBidding", "", ""), true);
        }

        void OnGoToMyFavoriteAuctionsPageTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new AuctionsPage("MyFavorites", "", ""), true);
        }

        void OnGoToArticleSubscriptionsPageTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new ArticleSubscriptionsPage(), true);
        }
      
        void OnGoToTalkNotificationsPageTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new TalkNotificationsPage(), true);
        }

        void OnLoginTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new LoginWebPage(), true);
        }

        /// <summary>
        /// Logout runs in order: network check, server logout, local logout, member refresh,
        /// notice, then home. Each failure alerts and returns early, so local state is only cleared
        /// after the server logout succeeds.
        /// </summary>
        async void OnLogoutTapped(object sender, EventArgs e)
        {
            try
            {
                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                var apiResult = await ApiService.Logout();
                if (!apiResult.Result)
                {
                    // Alerts are shown through this.Parent.Parent cast to ContentPage, which
                    // assumes the menu sits exactly two levels below a page. If the cast fails,
                    // the catch block below handles it.
                    await ((ContentPage)this.Parent.Parent).DisplayAlert("登出失敗", "請您再重新嚐試登出。", "我知道了");

                    return;
                }

                if (!App.LogoutMember())
                {
                    await ((ContentPage)this.Parent.Parent).DisplayAlert("登出失敗", "請您再重新嚐試登出。", "我知道了");
                    return;
                }

                // The member info is refreshed only after both the server and the local logout
                // have succeeded.
                App.RefreshMemberInfo();

                // The notice is awaited so the user dismisses it before the main page replaces the
                // current one.
                await ((ContentPage)this.Parent.Parent).DisplayAlert("您已登出會員", "訂閱文章、滔客訊息（個人）功能將無法使用，除非您重新登入。", "我知道了");

                App.NavigateRootPage(new MainPage(), true);

            }
            catch (Exception)
            {
                // Any exception in the sequence, including a failed parent cast, leads to the
                // system error page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }
        void OnGoToSettingPageTapped(object sender, EventArgs e)
        {
            try
            {
                // The try block also covers exceptions thrown while constructing the page, which
                // are routed to the error page.
                App.NavigateRootPage(new SettingPage(), true);
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }

        void OnGoToCalendarPageTapped(object sender, EventArgs e)
        {
            try
            {
                App.NavigateRootPage(new CalendarPage(), true);
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }
        void OnGoToOnlineMessagePageTapped(object sender, EventArgs e)
        {
            try
            {
                App.NavigateRootPage(new OnlineMessagePage(), true);
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }

        void OnLiveStreamTapped(object sender, EventArgs e)
        {
            try
            {
                // Uses the details saved by the most recent non-null live-stream check, not a
                // fresh lookup.
                App.NavigateRootPage(new LiveStreamPage(_lsID, _lsName, _lsVideoUri), true);
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }
    }
}
