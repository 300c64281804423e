/*
 * Shows one live stream's web page inside a WebView, picked by stream ID, with a native title bar
 * and a row of buttons. The stream ID, name and video URI come either as separate arguments or as
 * a JSON string. OnAppearing sets up the status bar, checks the network and then loads the page
 * with the app and member query string and cookies. Browser_Navigated shows the button row only
 * while the live stream page is loaded. The buttons open messages, play the video and call the
 * page's own addToCart script.
 */
using Newtonsoft.Json;
using System;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveStreamPage : ContentPage
    {
        int _lsID;
        string _lsName;
        string _videoUri;
        string _browserUrl;

        public LiveStreamPage(int lsID, string lsName, string videoUri)
        {

            _lsID = lsID;
            _lsName = lsName;
            _videoUri = videoUri;

            InitializeComponent();

        }

        /// <summary>
        /// The JSON must map onto TsLiveStreamListVM; only LsID, LsName and VideoUri are read from
        /// it.
        /// </summary>
        public LiveStreamPage(string argsJsonString)
        {

            TsLiveStreamListVM argsVM = JsonConvert.DeserializeObject<TsLiveStreamListVM>(argsJsonString);

            _lsID = argsVM.LsID;
            _lsName = argsVM.LsName;
            _videoUri = argsVM.VideoUri;

            InitializeComponent();

        }

        protected override void OnAppearing()
        {
            try
            {

                // The flag is app-wide, so the inset measurement runs only on the first page to
                // appear, and statusBarRow is sized only in that pass.
                if (!App.StatusBarHeightIsSetting)
                {
                    App.StatusBarHeightIsSetting = true;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Thickness inset =
                             On<iOS>().SafeAreaInsets();
                        App.StatusBarHeight = inset.Top;
                        statusBarRow.Height = inset.Top;
                        // With the safe area turned off, content draws under the status bar, and
                        // statusBarRow fills that strip instead.
                        On<iOS>().SetUseSafeArea(false);
                    }
                    else
                    {
                        App.StatusBarHeight = 0;
                    }
                }

                if (Device.RuntimePlatform == Device.iOS)
                    DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);

                // Returning here skips loading, but the finally block still hides the progress
                // control.
                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }


                TitleLabel.Text = _lsName;

                // For stream ID 5 this gives {talkUri}/App/AppLiveStream.aspx?LsID=5& followed by
                // the app and member query string.
                Uri uri = new Uri(string.Format("{0}/App/AppLiveStream.aspx?LsID={1}&{2}", App.talkUri, _lsID, App.GetWebViewAppAndMemberQueryString()), UriKind.RelativeOrAbsolute);
                // Cookies are set before Source so that the first request already carries them.
                Browser.Cookies = App.GetWebViewAppAndMemberCookie(uri);
                Browser.Source = new UrlWebViewSource { Url = uri.ToString() };

                // The row height is one ninth of the screen width, so a width of 360 gives 40.
                ButtonRow.Height = (App.displayScreenWidth / 9);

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

        private void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {

            if (_browserUrl != e.Url)
            {
                _browserUrl = e.Url;
            }

            // The check ignores case and looks for a substring. Any other page collapses the row,
            // and navigating back restores it.
            if (_browserUrl.ToLower().IndexOf("applivestream.aspx?lsid=") >= 0)
            {
                //Button Row
                ButtonRow.Height = (App.displayScreenWidth / 9);
            }
            else
            {
                //Button Row
                ButtonRow.Height = 0;
            }
        }

        private void OnlineMessageImageTapped(object sender, EventArgs e)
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

        private async void VideoImageTapped(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                await DisplayAlert("請直接點擊影片", "iOS 用戶可直接點擊影片進行全螢幕播放", "OK");
            }
            else
            {
                // Outside iOS the separate video page opens in an external browser.
                await App.OpenBrowser(string.Format("{0}/App/AppLiveStreamVideo.aspx?LsID={1}", App.talkUri, _lsID));
            }
        }

        private async void CheckoutImageTapped(object sender, EventArgs e)
        {

            // This only works if the loaded web page defines addToCart.
            await Browser.EvaluateJavaScriptAsync("addToCart();");
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        protected override bool OnBackButtonPressed()
        {
            // App.NavigatePopPage's result tells the platform whether the back press was handled.
            return App.NavigatePopPage();
        }
    }
}
