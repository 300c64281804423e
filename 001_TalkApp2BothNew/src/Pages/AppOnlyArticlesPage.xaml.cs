/*
 * Shows a scrolling list of articles for the current talk, fetched one numbered page at a time
 * through ApiService.GetCacheObj and appended to the bound view model's Articles collection.
 * OnAppearing loads page 1 only on the first appearance, pull-to-refresh resets to page 1 and
 * reloads, and reaching the last row requests the next page while the previous response reported
 * more. The fields _page, _hasMore, _loading and navigateFirst carry this paging state between the
 * handlers. Tapping a row pushes that article's page, and the menu, search and back actions go
 * through App navigation.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using System;
using System.Threading.Tasks;
using TalkApp2BothNew.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Models;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppOnlyArticlesPage : ContentPage
    {
        /// <summary>
        /// Taken from the BindingContext the XAML supplies, so it is only usable after
        /// InitializeComponent.
        /// </summary>
        private ArticlesViewModel _viewModel;
        /// <summary>
        /// Cleared in finally blocks, so later appearances skip the network check and the load.
        /// </summary>
        private Boolean navigateFirst = true;
        /// <summary>
        /// Set from the last fetched page's HasMore; while false, scrolling to the end fetches
        /// nothing.
        /// </summary>
        private Boolean _hasMore = false;
        // True while the next page is being fetched, so the last row appearing again waits for it.
        private Boolean _loading = false;
        /// <summary>
        /// One-based page number used in the cache file name.
        /// </summary>
        int _page = 1;

        public AppOnlyArticlesPage()
        {
            InitializeComponent();
            // The constructor does not set BindingContext, so this cast depends on
            // InitializeComponent having set it first.
            _viewModel = (ArticlesViewModel)BindingContext;
        }

        protected override async void OnAppearing()
        {
            try
            {
                if (navigateFirst)
                {
                    if (App.CheckNetworkAccess() == false)
                    {
                        // Because finally still runs after this return, navigateFirst becomes
                        // false and the load is not retried on the next appearance.
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var statusBarStyleManager = DependencyService.Get<Interfaces.IStatusBarStyleManager>();
                        // Only iOS sets status bar colors, taking them from the app theme.
                        statusBarStyleManager.SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }

                    await BringPageData();
                }
            }
            catch (Exception)
            {
                // 完成 get 資料動作時呈現 SystemExecption 錯誤訊息
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }

        }

        /// <summary>
        /// get data from web api into this page.
        /// 資料由 web api 取得，再放置到本頁中
        /// </summary>
        private async Task BringPageData()
        {
            procUserCtrl.IsVisible = true;

            try
            {
                // network connect it or not.
                if (App.CheckNetworkAccess() == false)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                // The file name combines talk ID and page, e.g. page 2 of talk 5 reads
                // AppOnlyArticles_5_2.json under App.cacheFileUri.
                var appOnlyArticlesPage = await ApiService.GetCacheObj<AppOnlyArticlePage>($"{App.cacheFileUri}AppOnlyArticles_{App.talkID}_{_page}.json");
                foreach (var item in appOnlyArticlesPage.Articles)
                {
                    // Copies each entry into a view-model Article, mapping Pseudonym onto
                    // EditorPseudonym.
                    _viewModel.Articles.Add(new Article()
                    {
                        ArticleID = item.ArticleID,
                        ArticleSubj = item.ArticleSubj,
                        ArticlePic = item.ArticlePic,
                        PublicTime = item.PublicTime,
                        EditorID = item.EditorID,
                        EditorPseudonym = item.Pseudonym
                    });
                }
                // Any exception above is caught here, so callers that await this method still run
                // their next line.
                _hasMore = appOnlyArticlesPage.HasMore;
            }
            catch (Exception)
            {
                // 完成 get 資料動作時呈現 SystemExecption 錯誤訊息
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        private async void ArticlesRefreshing(object sender, EventArgs e)
        {

            try
            {
                procUserCtrl.IsVisible = true;

                //將指標指向第1頁
                _page = 1;
                //將ViewModel中的資料清除
                _viewModel.Articles.Clear();
                await BringPageData();
            }
            catch (Exception)
            {
                // 完成 get 資料動作時呈現 SystemExecption 錯誤訊息
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                //拉之後將提示轉圈圈取消
                ArticleListView.IsRefreshing = false;
                procUserCtrl.IsVisible = false;
            }
        }

        /// <summary>
        /// 執行ListView到最下方事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ArticleItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // The _loading check stops repeated appearances of the last row from starting
                // overlapping fetches.
                if (_hasMore == true && _loading == false)
                {
                    //滑到最後一個項目時
                    if (e.ItemIndex == _viewModel.Articles.Count - 1)
                    {
                        procUserCtrl.IsVisible = true;

                        //抓取更多資料
                        _loading = true;
                        _page++;

                        await BringPageData();
                        // Reached even on failure, because BringPageData handles its own
                        // exceptions.
                        _loading = false;
                    }
                }
            }
            catch (Exception)
            {
                // 完成 get 資料動作時呈現 SystemExecption 錯誤訊息
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        //event for item tapped
        void ArticleItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Rows are the view model's Article objects, so the tapped item casts directly.
            var article = (Article)e.Item;
            App.NavigatePushPage(new ArticlePage(article.ArticleID, article.ArticleSubj, true));
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        void OnSearchTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new ArticleSearchPage(), true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Whatever NavigatePopPage returns tells Xamarin.Forms whether the back press was
            // handled.
            return App.NavigatePopPage();
        }
    }
}
