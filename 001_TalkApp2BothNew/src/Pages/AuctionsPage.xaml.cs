/*
 * Shows a two-column grid of auction cards for one listing kind (the bidding list, the favorites
 * list, or by default all displayed auctions), with an optional keyword and sort key. OnAppearing
 * loads page 1 once per page instance. The scroll handler set in the constructor requests each
 * next page when the view reaches the bottom. Both paths hand the returned auctions to
 * BringAuction, which appends rows of two cards built by CreateAuctionGrid. The fields _page,
 * _hasMore and _loading are shared by these paths and keep paging in order.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.ObjectModel;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuctionsPage : ContentPage
    {
        /// <summary>
        /// Only "MyBidding" and "MyFavorites" are matched exactly; any other value, including
        /// empty, takes the display-auctions call and its title.
        /// </summary>
        private string _which = "";
        private string _keyword = "";
        private string _orderBy = "";
        /// <summary>
        /// Captured once and sent with every display-auctions request, so all pages of one listing
        /// are queried against the same moment.
        /// </summary>
        DateTime _viewingTime;
        /// <summary>
        /// OnAppearing requests this first page; the scroll handler increments before each request,
        /// so the first scroll asks for page 2.
        /// </summary>
        private int _page = 1;
        private int _pageSize = 20;
        /// <summary>
        /// Set from each response's HasMore; once false, the scroll handler stops asking for pages.
        /// </summary>
        private bool _hasMore = true;
        /// <summary>
        /// True while a scroll's page request is awaited, so further scroll events wait for it.
        /// </summary>
        private bool _loading = false;
        /// <summary>
        /// Once true, new rows drop their top margin, so stacked rows are one margin apart rather
        /// than two; it is set early when the query banner already takes the top space.
        /// </summary>
        private bool _pageHasData = false;
        /// <summary>
        /// Outer card margin in layout units, one 25th of the screen width; a 375-wide screen gives
        /// 15.
        /// </summary>
        private double _margin = App.displayScreenWidth / 25;
        /// <summary>
        /// OnAppearing loads only while this is true and its finally clears it, so coming back from
        /// a pushed card page keeps the list as it is instead of loading and appending again.
        /// </summary>
        private bool navigateFirst = true;
        public AuctionsPage(string which = "", string keyword = "", string orderBy = "")
        {
            InitializeComponent();

            _which = which;
            _keyword = keyword;
            _orderBy = orderBy;

            _viewingTime = DateTime.Now;

            // The query banner shows only when a keyword or a sort key was passed.
            if (!string.IsNullOrEmpty(_keyword) || !string.IsNullOrEmpty(_orderBy))
            {
                _pageHasData = true;
                // The banner text is the keyword, then ", " and the label of a known sort key; a
                // keyword with an unrecognized sort key leaves only "keyword, ".
                string query = "";
                if (!string.IsNullOrEmpty(_keyword))
                {
                    query += _keyword;
                }
                if (!string.IsNullOrEmpty(_orderBy))
                {
                    if (!string.IsNullOrEmpty(query))
                    {
                        query += ", ";
                    }
                    if (_orderBy == "BidMemberCnt")
                    {
                        query += "熱標商品";
                    }
                    if (_orderBy == "PriceASC")
                    {
                        query += "底價，低到高";
                    }
                    if (_orderBy == "PriceDESC")
                    {
                        query += "底價，高到低";
                    }
                    if (_orderBy == "EndTimeASC")
                    {
                        query += "結標時間，早到晚";
                    }
                    if (_orderBy == "EndTimeDESC")
                    {
                        query += "結標時間，晚到早";
                    }
                }
                // Moves the scroll view down 65 units so the query banner sits above the list.
                pageScrollView.Margin = new Thickness(0, 65, 0, 0);

                queryGrid.IsVisible = true;
                queryLabel.Text = query;
            }

            pageScrollView.Scrolled += async (sender, e) =>
            {
                var sv = (ScrollView)sender;
                // _loading keeps a burst of scroll events from sending several requests for the
                // same page.
                if (_hasMore && !_loading)
                {
                    // Fires when the bottom edge reaches the end of the content; with content
                    // height 2000 and view height 700, a ScrollY of 1300 gives 2000 <= 2000 and
                    // loads.
                    if (sv.ContentSize.Height <= (sv.Height + e.ScrollY))
                    {
                        try
                        {
                            _loading = true;
                            procUserCtrl.IsVisible = true;

                            // Incremented before the request so the call receives the new page
                            // number.
                            _page++;
                            TsAuctionListApiResponse apiResult = null;
                            switch (_which)
                            {
                                case "MyBidding":
                                    apiResult = await ApiService.GetTsMyBiddingAuctions(_keyword, _pageSize, _page);
                                    break;
                                case "MyFavorites":
                                    apiResult = await ApiService.GetTsMyFavoriteAuctions(_keyword, _pageSize, _page);
                                    break;
                                default:
                                    apiResult = await ApiService.GetTsDisplayAuctions(_keyword, _orderBy, _pageSize, _page, _viewingTime);
                                    break;
                            }
                            // A failed request gives its page number back, so the next scroll
                            // asks for the same page again.
                            if (apiResult == null || !apiResult.Result)
                            {
                                _page--;
                                return;
                            }
                            // A later response with HasMore false ends paging for this page
                            // instance.
                            _hasMore = apiResult.HasMore;
                            BringAuction(apiResult.Auctions);
                        }
                        catch (Exception ex)
                        {

                        }
                        finally
                        {
                            // Runs even after the early return on failure, so the next scroll can
                            // retry.
                            _loading = false;
                            procUserCtrl.IsVisible = false;
                        }
                    }
                }
            };
        }

        protected async override void OnAppearing()
        {
            try
            {
                pageScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Always;

                if (navigateFirst)
                {
                    // Without a network, the root page is replaced by the error page and nothing
                    // loads.
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected, null, null), false);
                        return;
                    }

                    // 設定沈浸式
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var bgColor = App.AppTheme.StatusBarBgColor.GetHexString();
                        DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(bgColor, App.AppTheme.StatusBarTextColor);
                    }

                    if (_which == "MyBidding" || _which == "MyFavorites")
                    {
                        // The bidding and favorites lists need a member; the login page receives a
                        // new AuctionsPage with the same arguments to show after login.
                        if (App.Member == null)
                        {
                            App.NavigateRootPage(new LoginWebPage(new AuctionsPage(_which, _keyword, _orderBy)), true);
                            return;
                        }
                    }

                    TsAuctionListApiResponse apiResult = null;
                    switch (_which)
                    {
                        case "MyBidding":
                            TitleLabel.Text = "我的競標";
                            apiResult = await ApiService.GetTsMyBiddingAuctions(_keyword, _pageSize, _page);
                            break;
                        case "MyFavorites":
                            TitleLabel.Text = "我的追蹤";
                            apiResult = await ApiService.GetTsMyFavoriteAuctions(_keyword, _pageSize, _page);
                            break;
                        default:
                            TitleLabel.Text = "所有競標";
                            apiResult = await ApiService.GetTsDisplayAuctions(_keyword, _orderBy, _pageSize, _page, _viewingTime);
                            break;
                    }

                    // The empty-state view shows when the response is missing, failed, or has a
                    // null or empty list; only otherwise are cards built.
                    noDataStackLayout.IsVisible = apiResult == null || !apiResult.Result || apiResult.Auctions == null || apiResult.Auctions.Count == 0;
                    // A missing response leaves _hasMore false, so scrolling requests nothing
                    // further.
                    _hasMore = apiResult != null && apiResult.HasMore;
                    if (!noDataStackLayout.IsVisible)
                        BringAuction(apiResult.Auctions);
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading replaces the root page with the system error page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption, null, null), true);
                return;
            }
            finally
            {
                // Also runs after the early returns for the network and login redirects, so this
                // page never loads on a later appearance.
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }


        private void BringAuction(ObservableCollection<TsAuctionListModel> auctions)
        {
            try
            {
                // With a 375-wide screen, _margin is 15, spacing 10, and each card is (375 - 30 -
                // 10) / 2 = 167.5 wide.
                double spacing = _margin * 2 / 3; //中間空間
                double auctionWidth = (App.displayScreenWidth - _margin * 2 - spacing) / 2;

                // Each pass builds one row and may take two auctions; with five auctions the rows
                // hold (0,1), (2,3) and (4), the last leaving the right column empty.
                for (int i = 0; i < auctions.Count; i++)
                {
                    var auctionsGrid = new Grid();
                    // Rows are appended below the existing ones, so scroll-loaded pages extend the
                    // list.
                    AuctionsStackLayout.Children.Add(auctionsGrid);

                    auctionsGrid.Margin = _pageHasData ? new Thickness(_margin, 0, _margin, _margin) : new Thickness(_margin);
                    auctionsGrid.RowSpacing = 0;
                    auctionsGrid.ColumnSpacing = 0;

                    auctionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(auctionWidth) });
                    auctionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(spacing) });
                    auctionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(auctionWidth) });

                    auctionsGrid.Children.Add(CreateAuctionGrid(auctions[i], auctionWidth), 0, 0);
                    if (i < auctions.Count - 1)
                    {
                        auctionsGrid.Children.Add(CreateAuctionGrid(auctions[i + 1], auctionWidth), 2, 0);
                        // Skips the auction just placed in the right column so the loop's own
                        // increment moves to the next pair.
                        i++;
                    }

                    _pageHasData = true;
                }

            }
            catch (Exception ex)
            {
                // A failure while laying out rows replaces the root page with the system error
                // page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption, null, null), true);
                return;
            }
        }

        /// <summary>
        /// Builds one card. Row 0 is a square image of auctionWidth, row 1 the name (up to two
        /// lines), row 2 the detail lines. Any exception gives an empty cell instead of a card, so
        /// the other cards still show.
        /// </summary>
        private Grid CreateAuctionGrid(TsAuctionListModel auction, double auctionWidth)
        {
            try
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                };

                var tapGesture = new TapGestureRecognizer();
                // The handler captures this card's auction and the listing kind, which are passed
                // to the detail page.
                tapGesture.Tapped += (s, e) =>
                {
                    App.NavigatePushPage(new AuctionPage(_which, auction, "", AuctionPage.BrowserAction.None, TitleLeftIconEnum.BackIcon));
                };
                grid.GestureRecognizers.Add(tapGesture);

                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(auctionWidth) });

                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });

                // The detail row is taller for the bidding list to fit a third line, the bid
                // price.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_which == "MyBidding" ? 66 : 48) });

                // A gray box across all three rows with a white box inset by 1 on top gives each
                // card a one-unit gray outline.
                var border = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Color = Color.FromHex("ededef"),
                };
                grid.Children.Add(border, 0, 0);
                border.SetValue(Grid.RowSpanProperty, 3);

                var insideBorder = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Color = Color.FromHex("ffffff"),
                    Margin = new Thickness(1)
                };
                grid.Children.Add(insideBorder, 0, 0);
                insideBorder.SetValue(Grid.RowSpanProperty, 3);

                //拍賣圖
                grid.Children.Add(

                                new CachedImage
                                {
                                    Source = auction.AuctionPic,
                                    Aspect = Aspect.AspectFill,
                                    LoadingPlaceholder = "PicLoading.png",
                                    ErrorPlaceholder = "PicError.png",
                                    WidthRequest = auctionWidth,
                                    HeightRequest = auctionWidth,
                                    Margin = new Thickness(1, 1, 1, 1),
                                }, 0, 0
                );

                //加上顏色標籤
                grid.Children.Add(
                                    new BoxView
                                    {
                                        Color = Color.FromHex(auction.Label.BgColorRGB),
                                        HorizontalOptions = LayoutOptions.Start,
                                        VerticalOptions = LayoutOptions.Start,
                                        WidthRequest = (auction.Label.Text.Length * 14) + 20,
                                        HeightRequest = 30,
                                    }, 0, 0
                                );
                // This text sits over the colored badge added just before, which is 14 units wide
                // per character plus 20; four characters give 76. The text's left margin of 10
                // matches half that padding.
                grid.Children.Add(
                    new Label { Text = auction.Label.Text, TextColor = Color.FromHex(auction.Label.TextColorRGB), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(10, 5, 0, 0) }, 0, 0
                    );

                //拍賣名稱
                grid.Children.Add(
                                new Label { Text = auction.AuctionName, TextColor = Color.FromHex("000000"), FontAttributes = FontAttributes.Bold, FontSize = 14, MaxLines = 2, LineBreakMode = LineBreakMode.TailTruncation, Margin = new Thickness(8, 5, 8, 5) }, 0, 1
                );
                // Unstarted auctions show their start date; every other label type shows the end
                // date.
                grid.Children.Add(
                    new Label { Text = auction.Label.LabelType == TalkApp2BothNew.Enums.TsAuctionLabelType.尚未開始 ? "起標：" + auction.BgTime.ToString("yyyy/MM/dd") : "結標：" + auction.EndTime.ToString("yyyy/MM/dd"), TextColor = Color.FromHex("a1a1a1"), FontSize = 13, Margin = new Thickness(8, 3, 8, 3) }, 0, 2
                );
                // The detail lines share row 2 and are stacked by top margins of 3, 21 and 39
                // rather than by separate rows.
                grid.Children.Add(
                    new Label { Text = "底價︰" + auction.ReservePrice.ToString("#,##0"), TextColor = Color.FromHex("a1a1a1"), FontSize = 13, Margin = new Thickness(8, 21, 8, 3) }, 0, 2
                );

                // The last bid price appears only in the bidding list, in the extra space its
                // taller row provides.
                if (_which == "MyBidding")
                {
                    grid.Children.Add(
                        new Label { Text = "出價︰" + auction.LastBidPrice.Value.ToString("#,##0"), TextColor = Color.FromHex("d52b2e"), FontSize = 13, Margin = new Thickness(8, 39, 8, 3) }, 0, 2
                    );
                }


                return grid;
            }
            catch (Exception ex)
            {
                // An exception yields an empty cell, so the row and the other cards still show.
                return new Grid();
            }
        }

        #region 選單處理
        private void OnMenuTapped(object sender, EventArgs e)
        {
            // Opens the menu control placed on this page.
            MenuUserControl.Show();
        }

        private void OnSearchTapped(object sender, EventArgs e)
        {
            // Replaces the root page with a search page for the same listing kind.
            App.NavigateRootPage(new AuctionSearchPage(_which), true);
        }
        #endregion

        protected override bool OnBackButtonPressed()
        {
            // The result of App.NavigatePopPage is returned to the platform as whether the back
            // press was handled.
            return App.NavigatePopPage();
        }
    }
}
