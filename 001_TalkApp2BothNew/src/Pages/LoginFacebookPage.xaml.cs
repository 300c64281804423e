/*
 * Signs a member in with Facebook inside a web view. The first appearance loads the OAuth dialog,
 * asking for a token. Both navigation events pass each URL to CheckRedirect. On the redirect, it
 * either extracts the token for LoginWithToken or calls LoginRefused, and redirectHandled limits
 * this to once. LoginWithToken reads the profile from the Graph API, turns gender into M, F or
 * empty, and signs in through ApiService.FacebookLogin. On success it saves the member and moves
 * on to backPage or a new MainPage; a refusal or a failed login shows an alert and pops this page.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginFacebookPage : ContentPage
    {
        //Facebook 的網址；設定 TALKAPP_SERVER 時與 App 的網址一樣改指到該主機
        static readonly string facebookOAuthUri = App.ServerUri("https://www.facebook.com/v3.2/dialog/oauth");
        /// <summary>
        /// Sent as redirect_uri and also used by CheckRedirect as the prefix that marks the end of
        /// the dialog, so both uses must stay the same string.
        /// </summary>
        static readonly string facebookRedirectUri = App.ServerUri("https://www.facebook.com/connect/login_success.html");
        /// <summary>
        /// Ends with a slash because the profile request appends "me?..." directly.
        /// </summary>
        static readonly string facebookGraphUri = App.ServerUri("https://graph.facebook.com/");

        ContentPage backPage;
        /// <summary>
        /// Keeps the dialog from being reloaded when the page appears again.
        /// </summary>
        bool navigateFirst = true;
        /// <summary>
        /// Set once the token or the refusal has been seen, so Navigating and Navigated of the
        /// same redirect handle it only once.
        /// </summary>
        bool redirectHandled = false;

        public LoginFacebookPage(ContentPage backPage)
        {
            InitializeComponent();

            // A null backPage sends the member to a new MainPage after sign-in.
            this.backPage = backPage;
        }

        protected override void OnAppearing()
        {
            try
            {
                if (navigateFirst)
                {
                    //設定 iOS 的狀態列色彩
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }

                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }

                    //Facebook 登入對話框，授權後導回 redirect_uri 並在 # 之後帶 access_token
                    Browser.Source = $"{facebookOAuthUri}?client_id={App.facebookAppID}&redirect_uri={Uri.EscapeDataString(facebookRedirectUri)}&response_type=token&scope=email";
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        private void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The redirect page itself need not load once its URL is known.
            if (CheckRedirect(e.Url))
            {
                // Stops the web view from loading the redirect page. CheckRedirect also returns
                // true on repeat sightings, so those are cancelled too.
                e.Cancel = true;
            }
        }

        private void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // A URL seen here after Navigating has already handled it is ignored, through
            // redirectHandled.
            CheckRedirect(e.Url);
        }

        /// <summary>
        /// True for a URL carrying access_token, or for the redirect without one (the person
        /// refused); either starts the matching handling once.
        /// </summary>
        private bool CheckRedirect(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            int tokenIndex = url.IndexOf("access_token=");
            // A URL with no token that does not start with the redirect is an ordinary dialog
            // page, and it loads normally.
            if (tokenIndex < 0 && !url.StartsWith(facebookRedirectUri))
                return false;

            // Set before either handler starts, so the second event for the same redirect finds it
            // set and does nothing.
            if (!redirectHandled)
            {
                redirectHandled = true;
                if (tokenIndex >= 0)
                {
                    // Takes the text after access_token= up to the next &:
                    // "...#access_token=ab%2Fc&expires_in=60" gives "ab%2Fc", which unescapes to
                    // "ab/c".
                    string accessToken = url.Substring(tokenIndex + "access_token=".Length).Split('&')[0];
                    LoginWithToken(Uri.UnescapeDataString(accessToken));
                }
                else
                {
                    LoginRefused();
                }
            }
            return true;
        }

        /// <summary>
        /// An async void method started from CheckRedirect, so all errors are caught here and end
        /// on the system error page.
        /// </summary>
        private async void LoginWithToken(string accessToken)
        {
            try
            {
                //讓 procUserCtrl 可見，做為處理中用的轉圈圈
                procUserCtrl.IsVisible = true;

                //上網檢查
                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                //取得 Facebook 會員資料
                JObject fbUser;
                using (var client = new HttpClient())
                {
                    // GetStringAsync throws on a non-success status, which lands in the catch
                    // below.
                    string meJson = await client.GetStringAsync($"{facebookGraphUri}me?fields=id,name,gender,email&access_token={Uri.EscapeDataString(accessToken)}");
                    fbUser = JObject.Parse(meJson);
                }

                string gender = (string)fbUser["gender"];
                // Anything but "male" or "female", including a missing field that casts to null,
                // gives an empty string.
                string sex = gender == "male" ? "M" : gender == "female" ? "F" : "";

                //登入
                var loginResult = await Services.ApiService.FacebookLogin((string)fbUser["id"], (string)fbUser["name"], sex, (string)fbUser["email"]);
                // A rejected login shows the server's message and pops back to the previous page.
                if (!loginResult.Result)    //若驗證失敗，則顯示失敗訊息
                {
                    await DisplayAlert("登入失敗", loginResult.CustErrMsg, "我知道了");
                    await Navigation.PopAsync();
                    return;
                }

                //登入成功，先存檔
                App.SaveMember(loginResult.Member);

                //取得會員附屬訊息
                App.RefreshMemberInfo();

                //回到上一頁或首頁
                App.NavigateRootPage(backPage ?? new MainPage());
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        private async void LoginRefused()
        {
            try
            {
                await DisplayAlert("登入失敗", "未取得 Facebook 帳號授權。", "我知道了");
                // The alert is awaited first, so the page leaves only after it is dismissed.
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }

        private async void OnBackTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            return App.NavigatePopPage();
        }
    }
}
