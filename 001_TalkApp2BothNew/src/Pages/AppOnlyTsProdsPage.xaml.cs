/*
 * Shows a scrolling list of products two per row, loaded a page at a time from cached JSON files
 * with infinite scrolling. OnAppearing runs BringPageData once for page 1. The Scrolled handler
 * increments _page and loads the next page whenever the view reaches the bottom and the last reply
 * said more pages exist. BringPageData hands each page's products to BringProds, which appends one
 * row Grid per pair of products to prodStackLayout. CreateProdGrid builds each tappable product
 * card, and a tap opens the product in a WebViewPage.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppOnlyTsProdsPage : ContentPage
    {
        /// <summary>
        /// Starts false, so scrolling loads nothing until the first reply sets it from
        /// prodPage.HasMore.
        /// </summary>
        bool _hasMore = false;
        /// <summary>
        /// Set once the first row is added and never cleared, so across all pages only the very
        /// first row gets a top margin.
        /// </summary>
        bool _pageHasData = false;
        // True while a scroll's page load is awaited, so further scroll events wait for it.
        bool _loading = false;
        /// <summary>
        /// Part of the cache file name for each load; the scroll handler increments it before
        /// requesting the next page.
        /// </summary>
        int _page = 1;
        /// <summary>
        /// With a screen width of 375 this is 15, and the spacing and card widths in BringProds
        /// derive from it.
        /// </summary>
        double _margin = App.displayScreenWidth / 25;

        public AppOnlyTsProdsPage()
        {
            InitializeComponent();
            // Loads the next page when the user reaches the bottom, but only if more pages exist
            // and no load is already running.
            pageScrollView.Scrolled += async (sender, e) => 
            {
                var sv = (ScrollView)sender;

                if (this._hasMore == true && this._loading == false)
                {
                    // Bottom test, e.g. content height 2000, viewport 600 and ScrollY 1400 gives
                    // 2000 <= 2000, which triggers a load.
                    if (sv.ContentSize.Height <= sv.Height + e.ScrollY)
                    {
                        try
                        {
                            // _loading is set before the await so scroll events fired meanwhile
                            // skip the block; finally clears it and hides the spinner whether the
                            // load succeeded or not.
                            this._loading = true;
                            procUserCtrl.IsVisible = true;
                            this._page++;
                            await BringPageData();
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        finally
                        {
                            this._loading = false;
                            procUserCtrl.IsVisible = false;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Checks the network and loads the first page only on the first appearance, so returning
        /// from a pushed WebViewPage keeps the existing list instead of loading it again.
        /// </summary>
        protected override async void OnAppearing()
        {
            //解決Android首次進入畫面無法向下捲動
            try
            {
                pageScrollView.VerticalScrollBarVisibility = ScrollBarVisibility.Always;

                // Cleared in finally, so this block runs at most once per page instance, even if
                // loading throws.
                if(navigateFirst)
                {
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }


                    // On iOS the status bar colours are set from App.AppTheme through a
                    // DependencyService implementation.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<Interfaces.IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }

                    await BringPageData();

                }

            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                this.navigateFirst = false;
                //隱藏loading
                procUserCtrl.IsVisible = false;
            }
            
        }

        /// <summary>
        /// Fetches the page numbered _page and appends its products. Without network access it
        /// navigates to the network error page and adds nothing.
        /// </summary>
        async Task BringPageData()
        {
            //顯示loading
            this.procUserCtrl.IsVisible = true;

            try
            {
                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                //預設一次載入兩個一行
                var prodPage = await ApiService.GetCacheObj<AppOnlyTsProdPage>($"{App.cacheFileUri}AppOnlyTsProds_{App.talkID}_{this._page}.json");

                // The reply was read from a cache file named by App.talkID and _page, e.g. page 2
                // reads AppOnlyTsProds_{talkID}_2.json; products are appended before HasMore is
                // stored for the scroll handler.
                BringProds(prodPage.Prods);

                this._hasMore = prodPage.HasMore;
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {

                // Also cleared here, so any completed load counts as the first navigation.
                this.navigateFirst = false;

                //隱藏loading
                this.procUserCtrl.IsVisible = false;
            }
        }


        bool navigateFirst = true;
        /// <summary>
        /// Appends rows to whatever is already in prodStackLayout, so later pages extend the list
        /// rather than replacing it.
        /// </summary>
        void BringProds(List<AppOnlyTsProd> prods)
        {
            try
            {
                // With margin 15: spacing is 10 and each card is (375 - 30 - 10) / 2 = 167.5 wide,
                // so two cards plus spacing fill the width between the side margins.
                double prodSpacing = _margin * 2 / 3;
                double prodWidth = (App.displayScreenWidth - (_margin * 2) - prodSpacing) / 2;

                for (int i = 0; i < prods.Count; i++)
                {
                    var grid = new Grid();
                    prodStackLayout.Children.Add(grid);
                    // Rows after the first omit the top margin because the previous row's bottom
                    // margin already separates them.
                    grid.Margin = this._pageHasData ? new Thickness(_margin, 0, _margin, _margin) : new Thickness(_margin);
                    grid.RowSpacing = 0;
                    grid.ColumnSpacing = 0;
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(prodWidth) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(prodSpacing) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(prodWidth) });
                    grid.Children.Add(CreateProdGrid(prods[i], prodWidth), 0, 0);
                    // Pairs products by advancing i an extra step, so 5 products give rows (0,1),
                    // (2,3) and (4), with the last card alone in the left column.
                    if(i < prods.Count - 1)
                    {
                        grid.Children.Add(CreateProdGrid(prods[i + 1], prodWidth), 2, 0);
                        i += 1;
                    }
                    this._pageHasData = true;
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
        }


        /// <summary>
        /// Builds one card with three rows: a square image prodWidth high, a name row 48 high and a
        /// price row 36 high.
        /// </summary>
        Grid CreateProdGrid(AppOnlyTsProd prod, double prodWidth)
        {
            try
            {
                var prodGrid = new Grid();
                prodGrid.HorizontalOptions = LayoutOptions.Fill;
                prodGrid.VerticalOptions = LayoutOptions.Fill;
                prodGrid.RowSpacing = 0;
                prodGrid.ColumnSpacing = 0;
                TapGestureRecognizer tap = new TapGestureRecognizer();
                // The handler captures prod, so each card opens its own product's URL built from
                // App.talkUri and EncryptProdID.
                tap.Tapped += (s, e) =>
                {
                    //導向TS商品
                    App.NavigatePushPage(new WebViewPage(App.talkUri + "/TsProdView.aspx?ProdID=" + prod.EncryptProdID, "會員專屬商品", "Shopping", TitleLeftIconEnum.BackIcon));
                };
                prodGrid.GestureRecognizers.Add(tap);
                prodGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(prodWidth) });
                prodGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(48) });
                prodGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(36) });
                BoxView bgBox = new BoxView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Color = Xamarin.Forms.Color.FromHex("ededef") };
                prodGrid.Children.Add(bgBox, 0, 0);
                Grid.SetRowSpan(bgBox, 3);
                // The white box is inset by 1 over the grey box spanning the same rows, leaving a
                // 1-unit grey border around the card; the image's margin of 1 keeps that border
                // visible.
                BoxView whiteBox = new BoxView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Color = Xamarin.Forms.Color.FromHex("ffffff"), Margin = new Thickness(1) };
                prodGrid.Children.Add(whiteBox, 0, 0);
                Grid.SetRowSpan(whiteBox, 3);


                prodGrid.Children.Add(new FFImageLoading.Forms.CachedImage()
                {
                    Source = prod.ProdPic,
                    WidthRequest = prodWidth,
                    HeightRequest = prodWidth,
                    Aspect = Aspect.AspectFill, //這裡是實現圖片自動縮放的屬性
                    Margin = new Thickness(1, 1, 1, 1),
                    LoadingPlaceholder = "PicLoading.png",
                    ErrorPlaceholder = "PicError.png"
                }, 0, 0);
                prodGrid.Children.Add(new Label()
                {
                    Text = prod.ProdName,
                    TextColor = Xamarin.Forms.Color.FromHex("000000"),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(8, 5, 8, 5)
                }, 0, 1);
                StackLayout priceStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Spacing = 0
                };
                // Sale price uses a thousands separator with no decimals, e.g. 1234 shows as
                // "$1,234".
                priceStackLayout.Children.Add(new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "$" + prod.SalePrice.ToString("#,##0"),
                    TextColor = Xamarin.Forms.Color.FromHex("cb3735"),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    Margin = new Thickness(8, 0, 0, 3)

                });
                // Market price is shown smaller, in grey and struck through, beside the sale
                // price.
                priceStackLayout.Children.Add(new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "$" + prod.MarketPrice.ToString("#,##0"),
                    TextColor = Xamarin.Forms.Color.FromHex("717171"),
                    FontSize = 12,
                    TextDecorations = TextDecorations.Strikethrough,
                    Margin = new Thickness(3, 0, 0, 3)
                });
                prodGrid.Children.Add(priceStackLayout, 0, 2);
                return prodGrid;
            }
            catch (Exception)
            {
                return null;
            }

        }
        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        /// <summary>
        /// Returns App.NavigatePopPage's result to Xamarin.Forms, where true means the press is
        /// handled and the default back action is skipped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return App.NavigatePopPage();
        }
    }
}
