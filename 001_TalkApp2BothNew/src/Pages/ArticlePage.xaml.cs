/*
 * Shows one article inside a web view, loading it each time the page appears rather than once at
 * construction. The constructor stores the article ID and sets the title and search-bar
 * visibility. On each appearance the page checks network access, styles the iOS status bar and
 * builds the article URL. The back button pops this page, and search makes a new search page the
 * root.
 */
using System;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlePage : ContentPage
    {
        /// <summary>
        /// Kept so OnAppearing can rebuild the URL on every appearance.
        /// </summary>
        private int articleID;

        public ArticlePage(int articleID, string articleSubj, bool searchGridVisible = true)
        {
            InitializeComponent();

            this.articleID = articleID;
            TitleLabel.Text = articleSubj;
            SearchGrid.IsVisible = searchGridVisible;
        }

        #region OnAppearing method

        protected override void OnAppearing()
        {
            // Check the Network access
            if (!App.CheckNetworkAccess())
            {
                // Move to Network error page
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                // Stops here so no URL is loaded while offline.
                return;
            }

            //Check iOS and change the statusbar
            if (Device.RuntimePlatform == Device.iOS)
            {
                // iOSの場合
                DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
            }

            // For example, ID 42 gives "{talkUri}/App/Article.aspx?ArticleID=42&" plus the app and
            // member query string.
            Browser.Source = string.Format("{0}/App/Article.aspx?ArticleID={1}&{2}", App.talkUri, articleID, App.GetWebViewAppAndMemberQueryString());
        }

        #endregion

        private void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
        }

        private void OnBrowserNavigated(object sender, WebNavigatedEventArgs e)
        {
        }

        #region Tapped events

        #region OnBackTapped method

        private async void OnBackTapped(object sender, EventArgs e)
        {
            // Article画面に戻る
            await Navigation.PopAsync();
        }

        #endregion

        #region OnSearchTapped method

        private void OnSearchTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new ArticleSearchPage(), true);
        }

        #endregion

        #endregion

        #region Expand hardware back button

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells the platform the press was handled.
            return App.NavigatePopPage();
        }

        #endregion
    }
}
