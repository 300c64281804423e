/*
 * Settings page that writes each display toggle into the shared App.AppSetting object, saves it to
 * file, and can re-download the theme through App.AppTheme. Every handler shows procUserCtrl as a
 * busy indicator while it works and hides it in finally. Any exception replaces the root page with
 * a system ErrorPage.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage
    {
        public SettingPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            try
            {
            }
            finally
            {
                // The try block is empty, so this only makes sure the page never appears with the
                // busy indicator still showing.
                procUserCtrl.IsVisible = false;
            }
        }
        /// <summary>
        /// 顯示狀態列切換
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowStatusBarSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;
                // The value is set before saving, so the file gets the new value. If SaveToFile
                // throws, the in-memory setting has already changed even though the error page is
                // shown.
                App.AppSetting.ShowStatusBar = e.Value;
                App.AppSetting.SaveToFile();
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(Enums.ErrorPageKindEnum.SystemExecption, null, null), false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }
        /// <summary>
        /// 張貼置頂切換
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowTopSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;
                // Same set-then-save order as the status bar switch.
                App.AppSetting.ShowTop = e.Value;
                App.AppSetting.SaveToFile();
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(Enums.ErrorPageKindEnum.SystemExecption, null, null), false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }
        /// <summary>
        /// 重新取得佈景設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ReDownloadThemeTapped(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;
                // Because of the await, finally hides the indicator only after the download ends.
                // The method is async void, so this catch is the only place its exceptions are
                // handled.
                await App.AppTheme.Download();
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(Enums.ErrorPageKindEnum.SystemExecption, null, null), false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }
        /// <summary>
        /// 顯示選單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMenuTapped(object sender, System.EventArgs e)
        {
            MenuUserControl.Show();
        }
        protected override bool OnBackButtonPressed()
        {
            // The result tells the platform whether the back press was handled.
            return App.NavigatePopPage();
        }
    }
}
