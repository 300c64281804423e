/*
 * Shows a paged list of articles for the search conditions handed to the constructor. The first
 * appearance fetches page 1 through BringPageData and swaps in the no-data panel when that page
 * comes back empty. When the last row appears and the reply said more exist, the next page is
 * fetched; pull-to-refresh starts over from page 1. _page and _pageSize drive BgItem and EndItem,
 * the inclusive item range each request asks for, and every fetched article is appended to the
 * view model's Articles.
 */
using System;
using System.Threading.Tasks;
using TalkApp2BothNew.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlesPage : ContentPage
    {
        /// <summary>
        /// Taken from the BindingContext that InitializeComponent sets up, so it is read only after
        /// that call.
        /// </summary>
        private ArticlesViewModel _viewModel;
        private Boolean navigateFirst = true;
        /// <summary>
        /// Starts false and changes only from a successful reply's HasMore, so no next page is
        /// requested before page 1 arrives.
        /// </summary>
        private Boolean _hasMore = false;
        // True while the next page is being fetched, so the last row appearing again waits for it.
        private Boolean _loading = false;
        private int _page = 1;
        private int _pageSize = 20;

        //搜尋條件，依 ApiService.SearchArticle 的順序
        private int[] _cats;
        private string[] _tags;
        private int[] _years;
        private int[] _editors;
        private string[] _keywords;
        private DateTime? _publicTimeBg;
        private DateTime? _publicTimeEnd;

        /// <summary>
        /// The first item of the current page, counting from 1: page 3 with 20 per page gives 41.
        /// </summary>
        public int BgItem
        {
            get { return (_page - 1) * _pageSize + 1; }
        }

        /// <summary>
        /// The last item of the page, inclusive: page 3 gives 41 + 20 - 1 = 60.
        /// </summary>
        public int EndItem
        {
            get { return BgItem + _pageSize - 1; }
        }

        /// <summary>
        /// A null filter means no condition on it. With BackIcon the page is expected to be pushed,
        /// so the back arrow pops it; with MenuIcon it is a root page with the side menu.
        /// </summary>
        public ArticlesPage(string title, int[] cats, string[] tags = null, int[] years = null, int[] editors = null,
                            string[] keywords = null, DateTime? publicTimeBg = null, DateTime? publicTimeEnd = null,
                            TitleLeftIconEnum titleLeftIcon = TitleLeftIconEnum.MenuIcon)
        {
            InitializeComponent();
            _viewModel = (ArticlesViewModel)BindingContext;

            TitleLabel.Text = title;
            _cats = cats;
            _tags = tags;
            _years = years;
            _editors = editors;
            _keywords = keywords;
            _publicTimeBg = publicTimeBg;
            _publicTimeEnd = publicTimeEnd;

            if (titleLeftIcon == TitleLeftIconEnum.MenuIcon)
            {
                MenuUserControl.IsVisible = true;
                MenuGrid.IsVisible = true;
                BackGrid.IsVisible = false;
            }
            else
            {
                MenuUserControl.IsVisible = false;
                MenuGrid.IsVisible = false;
                BackGrid.IsVisible = true;
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                if (navigateFirst)
                {
                    if (App.CheckNetworkAccess() == false)
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var statusBarStyleManager = DependencyService.Get<Interfaces.IStatusBarStyleManager>();
                        statusBarStyleManager.SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }

                    //第一頁沒有資料時顯示無資料訊息
                    if (await BringPageData() && _viewModel.Articles.Count == 0)
                    {
                        // Reached only when the fetch succeeded; on failure BringPageData has
                        // already moved to an error page.
                        ArticlesScrollView.IsVisible = false;
                        NoDataStackLayout.IsVisible = true;
                    }
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                // Cleared even after an early return or an error, so coming back from an article
                // does not fetch page 1 again.
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        /// <summary>
        /// 依搜尋條件由 web api 取得目前頁的文章，加到列表最後
        /// Returns false when it has sent the app to an error page.
        /// </summary>
        private async Task<bool> BringPageData()
        {
            // Shown for the whole request and hidden again in finally, whichever way the method
            // exits.
            procUserCtrl.IsVisible = true;

            try
            {
                if (App.CheckNetworkAccess() == false)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return false;
                }

                // Asks for the range of the current _page; callers change _page before calling.
                ArticleSearchResult result = await ApiService.SearchArticle(_cats, _tags, _years, _editors, _keywords,
                                                                            _publicTimeBg, _publicTimeEnd, BgItem, EndItem);
                if (result == null)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ApiFail), false);
                    return false;
                }

                // A reply without an article list adds nothing, but it still updates _hasMore.
                if (result.Articles != null)
                {
                    foreach (var item in result.Articles)
                    {
                        _viewModel.Articles.Add(item);
                    }
                }
                _hasMore = result.HasMore;
                return true;
            }
            catch (Exception)
            {
                // Catches everything, so callers never see an exception from here, only a false
                // result.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                return false;
            }
            finally
            {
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
                // Articles is emptied before the request, so a failed refresh leaves an empty
                // list; the no-data panel is not shown from here.
                await BringPageData();
            }
            catch (Exception)
            {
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
        private async void ArticleItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                //滑到最後一個項目時，抓取更多資料
                if (_hasMore && !_loading && e.ItemIndex == _viewModel.Articles.Count - 1)
                {
                    // Set before the await, so further appearances of the same last row while this
                    // page loads do not increment _page again.
                    _loading = true;
                    _page++;
                    await BringPageData();
                    // BringPageData catches its own exceptions, so this line runs and clears the
                    // flag even when the fetch fails.
                    _loading = false;
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        void ArticleItemTapped(object sender, ItemTappedEventArgs e)
        {
            var article = (Article)e.Item;
            // The article page is pushed on top, so back returns to this same list, and
            // navigateFirst keeps that return from refetching.
            App.NavigatePushPage(new ArticlePage(article.ArticleID, article.ArticleSubj, true));
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        async void OnBackTapped(object sender, EventArgs e)
        {
            // Used in the BackIcon layout, where this page was pushed.
            await Navigation.PopAsync();
        }

        void OnSearchTapped(object sender, EventArgs e)
        {
            // Opens a new ArticleSearchPage, which builds its chips again.
            App.NavigateRootPage(new ArticleSearchPage(), true);
        }

        protected override bool OnBackButtonPressed()
        {
            return App.NavigatePopPage();
        }
    }
}
