/*
 * Builds a scrolling list of auctions, two per row, from cached JSON pages keyed by talk ID and
 * page number. OnAppearing loads page 1 only on the first appearance. The Scrolled handler then
 * fetches each following page when the view reaches the bottom and the last fetch reported more.
 * BringPageData reads one page and hands its auctions to BringAuctions, which appends row grids
 * built by CreateAuctionGrid. _page, _hasMore, _loading and _pageHasData carry state between these
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Converters;



using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Transformations;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppOnlyTsAuctionsPage : ContentPage {
        /// <summary>
        /// Set from the last fetched page's HasMore. Until the first fetch it is false, so
        /// scrolling cannot trigger a fetch.
        /// </summary>
        private bool _hasMore;
        /// <summary>
        /// Becomes true once the first row is added, so only the very first row gets a top margin.
        /// </summary>
        private bool _pageHasData = false;
        // True while a scroll's page fetch is awaited, so further scroll events wait for it.
        private bool _loading = false;

        /// <summary>
        /// Cleared in the finally blocks, so the initial load runs only on the first OnAppearing,
        /// even if that attempt failed.
        /// </summary>
        private bool navigateFirst = true;
        /// <summary>
        /// Page 1 is fetched by OnAppearing, and each scroll fetch raises the number first.
        /// </summary>
        private int _page = 1;
        /// <summary>
        /// Horizontal margin is a twenty-fifth of the screen width, for example 15 on a 375-wide
        /// screen.
        /// </summary>
        private double _margin = App.displayScreenWidth / 25d;

        public AppOnlyTsAuctionsPage() {
            InitializeComponent();

            // pageScrollView 滑到底下
            pageScrollView.Scrolled += async (sender, e) => {
                var scrollView = (ScrollView)sender;
                if (_hasMore && !_loading) {
                    // Bottom reached when content height is within view height plus offset, for
                    // example content 2000, view 800, ScrollY 1200 meets it.
                    if (scrollView.ContentSize.Height <= scrollView.Height + e.ScrollY) {
                        try {
                            _loading = true;
                            procUserCtrl.IsVisible = true;
                            // The page number goes up before the fetch, and each page number has
                            // its own cache file name. A Scrolled event that meets the condition
                            // once this fetch has ended and _hasMore is still true fetches a
                            // further page.
                            _page++;
                            await this.BringPageData();
                        } catch (Exception) {
                            // The finally block still clears _loading and hides the progress
                            // control before this return takes effect.
                            return;
                        } finally {
                            _loading = false;
                            procUserCtrl.IsVisible = false;
                        }
                    }
                }
            };
        }

        protected async override void OnAppearing() {
            try {
                pageScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Always;

                // Later appearances, such as returning from a pushed AuctionPage, skip the load,
                // so rows already built are not added a second time.
                if (this.navigateFirst) {
                    if (!App.CheckNetworkAccess()) {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }

                    // iOS : status bar style
                    if (Device.RuntimePlatform == Device.iOS) {
                        DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(
                          App.AppTheme.StatusBarBgColor.GetHexString(),
                          App.AppTheme.StatusBarTextColor);
                    }

                    // 載入頁面資料
                    await this.BringPageData();
                }
            } catch (Exception) {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            } finally {
                // Runs on every path, including the network-failure return, so this block never
                // retries on later appearances.
                this.navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        // 取得並顯示競標資料
        private async Task BringPageData() {
            // BringPageData shows the progress control itself, so it is shown both on the initial
            // load and on scroll fetches.
            procUserCtrl.IsVisible = true;

            try {
                if (!App.CheckNetworkAccess()) {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                // Each page has its own file name, for example AppOnlyTsAuctions_ followed by the
                // talk ID, an underscore, 3 and .json for page 3.
                AppOnlyTsAuctionPage data = await ApiService.GetCacheObj<AppOnlyTsAuctionPage>(App.cacheFileUri + "AppOnlyTsAuctions_" + App.talkID + "_" + _page + ".json");
                this.BringAuctions(data.Auctions);
                // On a network failure the method returns before this line, so _hasMore keeps its
                // value from the previous page.
                _hasMore = data.HasMore;
                return;

            } catch (Exception) {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                return;
            } finally {
                this.navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        private void BringAuctions(List<AppOnlyTsAuction> auctions) {
            try {
                // With a margin of 15, the gap between the two cells is 10 and each cell width is
                // (375 - 30 - 10) / 2 = 167.5.
                double auctionPicGap = _margin * 2 / 3;
                double auctionWidth = (App.displayScreenWidth - _margin * 2 - auctionPicGap) / 2;
                // Each pass builds one row of three columns: a cell, the gap, and a cell.
                for (int i = 0; i < auctions.Count; i++) {
                    var grid = new Grid();
                    auctionsStackLayout.Children.Add(grid);
                    // The first row gets the margin on all four sides. Later rows have no top
                    // margin, because the previous row's bottom margin already spaces them.
                    if (_pageHasData) {
                        grid.Margin = new Thickness(_margin, 0, _margin, _margin);
                    } else {
                        grid.Margin = new Thickness(_margin);
                    }
                    grid.RowSpacing = 0;
                    grid.ColumnSpacing = 0;
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(auctionWidth) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(auctionPicGap) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(auctionWidth) });

                    grid.Children.Add(CreateAuctionGrid(auctions[i], auctionWidth), 0, 0);

                    // Takes the next auction into column 2 when one remains and skips it with i++.
                    // With five auctions the rows are (0,1), (2,3) and (4) with column 2 empty.
                    if (i < auctions.Count - 1) {
                        grid.Children.Add(CreateAuctionGrid(auctions[i + 1], auctionWidth), 2, 0);
                        i++;
                    }

                    _pageHasData = true;
                }
            } catch (Exception) {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                return;
            }
        }

        /// <summary>
        /// The cell has three rows: a square picture as tall as the cell is wide, then two 48-high
        /// rows for the name and for the dates and price. Any exception while building it makes it
        /// return null.
        /// </summary>
        private Grid CreateAuctionGrid(AppOnlyTsAuction auction, double auctionWidth) {
            try {
                var auctionGrid = new Grid { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, RowSpacing = 0, ColumnSpacing = 0 };

                var tapTitle = new TapGestureRecognizer();
                // The lambda captures this auction, so each cell opens its own auction's page.
                tapTitle.Tapped += (s, e) => { App.NavigatePushPage(new AuctionPage("", new TsAuctionListModel { AuctionID = auction.AuctionID, AuctionName = auction.AuctionName }, "", AuctionPage.BrowserAction.None, TitleLeftIconEnum.BackIcon)); };
                auctionGrid.GestureRecognizers.Add(tapTitle);

                auctionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(auctionWidth) }); // 圖片
                auctionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) }); // 標題
                auctionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) }); // 時間

                // 外框
                var bgBox = new BoxView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Color = Color.FromHex("ededef") };
                // The grey box spans all three rows, and the white box on top of it is inset by 1,
                // which leaves a one-unit grey border.
                auctionGrid.Children.Add(bgBox, 0, 0); Grid.SetRowSpan(bgBox, 3);

                var whiteBox = new BoxView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Color = Color.FromHex("ffffff"), Margin = new Thickness(1) };
                auctionGrid.Children.Add(whiteBox, 0, 0); Grid.SetRowSpan(whiteBox, 3);

                // 競標圖片
                auctionGrid.Children.Add(new FFImageLoading.Forms.CachedImage {
                    Source = auction.AuctionPic,
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = "PicLoading.png",
                    ErrorPlaceholder = "PicError.png",
                    WidthRequest = auctionWidth,
                    HeightRequest = auctionWidth,
                    Margin = new Thickness(1, 1, 1, 1)
                }, 0, 0);

                // 競標狀況 
                string stats = "";
                string fntColor = "";
                string bgColor = "";
                // The first branch covers an auction that has started and not yet ended. The
                // second covers one not yet started, and the third one already ended.
                if (auction.BgTime <= DateTime.Now && auction.EndTime >= DateTime.Now) {
                    stats = "競標中"; fntColor = "ffffff"; bgColor = "e02727";
                } else if (auction.BgTime > DateTime.Now) {
                    stats = "尚未開始"; fntColor = "76838f"; bgColor = "e4eaec";
                } else if (auction.EndTime <= DateTime.Now) {
                    stats = "競標結束"; fntColor = "ffffff"; bgColor = "b4289e";
                }

                // No status badge is drawn when none of the three branches set a status.
                if (!string.IsNullOrEmpty(stats)) {
                    // Badge width grows with the text length, 14 per character plus 20: 62 for 競標中
                    // and 76 for 尚未開始.
                    var statusBox = new BoxView { Color = Color.FromHex(bgColor), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, WidthRequest = (stats.Length * 14) + 20, HeightRequest = 30 };
                    auctionGrid.Children.Add(statusBox, 0, 0);
                    // The label is inset 10 from the left and 5 from the top, so it sits inside
                    // the 30-high badge.
                    auctionGrid.Children.Add(new Label { Text = stats, TextColor = Color.FromHex(fntColor), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(10, 5, 0, 0) }, 0, 0);
                }

                // 競標名稱
                auctionGrid.Children.Add(new Label {
                    Text = auction.AuctionName,
                    TextColor = Color.FromHex("000000"),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(8, 5, 8, 5)
                }, 0, 1);

                // 競標時間(起標/結束)
                auctionGrid.Children.Add(new Label {
                    Text = auction.BgTime > DateTime.Now ? "起標：" + auction.BgTime.ToString("yyyy/MM/dd") : "結標：" + auction.EndTime.ToString("yyyy/MM/dd"),
                    TextColor = Color.FromHex("a1a1a1"),
                    FontSize = 13,
                    Margin = new Thickness(8, 3, 8, 3)
                }, 0, 2);

                // 底價
                auctionGrid.Children.Add(new Label {
                    Text = "底價︰" + auction.ReservePrice.ToString("#,##0"),
                    TextColor = Color.FromHex("a1a1a1"),
                    FontSize = 13,
                    Margin = new Thickness(8, 21, 8, 3)
                }, 0, 2);

                return auctionGrid;
            } catch (Exception) {
                return null;
            }
        }

        // 開啟 Menu
        private void OnMenuTapped(object sender, EventArgs e) {
            // Opens the menu control declared in the page's XAML.
            MenuUserControl.Show();
        }

        // Android 當使用者按下返回按鍵被觸發的事件，Windows/UWP 平台目前尚無返回按鍵
        protected override bool OnBackButtonPressed() {
            // The back key's result is whatever App.NavigatePopPage returns.
            return App.NavigatePopPage();
        }
    }
}
