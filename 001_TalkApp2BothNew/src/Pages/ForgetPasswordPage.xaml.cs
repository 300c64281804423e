/*
 * Lets a user request a password email for their account. The send handler shows a progress
 * control, then validates the trimmed address and checks the network. It then calls
 * ApiService.ForgetPassword and, on success, alerts the user and pops the page. A lost network or
 * any exception replaces the root page with an error page. The finally block hides the progress
 * control on every exit path, including the early returns.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Helpers;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPasswordPage : ContentPage
    {
        public ForgetPasswordPage()
        {
            InitializeComponent();
            // The progress control stays hidden until a send begins.
            procUserCtrl.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<TalkApp2BothNew.Interfaces.IStatusBarStyleManager>()
                    .SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
            }
        }

        async void OnSendClicked(object sender, EventArgs e)
        {
            try
            {
                //收集輸入的資料
                procUserCtrl.IsVisible = true;
                // A null Text becomes an empty string, so the check below rejects it instead of
                // throwing.
                string eMail = EMailEntry.Text != null ? EMailEntry.Text.Trim() : "";

                //輸入檢核
                if (eMail == "" || eMail.Length > 80 || ValidHelper.IsValidEmail(eMail) == false)
                {
                    await DisplayAlert("註冊時使用的信箱未輸入或格式錯誤",
                                       "必須包含 @ ，另外長度不能超過 80 個字。", "我知道了");
                    return;
                }

                //檢核網路是否正常
                if (App.CheckNetworkAccess() == false)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                //開始送出
                ApiResponse result = await ApiService.ForgetPassword(eMail);
                // On failure the server-supplied CustErrMsg becomes the alert body, and the page
                // stays open.
                if (result.Result == false)
                {
                    await DisplayAlert("發生錯誤", result.CustErrMsg, "我知道了");
                    return;
                }

                //回應成功
                await DisplayAlert("密碼已寄送", "請到您輸入的信箱中檢視密碼並重新登入。", "我知道了");
                App.NavigatePopPage();
            }
            catch(Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        async void OnBackTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the hardware back press as handled, so the result from
            // App.NavigatePopPage decides whether default back navigation still runs.
            return App.NavigatePopPage();
        }
    }
}
