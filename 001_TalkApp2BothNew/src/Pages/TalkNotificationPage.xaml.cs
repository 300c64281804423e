/*
 * Displays a single notification chosen by kind and ID. The constructor picks the menu header when
 * the page is opened from a notification and the back header otherwise. The first appearance
 * measures the iOS status bar once for the whole app, loads the notification through ApiService,
 * fills the icon, title, time and message labels, and asks App to refresh the member info.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using TalkApp2BothNew.Models;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Helpers;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Interfaces;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalkNotificationPage : ContentPage
    {
        int notifyID;
        bool navigateFirst = true;
        String notifyKind = "";
        bool fromNotification = true;

        public TalkNotificationPage(String notifyKind, int notifyID, bool fromNotification = true)
        {
            InitializeComponent();
            this.notifyKind = notifyKind;
            this.notifyID = notifyID;
            this.fromNotification = fromNotification;
            //由通知開啟顯示選單，由App內開啟顯示返回
            if (fromNotification)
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
                    //狀態列部份; 設定只作一次
                    if (!App.StatusBarHeightIsSetting)
                    {
                        // Set first and kept on App, so only the first page to reach here
                        // measures; later pages find it true and skip the block.
                        App.StatusBarHeightIsSetting = true;
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // The top safe-area inset is the status bar height. statusBarRow takes
                            // that height, and SetUseSafeArea(false) lets the page draw under the
                            // bar while the row keeps content clear of it.
                            var safeAreaInsets = On<iOS>().SafeAreaInsets();
                            App.StatusBarHeight = safeAreaInsets.Top;
                            statusBarRow.Height = safeAreaInsets.Top;
                            On<iOS>().SetUseSafeArea(false);
                        }
                        else
                        {
                            // On other platforms the stored height is zero and statusBarRow keeps
                            // the height the XAML gives it.
                            App.StatusBarHeight = 0;
                        }
                    }

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }

                    //沒網路
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }

                    //取資料，同時標為已讀
                    TalkNotification talkNotification = await ApiService.GetTalkNotification(notifyKind, notifyID);
                    //取資料失敗
                    if (talkNotification == null)
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ApiFail), false);
                        return;
                    }
                    //設定Label內容
                    iconLabel.Text = TalkNotificationHelper.GetActionNoIconText(talkNotification.ActionNo);
                    // Both the icon glyph and its colour come from TalkNotificationHelper by
                    // ActionNo, as in the list rows.
                    iconLabel.TextColor = TalkNotificationHelper.GetActionNoIconColor(talkNotification.ActionNo);
                    titleLabel.Text = talkNotification.Title;
                    // Uses 24-hour time, so a quarter past three in the afternoon shows as 15:15.
                    startTimeLabel.Text = talkNotification.StartTime.ToString("yyyy/MM/dd HH:mm");
                    messageFullLabel.Text = talkNotification.MessageFull;

                    //更新未讀數
                    App.RefreshMemberInfo();
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                // Cleared even after an early return, so returning from another page does not load
                // or mark the notification again.
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        //開關選單按鈕
        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        async void OnBackTapped(object sender, EventArgs e)
        {
            // Used when the page was opened from inside the app, where it was pushed.
            await Navigation.PopAsync();
        }

        //實體返回按鈕
        protected override bool OnBackButtonPressed()
        {
            return App.NavigatePopPage();
        }
    }
}
