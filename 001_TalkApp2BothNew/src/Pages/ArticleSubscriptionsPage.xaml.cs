/*
 * Shows the signed-in member's article subscriptions in a list that loads 20 at a time. On its
 * first appearance the page checks the network, sets the iOS status bar and sends a guest to
 * login, then fetches the first page. Pull-to-refresh starts again from page 1 and replaces the
 * list, while the last row coming into view fetches the next page and appends it. All three loads
 * share page, pageSize and hasMore, and turn page into a 1-based inclusive item range through
 * BgItem and EndItem.
 */
using Newtonsoft.Json;
using System;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleSubscriptionsPage : ContentPage
    {
        /// <summary>
        /// Taken from the BindingContext set in XAML; its ArticleSubscriptions collection is
        /// replaced on first load and refresh and appended to while paging.
        /// </summary>
        private ArticleSubscriptionsViewModel viewModel;
        /// <summary>
        /// Cleared in OnAppearing's finally, so coming back from a pushed page keeps the loaded
        /// list instead of fetching again.
        /// </summary>
        private bool navigateFirst = true;
        private int page = 1;
        private int pageSize = 20;
        /// <summary>
        /// Mirrors the server's HasMore flag; once false, reaching the last row fetches nothing
        /// more.
        /// </summary>
        private bool hasMore = true;
        // True while the next page is being fetched, so the last row appearing again waits for it.
        private bool loading = false;

        public int BgItem
        {
            // First item of the current page, 1-based: page 3 with pageSize 20 gives (3 - 1) * 20
            // + 1 = 41.
            get { return (page - 1) * pageSize + 1; }
        }

        public int EndItem
        {
            // Inclusive last item: for page 3 this is 41 + 20 - 1 = 60.
            get { return BgItem + pageSize - 1; }
        }

        public ArticleSubscriptionsPage()
        {
            InitializeComponent();
            // The cast throws InvalidCastException if the XAML binds any other type.
            viewModel = (ArticleSubscriptionsViewModel)BindingContext;
        }

        protected override async void OnAppearing()
        {
            try
            {
                //檢查網路狀況
                if (!App.CheckNetworkAccess())
                {
                    // After this early return the finally block still runs and hides procUserCtrl.
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    //此方法在行動裝置設定 Status bar 前景色
                    DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(
                                                        App.AppTheme.StatusBarBgColor.GetHexString(),
                                                        App.AppTheme.StatusBarTextColor);
                }

                //檢查登入狀況
                if (App.Member == null)
                {
                    // A new instance is given to the login page, so its navigateFirst is true and
                    // it loads on its first appearance.
                    App.NavigateRootPage(new LoginWebPage(new ArticleSubscriptionsPage()), true);
                    return;
                }

                if (navigateFirst)
                {
                    //取得文章訂閱列表
                    var result = await ApiService.GetArticleSubscriptions(BgItem, EndItem);
                    // A null or empty result shows the no-data view and leaves hasMore unchanged.
                    if (result != null && result.ArticleSubscribes.Count > 0)
                    {
                        ArticleSubscriptionsScrollView.IsVisible = true;
                        NoDataStackLayout.IsVisible = false;
                        viewModel.ArticleSubscriptions = result.ArticleSubscribes;
                        hasMore = result.HasMore;
                    }
                    else
                    {
                        ArticleSubscriptionsScrollView.IsVisible = false;
                        NoDataStackLayout.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above replaces the root with the error page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                navigateFirst = false;
                // Hidden on every path, including the early returns.
                procUserCtrl.IsVisible = false;
            }
        }

        async void ArticleSubscriptionsRefreshing(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;
                // Resetting page makes BgItem and EndItem ask for items 1 to 20.
                page = 1;
                //取得文章訂閱列表
                var result = await ApiService.GetArticleSubscriptions(BgItem, EndItem);
                // As on the first load, an empty result shows the no-data view.
                if (result != null)
                {
                    // Replacing the collection drops every item appended by earlier paging.
                    viewModel.ArticleSubscriptions = result.ArticleSubscribes;
                    hasMore = result.HasMore;
                    ArticleSubscriptionsScrollView.IsVisible = result.ArticleSubscribes.Count > 0;
                    NoDataStackLayout.IsVisible = result.ArticleSubscribes.Count == 0;
                }
            }
            catch (Exception ex)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                // Ends the pull-to-refresh spinner whether or not the request succeeded.
                ArticleSubscriptionListView.IsRefreshing = false;
                procUserCtrl.IsVisible = false;
            }
        }

        async void ArticleSubscriptionItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // Fires only for the current last row: with 20 items loaded, that is ItemIndex 19.
                if (hasMore && !loading && e.ItemIndex == viewModel.ArticleSubscriptions.Count - 1)
                {
                    loading = true;
                    procUserCtrl.IsVisible = true;
                    // Page is incremented before the call; a failed request gives it back, so the
                    // next load asks for the same page again.
                    page++;
                    //取得會員文章訂閱
                    var result = await ApiService.GetArticleSubscriptions(BgItem, EndItem);
                    if (result != null)
                    {
                        foreach (var item in result.ArticleSubscribes)
                        {
                            // Items are added to the existing collection so rows already shown
                            // stay in place.
                            viewModel.ArticleSubscriptions.Add(item);
                        }
                        hasMore = result.HasMore;
                    }
                    else
                    {
                        page--;
                    }
                    loading = false;
                }
            }
            catch (Exception ex)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        void ArticleSubscriptionListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Assumes the list is bound to ArticleSubscription items.
            var articleSubscription = (ArticleSubscription)e.Item;
            //清除文章訂閱新文章數
            articleSubscription.FindArticleCnt = 0;
            //文章訂閱最新檢查時間設定為新文章時間
            articleSubscription.CheckBgTime = articleSubscription.FindArticleTime;
            // The new-article count and check time are changed on the local item only; just the
            // subscription ID goes to the detail page.
            App.NavigatePushPage(new ArticleSubscriptionPage(articleSubscription.SubscribeID));
        }

        void OnArticleSubscriptionAddPageTapped(object sender, EventArgs e)
        {
            // Navigates by replacing the root page rather than pushing onto the stack.
            App.NavigateRootPage(new ArticleSubscriptionAddPage(), true);
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returns App.NavigatePopPage's result, which tells the platform whether the back
            // press was handled.
            return App.NavigatePopPage();
        }
    }
}
