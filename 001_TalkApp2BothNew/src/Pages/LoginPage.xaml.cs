/*
 * Login screen that checks the e-mail and password the user typed, calls the login API, saves the
 * returned member, and then makes either the page passed in at construction or a new MainPage the
 * root page. The optional backPage is kept in a field and passed on to the Facebook login and
 * registration pages, so those flows can return to the same place. Each click handler shows
 * procUserCtrl as a busy indicator and hides it again in its finally block. An exception makes an
 * ErrorPage the new root, without a navigation page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TalkApp2BothNew.Helpers;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Page to make the root after a successful login; null means MainPage is used instead.
        /// </summary>
        ContentPage backPage;
        public LoginPage(ContentPage backPage = null)
        {
            InitializeComponent();

            this.backPage = backPage;

            // The Facebook login button is hidden when App.talkID matches one of these IDs; for
            // example, a talkID of 204 hides it, and any unlisted value leaves it visible.
            var facebokDisableTalkID = new[] { 204, 222 };
            fbLoginBtn.IsVisible = !facebokDisableTalkID.Any(talkID => talkID == App.talkID);
        }

        protected override void OnAppearing()
        {
            //設定 iOS 的狀態列色彩
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Only on iOS, the platform status bar implementation is fetched through
                // DependencyService and given the theme colours, with the background passed as a
                // hex string.
                var statusBarStyle = DependencyService.Get<IStatusBarStyleManager>();
                statusBarStyle.SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
            }

            //procUserCtrl 預設為不可見
            procUserCtrl.IsVisible = false;
        }

        /// <summary>
        /// This handler is async void because it is an event handler, so it catches its own
        /// exceptions instead of letting them escape.
        /// </summary>
        private async void OnLoginClicked(object sender, EventArgs e)
        {
            try
            {
                //讓 procUserCtrl 可見，做為處理中用的轉圈圈
                procUserCtrl.IsVisible = true;

                //信箱必需有填，長度要少於 80 個字，並且是正確格式
                var eMail = ((EMailEntry.Text == null) ? "" : EMailEntry.Text.Trim());
                // The checks run in order: empty, longer than 80, then format. An 81-character
                // address fails on length before ValidHelper is called. Each early return still
                // runs finally, which hides the spinner.
                if (eMail == "" || eMail.Length > 80 || !ValidHelper.IsValidEmail(eMail))
                {
                    await DisplayAlert("登入信箱未輸入或格式錯誤", "必須包含 @ ，另外長度不能超過 80 個字。", "我知道了");
                    return;
                }

                //密碼必需有填，並且是正確格式
                var password = ((PasswordEntry.Text == null) ? "" : PasswordEntry.Text.Trim());
                // The password is trimmed before it is checked, so leading or trailing spaces are
                // dropped from what is sent to the API.
                if (password == "" || !ValidHelper.IsValidPassword(password))
                {
                    await DisplayAlert("登入密碼未輸入或格式錯誤", "登入密碼為小寫英文、數字組合，並 6 ~ 15 碼。", "我知道了");
                    return;
                }

                //上網檢查
                if (!App.CheckNetworkAccess())
                {
                    // With no network, the error page replaces the root, so the user leaves this
                    // page rather than staying to retry.
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), useNaviPage: false);
                    return;
                }

                //登入
                var loginResult = await Services.ApiService.Login(eMail, password);
                if (!loginResult.Result)    //若驗證失敗，則顯示失敗訊息
                {
                    // The message comes from the login result, and the user stays on this page to
                    // try again.
                    await DisplayAlert("登入失敗", loginResult.CustErrMsg, "我知道了");
                    return;
                }

                //登入成功，先存檔
                App.SaveMember(loginResult.Member);

                //取得會員附屬訊息
                App.RefreshMemberInfo();

                //回到上一頁
                if (backPage != null)
                {
                    // The caller's page becomes the new root rather than being pushed on top of
                    // this page.
                    App.NavigateRootPage(backPage);    //回到上一頁
                    return;
                }

                //回到首頁
                App.NavigateRootPage(new MainPage());

            }
            catch (Exception exec)
            {
                // This catches failures from validation, the API call, saving the member, or
                // navigation.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), useNaviPage: false);
                return;
            }
            finally
            {
                //procUserCtrl 預設為不可見
                procUserCtrl.IsVisible = false;
            }
        }

        private void OnFacebookLoginClicked(object sender, EventArgs e)
        {
            try
            {
                //讓 procUserCtrl 可見，做為處理中用的轉圈圈
                procUserCtrl.IsVisible = true;
                // The spinner is shown and then hidden inside this same synchronous call, with the
                // push happening in between.
                App.NavigatePushPage(new LoginFacebookPage(backPage));
            }
            catch (Exception exec)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), useNaviPage: false);
                return;
            }
            finally
            {
                //procUserCtrl 預設為不可見
                procUserCtrl.IsVisible = false;
            }
        }

        private void OnForgetPasswordTapped(object sender, EventArgs e)
        {
            try
            {
                //讓 procUserCtrl 可見，做為處理中用的轉圈圈
                procUserCtrl.IsVisible = true;
                App.NavigatePushPage(new ForgetPasswordPage());
            }
            catch (Exception exec)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), useNaviPage: false);
                return;
            }
            finally
            {
                //procUserCtrl 預設為不可見
                procUserCtrl.IsVisible = false;
            }
        }

        private void OnRegistrationTapped(object sender, EventArgs e)
        {
            try
            {
                //讓 procUserCtrl 可見，做為處理中用的轉圈圈
                procUserCtrl.IsVisible = true;
                App.NavigatePushPage(new RegistrationPage(backPage));
            }
            catch (Exception exec)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), useNaviPage: false);
                return;
            }
            finally
            {
                //procUserCtrl 預設為不可見
                procUserCtrl.IsVisible = false;
            }
        }

        //使用者點選左上角的功能表圖示
        private void OnMenuTapped(object sender, EventArgs e)
        {
            //開啟左側功能表
            MenuUserControl.Show();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the back press was handled, so the result of
            // App.NavigatePopPage decides whether the default back behaviour runs.
            return App.NavigatePopPage();
        }
    }
}
