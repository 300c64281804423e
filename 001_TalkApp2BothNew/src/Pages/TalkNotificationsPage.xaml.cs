/*
 * Lists the member's notifications page by page. The constructor binds the list to a local
 * ObservableCollection, so every add or clear shows at once. The first appearance fills page 1 or
 * shows the no-data panel; pull-to-refresh replaces the rows with a fresh page 1; and when the
 * last row appears, the next page is appended while hasMore holds. page and pageSize give the
 * inclusive BgItem–EndItem range each request uses. Tapping a row opens the page for its ActionNo
 * and marks the row read locally.
 */
using System;
using System.Collections.ObjectModel;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Helpers;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalkNotificationsPage : ContentPage
    {
        private ObservableCollection<TalkNotification> talkNotifications = new ObservableCollection<TalkNotification>();
        private bool navigateFirst = true;
        private int page = 1;
        private int pageSize = 20;
        /// <summary>
        /// Starts true. An empty first page never updates it, but then there are no rows, so the
        /// load-more handler never fires.
        /// </summary>
        private bool hasMore = true;
        // True while the next page is being fetched, so the last row appearing again waits for it.
        private bool loading = false;

        /// <summary>
        /// The first item, counting from 1: page 2 with 20 per page gives 21, and EndItem gives 40.
        /// </summary>
        public int BgItem
        {
            get { return (page - 1) * pageSize + 1; }
        }

        public int EndItem
        {
            get { return BgItem + pageSize - 1; }
        }

        public TalkNotificationsPage()
        {
            InitializeComponent();
            TalkNotificationListView.ItemsSource = talkNotifications;
        }

        /// <summary>
        /// The network check and the status bar style run on every appearance; only the fetch is
        /// limited to the first.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                //檢查網路狀況
                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(
                                                        App.AppTheme.StatusBarBgColor.GetHexString(),
                                                        App.AppTheme.StatusBarTextColor);
                }

                if (navigateFirst)
                {
                    //取得滔客訊息列表
                    var result = await ApiService.SearchTalkNotification(BgItem, EndItem);
                    // A reply with Result false counts as an API failure, the same as no reply.
                    if (result == null || !result.Result)
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ApiFail), false);
                        return;
                    }
                    // An empty first page hides the list in favour of the no-data panel; a later
                    // refresh does not switch them back.
                    if (result.TalkNotifications != null && result.TalkNotifications.Count > 0)
                    {
                        foreach (var item in result.TalkNotifications)
                        {
                            talkNotifications.Add(item);
                        }
                        hasMore = result.HasMore;
                    }
                    else
                    {
                        TalkNotificationsScrollView.IsVisible = false;
                        NoDataStackLayout.IsVisible = true;
                    }
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                // Cleared in finally, so coming back from an opened notification keeps the rows
                // already loaded.
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        async void TalkNotificationsRefreshing(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;
                // The page resets to 1 before the request, so BgItem–EndItem become 1–20.
                page = 1;
                var result = await ApiService.SearchTalkNotification(BgItem, EndItem);
                // Rows are cleared only after a successful reply, so a failed refresh keeps what
                // was shown.
                if (result != null && result.Result)
                {
                    talkNotifications.Clear();
                    foreach (var item in result.TalkNotifications)
                    {
                        talkNotifications.Add(item);
                    }
                    hasMore = result.HasMore;
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                // Ends the pull spinner whatever happened.
                TalkNotificationListView.IsRefreshing = false;
                procUserCtrl.IsVisible = false;
            }
        }

        async void TalkNotificationItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                //滑到最後一個項目時，抓取下一頁
                if (hasMore && !loading && e.ItemIndex == talkNotifications.Count - 1)
                {
                    // Set before the await, so further appearances of the last row while this page
                    // loads do not request it again.
                    loading = true;
                    procUserCtrl.IsVisible = true;
                    // Incremented before the request: from page 1, the next call asks for items
                    // 21–40.
                    page++;
                    var result = await ApiService.SearchTalkNotification(BgItem, EndItem);
                    if (result != null && result.Result)
                    {
                        foreach (var item in result.TalkNotifications)
                        {
                            talkNotifications.Add(item);
                        }
                        hasMore = result.HasMore;
                    }
                    else
                    {
                        // A failed request gives its page back, so the next load asks for it again.
                        page--;
                    }
                    loading = false;
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        //依ActionNo設定圖示及顏色
        void ActionNoIconBindingContextChanged(object sender, EventArgs e)
        {
            // The sender is the icon label in each row's template, whose context is that row's
            // notification.
            var iconLabel = (Label)sender;
            // A null or other context leaves the label as it is.
            if (iconLabel.BindingContext is TalkNotification talkNotification)
            {
                iconLabel.Text = TalkNotificationHelper.GetActionNoIconText(talkNotification.ActionNo);
                iconLabel.TextColor = TalkNotificationHelper.GetActionNoIconColor(talkNotification.ActionNo);
            }
        }

        /// <summary>
        /// Opens the notification by ActionNo as a notification tap does, but from inside the app.
        /// The pages that load the notification mark it read, so its row turns to the read colours;
        /// the live stream and online messages load none, so those are marked read here once opened.
        /// </summary>
        async void TalkNotificationListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var talkNotification = (TalkNotification)e.Item;
                // Codes 103, 301, 701 and 861 have their own pages; any other code opens
                // TalkNotificationPage.
                switch (talkNotification.ActionNo)
                {
                    case 103:
                        App.NavigatePushPage(new TalkNotification103Page(talkNotification.NotifyID, talkNotification.ArgsJsonString, false));
                        break;
                    case 301:
                        // The new root page is opened first, then the notification is fetched,
                        // which marks it read, and the member info is refreshed. The return skips
                        // the local ReadTime update.
                        App.NavigateRootPage(new LiveStreamPage(talkNotification.ArgsJsonString), true);
                        await ApiService.GetTalkNotification(talkNotification.NotifyKind, talkNotification.NotifyID);
                        App.RefreshMemberInfo();
                        return;
                    case 701:
                        App.NavigatePushPage(new TalkNotification701Page(talkNotification.NotifyKind, talkNotification.NotifyID, false));
                        break;
                    case 861:
                        App.NavigateRootPage(new OnlineMessagePage(), true);
                        // Same order as for code 301: open the page, mark the notification read by
                        // fetching it, then refresh the member info.
                        await ApiService.GetTalkNotification(talkNotification.NotifyKind, talkNotification.NotifyID);
                        App.RefreshMemberInfo();
                        return;
                    default:
                        // false tells TalkNotificationPage it was opened inside the app, so it
                        // shows the back arrow instead of the menu.
                        App.NavigatePushPage(new TalkNotificationPage(talkNotification.NotifyKind, talkNotification.NotifyID, false));
                        break;
                }
                // An existing read time is kept; only an unread row takes the device's current
                // time.
                if (talkNotification.ReadTime == null)
                {
                    talkNotification.ReadTime = DateTime.Now;
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        protected override bool OnBackButtonPressed()
        {
            return App.NavigatePopPage();
        }
    }
}
