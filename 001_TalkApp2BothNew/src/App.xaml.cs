/*
 * Holds the app-wide state as static members and drives startup. The constructor loads settings,
 * theme and the saved member, starts a background refresh of counters, then opens either the page
 * chosen by a pending notification payload or the main page. Navigation helpers swap or push pages
 * on Application.Current.MainPage. Member helpers keep the static Member in step with a JSON file
 * read and written through IFileSaveAndLoad. Web content gets member identity either through
 * cookies or through a query string built from Member and TalkInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AspNetCore.SignalR.Client;
using System.Net;
using Xamarin.Essentials;
using TalkApp2BothNew.Interfaces;
using Newtonsoft.Json;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;
using AppTheme = TalkApp2BothNew.Models.AppTheme;

namespace TalkApp2BothNew
{
    public partial class App : Application
    {
        public static readonly string appVersion = "2.3.6";
        public static readonly string facebookAppID = "YOUR_FACEBOOK_APP_ID";
        /// <summary>
        /// These addresses are evaluated during static initialization, so TALKAPP_SERVER is read
        /// once per process; setting it later does not change them.
        /// </summary>
        public static readonly string apiUri = ServerUri("https://service.example/AppApi/Api.aspx");
        public static readonly string cacheFileUri = ServerUri("https://files.service.example/AppCache/");
        public static readonly string talkShoppingFileWebUrl = ServerUri("https://files.service.example/TalkShoppingDataFile/");
        public static readonly string onlineMessageSiteUrl = ServerUri("https://service.example/AppOnlineMessage/");
        public static readonly string talkMemberSiteUrl = ServerUri("https://service.example/Member/");
        public static readonly string memberFileName = "Member.dat";
        //是否已設定過狀態列的高度
        public static bool StatusBarHeightIsSetting { get; set; }= false;
        public static HubConnection hubConnection;

        public static double StatusBarHeight { get; set; }

        public static readonly double menuIconFontSize = 18;
        public static double displayScreenWidth = 0;
        public static double displayScreenHeight = 0;
        /// <summary>
        /// Five equal slots across the screen width: a width of 360 gives 72. It stays 0 until
        /// displayScreenWidth is assigned.
        /// </summary>
        public static double BottomMenuHeight { get {return displayScreenWidth / 5; } }
        public static double displayScaleFactor = 0;
        public static double physicalDisplayScreenWidth = 0;
        public static double physicalDisplayScreenHeight = 0;

        /// <summary>
        /// Starts non-null and is updated in place by RefreshMemberInfo, so bindings to this
        /// instance see new counts; Member, by contrast, is null when no one is logged in.
        /// </summary>
        public static MemberInfo MemberInfo { get; set; } = new MemberInfo();
        public static TalkInfo TalkInfo { get; set; }
        public static Member Member { get; set; }
        public static AppSetting AppSetting { get; set; } = new AppSetting(true,true);
        public static AppTheme AppTheme { get; set; }=new AppTheme();

        public static readonly int talkID = 195;
        public static readonly string talkUri = ServerUri("https://channel.service.example");
        public static string TalkName { get { return $"示範頻道 Demo Channel"; } }
        public static NotificationPayload notificationPayload = null;

        /// <summary>
        /// Built from talkID, so with 195 the channel ID is TalkApp-195.
        /// </summary>
        public static string AndroidNotificationChannelID => $"TalkApp-{talkID}";
        public static string AndroidNotificationChannelName => (App.TalkName)+"通知";
        public static string AndroidNotificationChannelDescription => "";

        /// <summary>
        /// The environment variable TALKAPP_SERVER (e.g. http://127.0.0.1:5080), when set, takes the
        /// place of the scheme, host and port; the path stays.
        /// </summary>
        internal static string ServerUri(string uri)
        {
            string server = Environment.GetEnvironmentVariable("TALKAPP_SERVER");
            if (string.IsNullOrEmpty(server))
                return uri;
            // Finds the first slash after the scheme's double slash. For an https address
            // IndexOf("//") is 6, so the search starts at index 8, the first character of the
            // host. When nothing follows the host, as with talkUri, pathStart is -1 and only the
            // server base is returned.
            int pathStart = uri.IndexOf('/', uri.IndexOf("//") + 2);
            // Trailing slashes on the server value are trimmed so that joining it with a path that
            // begins with a slash does not double the slash.
            return server.TrimEnd('/') + (pathStart < 0 ? "" : uri.Substring(pathStart));
        }

        /// <summary>
        /// Replaces the whole page stack. With the default, the page is wrapped in a new
        /// NavigationPage so later NavigatePushPage calls have a stack to push onto.
        /// </summary>
        internal static void NavigateRootPage(ContentPage page, bool useNaviPage = true)
        {
            if (useNaviPage == true)
            {
                Application.Current.MainPage = new NavigationPage(page);
            }
            else
            {
                Application.Current.MainPage = page;
            }
            return;
        }
        internal static async void NavigatePushPage(ContentPage page)
        {

            // The exact type check means that if MainPage is a bare ContentPage or a subclass of
            // NavigationPage, the push silently does nothing.
            if (Application.Current.MainPage.GetType() == typeof(NavigationPage))
            {
                await ((NavigationPage)Application.Current.MainPage).PushAsync(page);
            }
            return;

        }
        internal static bool NavigatePopPage()
        {
            try
            {
                if (Application.Current.MainPage.GetType() == typeof(NavigationPage))
                {
                    NavigationPage navigation = (NavigationPage)Application.Current.MainPage;
                    // Returns true once a pop or a reset to a fresh MainPage has been started; the
                    // pop is not awaited. With only the root on the stack, or no NavigationPage at
                    // all, going back rebuilds the main page instead.
                    if (navigation.StackDepth > 1)
                    {
                        navigation.PopAsync();
                        return true;
                    }
                    NavigateRootPage(new Pages.MainPage());
                    return true;
                }
                NavigateRootPage(new Pages.MainPage());
                return true;
            }
            catch (Exception) { return false; }
        }
        internal static bool CheckNetworkAccess()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            return false;
        }
        public static bool SaveMember(Member newMember)
        {
            try
            {
                // Member is replaced before writing, so the in-memory login holds even when the
                // file save fails and false is returned.
                Member = newMember;
                string saveString = JsonConvert.SerializeObject(newMember);
                bool saveResult = DependencyService.Get<IFileSaveAndLoad>().SaveFile(memberFileName, saveString);
                return saveResult;
            }
            catch (Exception) { return false; }
        }
        public static void GetMember()
        {
            try
            {
                // A missing or unreadable file leaves Member as it was, since a null result is
                // skipped and any exception is swallowed.
                Member newMember = JsonConvert.DeserializeObject<Member>(DependencyService.Get<IFileSaveAndLoad>().LoadFile(memberFileName));
                if (newMember != null)
                {
                    Member = newMember;
                }

            }
            catch { }
        }
        public static CookieContainer GetWebViewAppAndMemberCookie(Uri uri)
        {
            //WebView增加帶App標記和TalkMember的Cookie
            CookieContainer cookies = new CookieContainer();
            // Both cookies last one day from creation and are scoped to the given host and root
            // path. With no logged-in Member, only the PhoneEmbedded cookie is added.
            Cookie cookieLoadApp = new Cookie { Name = "PhoneEmbedded", Expires = DateTime.Now.AddDays(1), Value = "true", Domain = uri.Host, Path = "/" };
            cookies.Add(uri, cookieLoadApp);
            if (Member != null)
            {
                // Any TalkMember= prefix in WebMemberInfo is stripped, since the cookie's name
                // already supplies it.
                Cookie cookieLoadUser = new Cookie { Name = "TalkMember", Expires = DateTime.Now.AddDays(1), Value = Member.WebMemberInfo.Replace("TalkMember=", ""), Domain = uri.Host, Path = "/" };
                cookies.Add(uri, cookieLoadUser);
            }
            return cookies;
        }
        public static string GetWebViewAppAndMemberQueryString()
        {
            try
            {
                string talkmemberString = Member != null ? WebUtility.UrlEncode(Member.WebMemberInfo.Replace("TalkMember=","")) : "";
                string appOnlyTokenString = TalkInfo != null && !string.IsNullOrEmpty(TalkInfo.AppOnlyToken) ? WebUtility.UrlEncode(TalkInfo.AppOnlyToken) : "";
                // With no Member and no AppOnlyToken the result is just PhoneEmbedded=true. With
                // both, the encoded values follow as &talkmember= and then &AppOnlyToken=, in that
                // order. Any exception yields an empty string rather than a partial query.
                return $"PhoneEmbedded=true{(!string.IsNullOrEmpty(talkmemberString) ? "&talkmember=" + talkmemberString : "")}{(!string.IsNullOrEmpty(appOnlyTokenString) ? "&AppOnlyToken=" + appOnlyTokenString : "")}";
            }
            catch (Exception) { return ""; }
        }
        public static bool LogoutMember()
        {
            try
            {
                // If the file cannot be deleted, false is returned and Member stays set, so the
                // user remains logged in for this session.
                bool deleteResult = DependencyService.Get<IFileSaveAndLoad>().DeleteFile(memberFileName);
                if (!deleteResult)
                {
                    return false;
                }
                //登出時MemberInfo不需要砍除 保留使用者資料供本次APP使用
                Member = null;
                return true;
                
            }
            catch { return false; }
        }
        /// <summary>
        /// Runs as async void, so callers such as InitApp do not wait. Counts appear on MemberInfo
        /// later, and being offline or a failed call leaves it unchanged.
        /// </summary>
        public static async void RefreshMemberInfo()
        {
            try
            {
                if (!CheckNetworkAccess())
                {
                    return;
                }
                if (Member != null)
                {
                    //登入會員 請求RefreshMemberInfo
                    RefreshMemberInfoApiResponse memberInforesult = await ApiService.RefreshMemberInfo();
                    if (memberInforesult != null && memberInforesult.Result)
                    {
                        MemberInfo.FindArticleCntSum = memberInforesult.MemberInfoNo.FindArticleCntSum;
                        MemberInfo.TalkMsgNotReadCnt = memberInforesult.MemberInfoNo.TalkMsgNotReadCnt;
                        MemberInfo.AuctionableAuctionCnt = memberInforesult.MemberInfoNo.AuctionableAuctionCnt;
                        MemberInfo.MyBiddingAuctionCnt = memberInforesult.MemberInfoNo.MyBiddingAuctionCnt;
                        MemberInfo.MyFavoriteAuctionCnt = memberInforesult.MemberInfoNo.MyFavoriteAuctionCnt;
                        MemberInfo.OnlineMessageUnreadCnt = memberInforesult.MemberInfoNo.OnlineMessageUnreadCnt;
                        MemberInfo.MyBiddingAuctionVisible = true;
                        MemberInfo.MyFavoriteAuctionVisible = true;
                        MemberInfo.OnlineMessageUnreadCntVisible = true;
                    }
                }
                else
                {
                    //未登入會員 請求RefreshDeviceInfo
                    RefreshDeviceInfoApiResponse deviceInforesult = await ApiService.RefreshDeviceInfo();
                    if (deviceInforesult != null && deviceInforesult.Result)
                    {
                        // Without a login, the article count is zeroed and the member-only badges
                        // are hidden. MyBiddingAuctionCnt, MyFavoriteAuctionCnt and
                        // OnlineMessageUnreadCnt keep their earlier values but are not shown.
                        MemberInfo.FindArticleCntSum = 0;
                        MemberInfo.TalkMsgNotReadCnt = deviceInforesult.TalkMsgNotReadCnt;
                        MemberInfo.AuctionableAuctionCnt = deviceInforesult.AuctionableAuctionCnt;
                        MemberInfo.MyBiddingAuctionVisible = false;
                        MemberInfo.MyFavoriteAuctionVisible = false;
                        MemberInfo.OnlineMessageUnreadCntVisible = false;
                    }
                }
            }
            catch (Exception) { }
        }
        public static async Task OpenBrowser(string uri)
        {
            try
            {
               // Failures to open are swallowed, including a malformed string rejected by new Uri,
               // so callers get no signal.
               await Browser.OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception) { }
        }
        public static async Task<TsLiveStreamListVM> CheckLiveStream()
        {
            try
            {
                List<TsLiveStreamListVM> tsLiveStreams = await ApiService.GetCacheFile<List<TsLiveStreamListVM>>("NoDel_TsLiveStreamList.json");
                if (tsLiveStreams != null)
                {
                    // Picks the first stream for this channel whose window covers now: it started
                    // at or before now and ends strictly after it. Null means there is no live
                    // stream, or the cache file could not be fetched or parsed.
                    return tsLiveStreams.FirstOrDefault(ls => ls.OrderSupplier == talkID && ls.BgTime <= DateTime.Now && ls.EndTime > DateTime.Now);
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public App()
        {
            InitializeComponent();
            // InitApp runs before a page is chosen, so the settings, theme and saved Member are in
            // place before any page is built.
            InitApp();
            //收到通知啟動
            if (notificationPayload != null)
            {
                // notificationPayload is static and must be assigned before App is constructed for
                // a notification launch to open its target page.
                NavigateNotificationPage();
                return;
            }
            NavigateRootPage(new Pages.MainPage());
        }
        private void InitApp()
        {
            AppSetting.LoadFromFile();
            AppTheme.Load();
            GetMember();
            RefreshMemberInfo();
        }

        public void NavigateNotificationPage()
        {
            try
            {
                // Each target page becomes a new root inside a NavigationPage. Unknown codes, and
                // any exception such as one from a null payload, fall back to the main page.
                switch (notificationPayload.ActionNo)
                {
                    /*v2.1.8  增加推播通知多事件類型 推播WebPush相關連結
                     * 101 推播活動App連結
                     * 102 推播圖文表格訊息 
                     * 103 推播場次拍品清單 
                     * 301 推播直播App連結
                     * 701 推播1對1&討論區專屬通知相關連結
                     * 801 推播交易訊息-好友通知
                     * 802 推播交易訊息-訂單通知
                     * 803 推播交易訊息-系統通知
                     * 851 推播交易訊息-獲得好評
                     * 861 推播小紅點通知(連結至線上留言)
                     * 199 推播官方帳號專屬通知相關連結
                     */
                    //App連結通知
                    case 101:
                    case 102:
                    case 199:
                        NavigateRootPage(new Pages.TalkNotificationPage("AppNotification", notificationPayload.NotifyID));
                        break;
                    case 103:
                        NavigateRootPage(new Pages.TalkNotification103Page(notificationPayload.NotifyID, notificationPayload.ArgsJsonString));

                        break;
                    case 301:
                        NavigateRootPage(new Pages.LiveStreamPage(notificationPayload.ArgsJsonString));

                        break;
                    //專屬通知
                    case 701:
                        NavigateRootPage(new Pages.TalkNotification701Page("MemNotification", notificationPayload.NotifyID));

                        break;
                    //交易訊息通知
                    case 801:
                    case 802:
                    case 803:
                    case 851:
                        NavigateRootPage(new Pages.TalkNotificationPage("MemNotification", notificationPayload.NotifyID));

                        break;
                    //線上留言通知
                    case 861:
                        NavigateRootPage(new Pages.OnlineMessagePage());
                        break;
                    //連結至主頁面
                    default:
                        NavigateRootPage(new Pages.MainPage());

                        break;
                }
            }
            catch (Exception)
            {
                NavigateRootPage(new Pages.MainPage());
            }

        }
        protected async override void OnStart()
        {
            LogDeviceUse("OnStart");
            // The device-use log is fired without waiting, then the theme download is awaited;
            // OnStart itself is async void, so startup does not block on either.
            await AppTheme.Download();
        }
        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {
            LogDeviceUse("OnResume");
        }
        private async void LogDeviceUse(string action)
        {
            try
            {
                // Logging errors are swallowed so a failed report never interrupts start or
                // resume.
                await ApiService.LogDeviceUse(action);
            }
            catch (Exception)
            {
            }
        }

    }

}
