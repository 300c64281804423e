using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.UserCtrls;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WebViewPage(string url,
                           string title,
                           string bottomMenuCurrentItem,
                           TitleLeftIconEnum titleLeftIcon = TitleLeftIconEnum.MenuIcon)
        {
            // Must run first, because the named controls are null until it does.
            InitializeComponent();

            //下部メニュー
            BottomMenuUserCtrl.CurrentItem = bottomMenuCurrentItem;

            //ネットワーク接続状態のチェック
            if (!App.CheckNetworkAccess())
            {
                Device.BeginInvokeOnMainThread(() => App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected, null, null), false));
                // Leaves the page without a source, title or icon choice: the error page replaces
                // the root page after the caller has shown this one.
                return;
            }

            //URL設定
            var webViewUrl = new Uri(url + (url.IndexOf("?") >= 0 ? "&" : "?") + App.GetWebViewAppAndMemberQueryString());
            // Appends with "&" when the address already has a query and "?" otherwise. For
            // example, "a?x=1" becomes "a?x=1&" followed by the app and member query.
            // Builds the cookies from the same Uri as the source, so they match the host being
            // loaded; they are set first, so the load that the source starts sends them.
            webView.Cookies = App.GetWebViewAppAndMemberCookie(webViewUrl);
            webView.Source = new UrlWebViewSource { Url = webViewUrl.ToString() };

            //タイトル設定
            titleLabel.Text = title;

            //タイトルバー左アイコン
            if (titleLeftIcon == TitleLeftIconEnum.MenuIcon)
            {
                // Both grids sit in column 0, so exactly one must be visible or the taps overlap.
                MenuGrid.IsVisible = true;
                BackGrid.IsVisible = false;
            }
            else
            {
                MenuGrid.IsVisible = false;
                BackGrid.IsVisible = true;
            }
        }

        #endregion

        #region 画面の表示・非表示

        /// <summary>
        /// 画面表示時
        /// </summary>
        protected override void OnAppearing()
        {
            //iOSの場合、ステータスバーのスタイルを設定
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
            }
        }
        #endregion

        #region OnBackButtonPressedイベントオーバライド
        /// <summary>
        /// 「戻る」処理を制御する
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //バックキーが押されたら、WebViewの履歴をさかのぼる
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }

            // Always returns true, so the hardware back key never closes this page, even when the
            // web view has no history left.
            return true;
        }

        #endregion

        #region イベント
        /// <summary>
        /// メニューアイコンタップ
        /// </summary>
        private void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        /// <summary>
        /// 戻るアイコンタップ
        /// </summary>
        private async void OnBackTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        #endregion
    }
}
