/*
 * Loads the calendar web page into a WebView each time the page appears, after checking network
 * access and, on iOS, styling the status bar from the app theme. Back presses step through the
 * WebView history instead of leaving the page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarPage : ContentPage
	{
        public CalendarPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
                DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);

            if (App.CheckNetworkAccess() == false)
            {
                // Without network the root page becomes the error page, and the return skips
                // building the URL, so the WebView never starts a load.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                return;
            }

            Uri url = new Uri(App.talkUri + "/calendar.aspx?" + App.GetWebViewAppAndMemberQueryString());

            // The cookies go first, so the load that the source starts sends them.
            webView.Cookies = App.GetWebViewAppAndMemberCookie(url);
            webView.Source = new UrlWebViewSource() { Url = url.ToString() };
        }

        //  ---------------------------------
        //  回應 iOS 的瀏覽器「上一頁」手勢
        //  ---------------------------------
	    protected override bool OnBackButtonPressed()
	    {
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }

            // Returning true always consumes the press, so the page is never popped, even when
            // there is no history to go back to.
            return true;
	    }

        //  執行功能選單
        private void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }
    }
}
