/*
 * Runs a web-based login flow. When the page appears, it asks the API for a login ID and loads the
 * member site's login page in the Browser web view, passing that ID both in the query string and
 * in an AppLoginID cookie. When the web view reaches a URL containing "appisok.aspx", the same ID
 * is used to fetch the member, who is saved before the app moves to the stored back page or a new
 * MainPage. A failed API result or an exception in either step sends the app to a system error
 * page. _loginID is set in OnAppearing and read in Browser_Navigated.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginWebPage : ContentPage
    {
        /// <summary>
        /// Page to return to after a successful login; when null, a new MainPage is shown instead.
        /// </summary>
        ContentPage _backPage;
        /// <summary>
        /// ID issued by WebLoginCreate that ties the web login to the later WebLoginGet call.
        /// </summary>
        string _loginID;

        public LoginWebPage(ContentPage backPage = null)
        {
            InitializeComponent();
            _backPage = backPage;
        }

        protected override async void OnAppearing()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<Interfaces.IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                }
                Models.Api.WebLoginCreateApiResponse response = await Services.ApiService.WebLoginCreate();
                if (!response.Result)
                {
                    App.NavigateRootPage(new ErrorPage(Enums.ErrorPageKindEnum.SystemExecption), false);
                    return;
                }

                _loginID = response.LoginID;

                Uri talkMemberSiteUri = new Uri($"{App.talkMemberSiteUrl}Login.aspx?AppLoginID={_loginID}", UriKind.RelativeOrAbsolute);
                //萬一沒跳轉時 無法判斷 所以Cookie
                System.Net.CookieContainer cookieContainer = new System.Net.CookieContainer();
                // The cookie is scoped to the member site's host and root path and expires one
                // hour from local now.
                System.Net.Cookie cookie = new System.Net.Cookie
                {
                    Name = "AppLoginID",
                    Expires = DateTime.Now.AddHours(1.00),
                    Value = _loginID,
                    Domain = talkMemberSiteUri.Host,
                    Path = "/"
                };
                cookieContainer.Add(talkMemberSiteUri, cookie);
                // Cookies are assigned before Source so they are in place when loading starts.
                Browser.Cookies = cookieContainer;
                Browser.Source = new UrlWebViewSource { Url = talkMemberSiteUri.ToString() };

            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(Enums.ErrorPageKindEnum.SystemExecption), false);
            }
        }

        private async void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                // Lowercasing makes the match case-insensitive; navigations to other pages are
                // ignored.
                if (e.Url.ToLower().Contains("appisok.aspx"))
                {
                    Models.Api.WebLoginGetApiResponse response = await Services.ApiService.WebLoginGet(_loginID);
                    //save memberinfo
                    if (!response.Result)
                    {
                        App.NavigateRootPage(new ErrorPage(Enums.ErrorPageKindEnum.SystemExecption), false);
                        return;
                    }
                    App.SaveMember(response.Member);

                    App.RefreshMemberInfo();
                    //return to last page
                    if (_backPage != null)
                    {
                        App.NavigateRootPage(_backPage, true);
                        return;
                    }
                    else
                    {
                        App.NavigateRootPage(new MainPage(), true);
                    }
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(Enums.ErrorPageKindEnum.SystemExecption), false);
            }
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        protected override bool OnBackButtonPressed()
        {
            // The result of NavigatePopPage decides whether the back press counts as handled.
            return App.NavigatePopPage();
        }
    }
}
