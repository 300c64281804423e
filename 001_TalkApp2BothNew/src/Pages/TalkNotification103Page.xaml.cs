/*
 * Shows one talk notification in a web view and tells the server once that it has been read. The
 * constructor chooses menu or back-arrow chrome by whether the page was opened from a
 * notification. It also starts a one-second timer that reports the read and refreshes member info.
 * OnAppearing runs its setup only on the first appearance: it measures the iOS status bar once for
 * the whole app, checks the network, loads the notification URL, and adds an action button when
 * the argument JSON holds both ActUrl and ActUrlText. Any exception in that setup sends the app to
 * an error root page.
 */
using System;
using System.Security.Cryptography;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using TalkApp2BothNew.Enums;

using Newtonsoft.Json.Linq;
using TalkApp2BothNew.Models;
using FFImageLoading;
using TalkApp2BothNew.Services;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalkNotification103Page : ContentPage
    {
        /// <summary>
        /// Notification id, used both in the read report and in the query string of the loaded
        /// page.
        /// </summary>
        int notifyID;
        string argsJsonString;
        /// <summary>
        /// True until OnAppearing has run once; the finally block clears it even after an early
        /// return or an exception, so appearing again neither reloads the browser nor adds a second
        /// button.
        /// </summary>
        bool navigateFirst = true;
        bool fromNotification = true;
        MyTimer myTimer;
        /// <summary>
        /// When fromNotification is true the menu shows and the back grid hides; when false it is
        /// the reverse, so the page can be closed by popping it.
        /// </summary>
        public TalkNotification103Page(int notifyID, string argsJsonString, bool fromNotification = true)
        {
            InitializeComponent();
            this.notifyID = notifyID;
            this.argsJsonString = argsJsonString;
            this.fromNotification = fromNotification;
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
            //tell ASPX the READ
            myTimer = new MyTimer(TimeSpan.FromSeconds(1), async () =>
            {
                //Set Notification as 'Read'
                await ApiService.GetTalkNotification("AppNotification", notifyID);
                //get fresh Member again , reset NotificationCount
                App.RefreshMemberInfo();
                // The callback stops its own timer after the read report and the member refresh.
                myTimer.Stop();
            });
            myTimer.Start(false);
        }

        protected override void OnAppearing()
        {
            try
            {
                if (navigateFirst)
                {
                    // StatusBarHeightIsSetting is app-wide, so only the first page that appears
                    // measures the status bar; later pages reuse App.StatusBarHeight.
                    if (!App.StatusBarHeightIsSetting)
                    {
                        App.StatusBarHeightIsSetting = true;
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            //設定 statusBar的Row , height 
                            //透過此法，以適應不同 type 的 iphone
                            Thickness safe = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>());
                            App.StatusBarHeight = safe.Top;
                            statusBarRow.Height = safe.Top;
                            //關掉這個 否則 App.StatusBarHeight 會被蓋掉
                            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);
                        }
                        else
                        {
                            // Android gets a zero status bar height.
                            App.StatusBarHeight = 0;
                        }
                    }
                    //Adjust UI Control
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // The iOS status bar is restyled from the current theme on each first
                        // appearance, even when the height was measured earlier.
                        DependencyService.Get<Interfaces.IStatusBarStyleManager>(DependencyFetchTarget.GlobalInstance).SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }
                    //check network
                    if (!App.CheckNetworkAccess())
                    {
                        // When offline, the root is replaced by the network error page and the
                        // method returns before any URL is loaded.
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected));
                        return;
                    }
                    // For example, notifyID 42 loads talkUri +
                    // "/App/AppNotification.aspx?NotifyID=42".
                    Browser.Source = App.talkUri + "/App/AppNotification.aspx?NotifyID=" + notifyID;
                    // The button row stays collapsed by default and grows to 56 only when both
                    // action fields are present.
                    buttonRow.Height = 0;
                    if (!String.IsNullOrEmpty(argsJsonString))
                    {
                        //解析argsJsonString
                        var argsJObj = (!String.IsNullOrEmpty(argsJsonString)) ? JObject.Parse(argsJsonString) : null;
                        // Both keys must exist and be non-empty. A missing key yields null, so the
                        // null checks come before ToString. JSON that is not an object makes
                        // JObject.Parse throw, which the catch below handles.
                        if (argsJObj["ActUrl"] != null && !String.IsNullOrEmpty(argsJObj["ActUrl"].ToString()) && argsJObj["ActUrlText"] != null && !String.IsNullOrEmpty(argsJObj["ActUrlText"].ToString()))
                        {
                            buttonRow.Height = 56;
                            // The width is 60 percent of the screen width. The colors are read
                            // from theme properties by name through reflection. If a property is
                            // missing, GetProperty returns null and the GetValue call throws into
                            // the catch.
                            var button = new Button
                            {
                                WidthRequest = App.displayScreenWidth * 0.6,
                                HeightRequest = 36,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(0, 0, 0, 0),
                                BackgroundColor = (Color)App.AppTheme.GetType().GetProperty("ArticleBgColor_0").GetValue(App.AppTheme, null),
                                CornerRadius = 18,
                                Text = argsJObj["ActUrlText"].ToString(),
                                TextColor = (Color)App.AppTheme.GetType().GetProperty("ArticleTextColor_0").GetValue(App.AppTheme, null),
                                FontSize = 13,
                            };
                            grid.Children.Add(button);
                            Grid.SetRow(button, 1);
                            // The click handler checks the network again, because the connection
                            // may have dropped after the page appeared.
                            button.Clicked += async (s, e) =>
                            {
                                //check network
                                if (!App.CheckNetworkAccess())
                                {
                                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected));
                                    return;
                                }
                                //可以直接使用App的OpenBrowser，因為App的OpenBrowser 繼續使用 WebView，載入JS 再Openwindow().....
                                //當連結的browser是本站，會因為 iphone用戶關閉 cookie,造成網站無法記錄 SessionID 導致 所有footprint 都 access denied
                                //詳細原因 請參閱  AppHeaderSideBar.ascx  BrowserOrSessionChanged
                                await App.OpenBrowser(argsJObj["ActUrl"].ToString());
                            };
                        }
                    }
                }
            }
            catch (Exception) {
                // Any failure in the setup, including parsing or reflection errors, swaps the root
                // to the system error page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true); ;
            }
            finally
            {
                //after first time go ,turn navigateFirst off
                navigateFirst = false;
            }
        }

        void OnBrowserNavigated(object sender, WebNavigatedEventArgs e)
        {
            // Hides procUserCtrl once the web view has finished a navigation.
            procUserCtrl.IsVisible = false;
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            // Opens the menu overlay, which is visible only for pages opened from a notification.
            MenuUserControl.Show();
        }

        async void OnBackTapped(object sender, EventArgs e)
        {
            // The back grid is visible only when the page was not opened from a notification;
            // tapping it pops this page.
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Leaves the hardware back decision to App.NavigatePopPage and passes its result to the
        /// platform.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //return true  for forbid top left back arrow go back , force user see menu
            //return true or false will prevent physical button on cell-phone back to  previous page
            return App.NavigatePopPage();

        }

    }
}
