/*
 * Shows an error screen whose two labels get text chosen by error kind, with caller-supplied text
 * overriding built-in defaults. On first appearance it records the status bar height once in
 * shared App state, and on iOS it reapplies the themed status bar style on every appearance. The
 * home button hands a new MainPage to App.NavigateRootPage.
 */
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
    public partial class ErrorPage : ContentPage
    {
        public ErrorPage( ErrorPageKindEnum errorPageKind, string errorMsg=null, string errorMsgCont=null )
        {
            InitializeComponent();

            // Each label falls back on its own through ??, so passing only errorMsg still shows
            // the default second line; any kind other than the two named ones gets the generic
            // system-error texts.
            switch( errorPageKind )
            {
                case ErrorPageKindEnum.NetworkNotConnected:
                    this.errorMsgLabel.Text = errorMsg ?? "無法連上網路"; 
                    this.errorMsgContLabel.Text = errorMsgCont ?? "您的裝置目前未連上網路，請您開啟 Wi-Fi 或行動數據連線，謝謝。"; 
                    break;
                case ErrorPageKindEnum.ApiFail:
                    this.errorMsgLabel.Text = errorMsg ?? "無法取得資料"; 
                    this.errorMsgContLabel.Text = errorMsgCont ?? "可能是您的裝置目前未連上網路，請您開啟 Wi-Fi 或行動數據連線，若您已確認您的裝置連線正常，請稍候再嚐試，謝謝。";
                    break;

                default:    //ErrorPageKindEnum.SystemExecption
                    this.errorMsgLabel.Text = errorMsg ?? "系統發生錯誤";
                    this.errorMsgContLabel.Text = errorMsgCont ?? "很抱歉讓您看到這個系統錯誤的發生。";
                    break;
            }
        }

        protected override void OnAppearing()   //UI 頁每次回到前景時呼叫
        {
            // The flag lives on App, so only the first page to appear measures the status bar;
            // later ErrorPage instances skip this block.
            if( App.StatusBarHeightIsSetting == false )    //只作初始並僅一次
            {
                App.StatusBarHeightIsSetting = true;
                if( Device.RuntimePlatform == Device.iOS )
                {
                    var insets = On<iOS>().SafeAreaInsets();
                    App.StatusBarHeight = insets.Top;

                    // The top inset is applied by hand to this row because safe-area layout is
                    // turned off just below.
                    this.statusBarRow.Height = insets.Top;

                    On<iOS>().SetUseSafeArea( false );   //必須設為 false 否則會造成上方會多出一段空間
                }
                else
                {
                    App.StatusBarHeight = 0;  //本狀態列改由 MainPage1 和其它 Page 來各自依平台設定狀態列的顯示與隱藏
                }
            }

            // This runs on every appearance, not just once, so the style is restored after
            // returning from another page.
            if( Device.RuntimePlatform == Device.iOS )
                DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(   //依 iOS 的 MainPage1 的主題色設定狀態列
                    bgColorRGB: App.AppTheme.StatusBarBgColor.GetHexString(),
                    textColor: App.AppTheme.StatusBarTextColor
                );
        }

        private void OnHomeClicked( object sender, EventArgs eventArgs )
        {
            App.NavigateRootPage( new MainPage(), true );
        }
    }
}
