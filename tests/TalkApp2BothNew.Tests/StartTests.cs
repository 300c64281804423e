/*
 * Checks the app's start, home page, side menu and counters against the server's shared State. It
 * covers building the home page from State's articles, logging device use on start and resume,
 * theme download, guest counters, the side menu, device registration and the home banner's hourly
 * limit. It then covers the rules these rest on: a refused member, a 503 server, offline phones
 * and cache freshness. Many assertions read State.Answered, the list of API names the server
 * answered, to tell which calls the app made.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using DevicePlugins;
using TalkApp2BothNew.Pages;
using Xunit;

namespace TalkApp2BothNew.Tests
{
    /// <summary>The app's start, home, menu and counters against stubs/Server.</summary>
    public class StartTests : WithServer
    {

        [Fact]
        public void ColdStartShowsHomeFromServersArticles()
        {
            var phone = TestPhone.Started();

            Assert.IsType<MainPage>(phone.CurrentPage);
            string screen = phone.Screen();
            var articles = State.PublicArticles().ToList();
            // The carousel starts at 1 of N, where N is the number of Top articles.
            Assert.Contains($"carousel > 1/{articles.Count(a => a.Top)}", screen);
            foreach (var cat in State.ArticleCats.Where(c => c.Lv == 1))
            {
                Assert.Contains("label " + cat.CatName, screen);
                // Each level-1 category shows at most HomeArticlesPerCat of its articles.
                foreach (var article in articles.Where(a => a.CatID == cat.CatID).Take(State.HomeArticlesPerCat))
                    Assert.Contains($"tap {article.ArticleSubj} {{f007}}", screen);
            }
        }

        [Fact]
        public void OnStartAndOnResumeLogDeviceUse()
        {
            var phone = TestPhone.Started();
            phone.Do("pause");
            phone.Do("resume");

            // Pause then resume logs exactly OnStart and OnResume, each with the device ID, app
            // version 2.3.6 and TalkID 195.
            Assert.Equal(new[] { "OnStart", "OnResume" }, State.DeviceUses.Select(u => u.Action));
            Assert.All(State.DeviceUses, u => Assert.Equal((Phone.DeviceId, "2.3.6", 195), (u.DeviceID, u.AppVersion, u.TalkID)));
        }

        [Fact]
        public void ThemeDownloadChangesThemeAndStatusBarAndIsSaved()
        {
            // The server theme differs from the saved file's 654321, so the test shows the
            // download wins over the saved file.
            State.Theme["StatusBarBgColor"] = "123456";
            State.Theme["StatusBarTextColor"] = 1;
            State.Theme["TitleBarBgColor"] = "abcdef";
            string home = TestPhone.NewHome("AppTheme.dat", "{\"StatusBarBgColor\":\"654321\",\"StatusBarTextColor\":0}");

            var phone = TestPhone.Started(home);

            // ToHex adds the alpha byte, so 123456 reads back as #FF123456.
            Assert.Equal(("#FF123456", "#FFABCDEF"), (App.AppTheme.StatusBarBgColor.ToHex(), App.AppTheme.TitleBarBgColor.ToHex()));
            // StatusBarTextColor 1 from the server turns the status bar to light.
            Assert.Contains("status bar #123456 light", phone.Screen());
            Assert.Contains("\"StatusBarBgColor\":\"123456\"", File.ReadAllText(Path.Combine(home, "Documents", "AppTheme.dat")));
        }

        [Fact]
        public void GuestCountersComeFromDeviceInfoNo()
        {
            // Marks one public notification read for this device under a "D:" key so the guest's
            // unread count is not simply the total.
            var first = State.Notifications.First(n => n.MemberID == null);
            first.Reads["D:" + Phone.DeviceId] = DateTime.Now;
            // An empty member ID asks for guest counts by device.
            var counts = State.Count("", Phone.DeviceId);

            var phone = TestPhone.Home();
            phone.Menu();

            Assert.Equal((counts.TalkMsgNotReadCnt, counts.AuctionableAuctionCnt), (App.MemberInfo.TalkMsgNotReadCnt, App.MemberInfo.AuctionableAuctionCnt));
            // A guest's counters come from DeviceInfoNo, and MemberInfoNo is never called.
            Assert.Contains("DeviceInfoNo", State.Answered);
            Assert.DoesNotContain("MemberInfoNo", State.Answered);
            Assert.Contains($"滔客訊息 {counts.TalkMsgNotReadCnt}", phone.Screen());
            // Member-only menu items stay hidden for a guest.
            Assert.False(App.MemberInfo.MyBiddingAuctionVisible || App.MemberInfo.MyFavoriteAuctionVisible || App.MemberInfo.OnlineMessageUnreadCntVisible);
        }

        [Fact]
        public void SideMenuShowsSectionsCategoriesAndRunningLiveStream()
        {
            var phone = TestPhone.Home();
            phone.Menu();
            // Both sections start closed, so their category rows appear only after these taps.
            phone.Tap("文章分類");
            phone.Tap("購物分類");

            string screen = phone.Screen();
            foreach (var row in new[] { "直播中", "行動購物", "線上競標", "行事曆", "會員專屬", "會員登入" })
                Assert.Contains(row, screen);
            foreach (var name in State.ArticleCats.Where(c => c.Lv == 1).Select(c => c.CatName).Concat(State.ShoppingMenus.Select(m => m.MenuName)))
                Assert.Contains("tap " + name, screen);
        }

        [Fact]
        public void TokenRefreshRegistersDevice()
        {
            // A start with a signed-in member registers the device with the Firebase token as
            // PnsHandle and the member's ID.
            TestPhone.Started(TestPhone.NewHome("Member.dat", TestPhone.Ming));

            var device = State.Devices[Phone.DeviceId];
            Assert.Equal((Firebase.Iid.FirebaseInstanceId.Instance.Token, "M7X2K9"), (device.PnsHandle, device.MemberID));
        }

        [Fact]
        public void BannerShowsOnceAndNotAgainWithinTheHour()
        {
            string home = TestPhone.NewHome();
            var phone = TestPhone.Started(home);
            // The first start shows the banner and records when it was shown; closing it removes
            // it.
            Assert.Contains("banner1.png", phone.Screen());
            phone.Tap("CloseCircle.png");
            Assert.DoesNotContain("banner1.png", phone.Screen());

            // A restart within the hour does not show it again.
            Assert.DoesNotContain("banner1.png", TestPhone.Started(home).Screen());

            // Backdating the stored show time by 61 minutes, in yyyy-MM-dd HH:mm:ss form, makes
            // the next start show it again.
            File.WriteAllText(Path.Combine(home, "Documents", "appBannerHpShowTime"), DateTime.Now.AddMinutes(-61).ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Contains("banner1.png", TestPhone.Started(home).Screen());
        }

        // The rules these rest on.

        [Fact]
        public void RefusedCallLeavesCountersUnset()
        {
            // GONE01 is not a seeded member, so MemberInfoNo answers with a refusal.
            TestPhone.Started(TestPhone.NewHome("Member.dat", TestPhone.Ming.Replace("M7X2K9", "GONE01")));

            Assert.Contains("MemberInfoNo", State.Answered);
            // A refused answer leaves the counters at their defaults instead of partly filling
            // them.
            Assert.Equal((0, 0, false), (App.MemberInfo.TalkMsgNotReadCnt, App.MemberInfo.AuctionableAuctionCnt, App.MemberInfo.MyBiddingAuctionVisible));
        }

        [Fact]
        public void ServerAnswering503LeavesHomeOnApiFailPage()
        {
            // Makes the server answer 503, so nothing counts as answered and the home page falls
            // back to ErrorPage.
            State.Unavailable = true;

            var phone = TestPhone.Started();

            Assert.IsType<ErrorPage>(phone.CurrentPage);
            Assert.Contains("無法取得資料", phone.Screen());
            Assert.Empty(State.Answered);
            Assert.Equal(0, App.MemberInfo.TalkMsgNotReadCnt);
        }

        [Fact]
        public void OfflineSendsNoApiCall()
        {
            var phone = TestPhone.Started();
            phone.Do("pause");
            // Going offline before resume means no OnResume is logged.
            phone.Do("offline");
            phone.Do("resume");
            Assert.Equal(new[] { "OnStart" }, State.DeviceUses.Select(u => u.Action));

            // Back online, the next resume is logged again.
            phone.Do("online");
            phone.Do("pause");
            phone.Do("resume");
            Assert.Equal(new[] { "OnStart", "OnResume" }, State.DeviceUses.Select(u => u.Action));
        }

        [Fact]
        public void CacheFilesUnderThreeHoursOldSpareTheApi()
        {
            // Written 2h58m ago, under three hours, so both files are used and neither API is
            // called.
            State.CacheWritten["TalkInfo_195.json"] = State.CacheWritten["HomePage_195.json"] = DateTime.Now.AddHours(-3).AddMinutes(2);
            string home = TestPhone.NewHome();
            TestPhone.Started(home);
            Assert.DoesNotContain("TalkInfo", State.Answered);
            Assert.DoesNotContain("HomePage", State.Answered);

            // Written 3h01m ago, just past three hours, so both APIs are called.
            State.CacheWritten["TalkInfo_195.json"] = State.CacheWritten["HomePage_195.json"] = DateTime.Now.AddHours(-3).AddMinutes(-1);
            var phone = TestPhone.Home(home);
            phone.Menu();
            int talkInfoCalls = State.Answered.Count(a => a == "TalkInfo");
            Assert.True(talkInfoCalls > 0);
            Assert.Equal(1, State.Answered.Count(a => a == "HomePage"));
            Assert.Contains("label " + State.ArticleCats[0].CatName, phone.Screen());

            // TalkInfo from the API is kept in memory; the home page asks the API again on each stale visit.
            phone.Tap("首頁");
            Assert.Equal(talkInfoCalls, State.Answered.Count(a => a == "TalkInfo"));
            Assert.Equal(2, State.Answered.Count(a => a == "HomePage"));
        }
    }
}
