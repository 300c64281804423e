using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AndroidHost;
using Newtonsoft.Json;
using Server;
using SkiaSharp;
using TalkApp2BothNew.Pages;
using Xamarin.Forms;
using Xunit;

namespace TalkApp2BothNew.Tests
{
    /// <summary>Notifications, pushes, online messages and the live stream (J7, J8, J45-J50) against stubs/Server.</summary>
    public class NotificationTests : WithServer
    {
        /// <summary>
        /// Base address that every expected web, browser and page URL in these assertions starts
        /// with.
        /// </summary>
        static readonly string Url = TestPhone.ServerUrl;

        /// <summary>
        /// Serializes only MemberID and WebMemberInfo of the seeded member, which is what the app
        /// reads back from Member.dat; Single throws if the ID is not seeded exactly once.
        /// </summary>
        string MemberJson(string memberID)
        {
            // Takes the member from State so the file matches what the server knows;
            // RefusedMessageStaysInEditor removes the member afterwards to make the server refuse.
            var m = State.Members.Single(x => x.MemberID == memberID);
            return JsonConvert.SerializeObject(new { m.MemberID, m.WebMemberInfo });
        }

        /// <summary>The app started on a phone where the member is signed in, the home banner closed.</summary>
        PhoneHost Home(string memberID = "M7X2K9") => TestPhone.Home(TestPhone.NewHome("Member.dat", MemberJson(memberID)));

        /// <summary>Opens the side menu and taps its row.</summary>
        static string Menu(PhoneHost phone, string row) => phone.Menu("} " + row);

        /// <summary>
        /// Screen lines containing " row " are list rows, and the title is the second " | " field:
        /// a line "x row a | b | c" gives "b". Rows come back in screen order.
        /// </summary>
        static List<string> RowTitles(string screen) => screen.Split('\n')
            .Where(l => l.Contains(" row ")).Select(l => l.Split(" | ")[1]).ToList();

        /// <summary>Unread rows have a black title, read ones grey.</summary>
        static bool Unread(PhoneHost phone, string title)
        {
            // Looks through every templated cell's Grid for the single Label whose text equals the
            // title, so two rows sharing a title would make Single throw.
            var list = phone.CurrentPage.FindByName<ListView>("TalkNotificationListView");
            var colour = Enumerable.Range(0, list.TemplatedItems.Count).Select(i => ((ViewCell)list.TemplatedItems[i]).View)
                .SelectMany(v => ((Grid)v).Children).OfType<Label>().Single(l => l.Text == title).TextColor;
            // Fails on any third colour rather than letting it count as read.
            Assert.Contains(colour, new[] { Color.Black, Color.FromHex("797979") });
            return colour == Color.Black;
        }

        /// <summary>
        /// Server-side read marks are keyed "M:" plus the member ID; guest reads use "D:" plus the
        /// device ID, as GuestCountersComeFromDeviceInfoNo shows.
        /// </summary>
        bool ReadBy(int notifyID, string memberID)
        {
            // Takes the same lock on State that RefusedMessageStaysInEditor takes when changing
            // Members.
            lock (State)
                return State.Notifications.Single(n => n.NotifyID == notifyID).Reads.ContainsKey("M:" + memberID);
        }

        static string Jpeg(int width, int height)
        {
            // A fresh GUID per call keeps photos from different tests or iterations from sharing a
            // file.
            string path = Path.Combine(Path.GetTempPath(), $"talkapp-photo-{Guid.NewGuid():N}.jpg");
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(SKColors.Teal);
            // Encodes at quality 90; the receiving code then resizes, and the tests check only the
            // sent width and height.
            using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        // J45, J46
        [Fact]
        public void NotificationsRowListsUnreadMarkedAndDetailMarksRead()
        {
            // Covers J45 and J46: the menu count, the unread colours, the detail page, and the
            // count dropping by one.
            var phone = Home();
            phone.Tap("{f0c9}");
            // The side menu row shows the unread count after the title, so 28 before opening one
            // unread notification and 27 after.
            Assert.True(phone.Find("} 滔客訊息 28") > 0);
            phone.Tap("} 滔客訊息");

            Assert.IsType<TalkNotificationsPage>(phone.CurrentPage);
            Assert.True(Unread(phone, "官方帳號公告"));
            Assert.False(Unread(phone, "週末直播特賣會開跑"));

            phone.Tap("| 官方帳號公告 |");
            Assert.IsType<TalkNotificationPage>(phone.CurrentPage);
            var n = State.Notifications.Single(x => x.NotifyID == 5005);
            string screen = phone.Screen();
            Assert.Contains("label 官方帳號公告", screen);
            // The detail page shows the notification's StartTime as yyyy/MM/dd HH:mm together with
            // its full message.
            Assert.Contains("label " + n.StartTime.ToString("yyyy/MM/dd HH:mm"), screen);
            Assert.Contains("label " + n.MessageFull, screen);

            // Going back re-reads the list, so the opened row is now grey.
            phone.Do("back");
            Assert.False(Unread(phone, "官方帳號公告"));
            phone.Tap("{f0c9}");
            Assert.True(phone.Find("} 滔客訊息 27") > 0);
        }

        // J47
        [Fact]
        public void Notification103ShowsItsWebPageMarksReadAndButtonOpensActUrl()
        {
            var phone = Home();
            Menu(phone, "滔客訊息");

            phone.Tap("| 連假購物節活動專區 |");
            Assert.IsType<TalkNotification103Page>(phone.CurrentPage);
            // A web line reads as address, HTTP status, then page title; 200 means the
            // notification's web page loaded.
            Assert.Contains($"web {Url}/App/AppNotification.aspx?NotifyID=5003 200 連假購物節活動專區", phone.Screen());
            phone.Tap("button 前往活動專區");
            // The button opens the notification's ActUrl in the browser, recorded in History
            // rather than on screen.
            Assert.Contains($"browser {Url}/tsindex.aspx?CatID=52", phone.History);

            // Marked read a second after the page opened.
            Assert.True(ReadBy(5003, "M7X2K9"));
        }

        // J48
        [Fact]
        public void Notification701ShowsTodaysArticlesAndLeadsToThemAndSubscriptions()
        {
            var phone = Home();
            Menu(phone, "滔客訊息");

            // Tap returns the screen dump taken after the tap, so no separate Screen call is
            // needed.
            string screen = phone.Tap("| 今日訂閱新文章 |");
            Assert.IsType<TalkNotification701Page>(phone.CurrentPage);
            var n = State.Notifications.Single(x => x.NotifyID == 5201);
            Assert.Contains("label " + n.EndTime.ToString("yyyy/MM/dd"), screen);
            Assert.Contains("label " + n.MessageFull, screen);
            var subjects = n.ArticleIDs.Select(id => State.Articles.Single(a => a.ArticleID == id).ArticleSubj).ToList();
            // Article cards are lines holding " {f007} "; the subject is the text between " tap "
            // and " {f007}". Their order must match n.ArticleIDs exactly.
            var cards = screen.Split('\n').Where(l => l.Contains(" {f007} ")).Select(l => l.Split(" tap ")[1].Split(" {f007}")[0]);
            Assert.Equal(subjects, cards);

            phone.Tap("tap " + subjects[0]);
            Assert.IsType<ArticlePage>(phone.CurrentPage);
            // The trailing & pins the ID: for an ID of 1001, an ArticleID of 10011 would not
            // match.
            Assert.Contains($"/App/Article.aspx?ArticleID={n.ArticleIDs[0]}&", phone.Screen());
            phone.Do("back");
            phone.Tap("button 檢視更多訂閱文章");
            Assert.IsType<ArticleSubscriptionsPage>(phone.CurrentPage);
        }

        // J49
        [Fact]
        public void OnlineMessageRowShowsMessagesAndSendsTextAndPicture()
        {
            var phone = Home();
            phone.Tap("{f0c9}");
            Assert.True(phone.Find("} 線上客服 2") > 0);
            phone.Tap("} 線上客服");

            Assert.IsType<OnlineMessagePage>(phone.CurrentPage);
            // In this interpolated verbatim string {{14}} becomes {14}, so Now must be exactly
            // fourteen digits. Opening the page also sets ReadTime on every message of the member.
            Assert.Matches($@"web {Url}/AppOnlineMessage/Member\?TalkID=195&EncryptMemberID=M7X2K9&Now=\d{{14}} 200 線上留言", phone.Screen());
            Assert.All(State.OnlineMessages.Where(m => m.MemberID == "M7X2K9"), m => Assert.NotNull(m.ReadTime));

            phone.Do($"type {phone.Find("editor")} 請問保溫杯有黑色的嗎？");
            string screen = phone.Tap("Send.png");
            // An accepted message empties the editor; RefusedMessageStaysInEditor shows the
            // opposite case.
            Assert.Contains("editor []", screen);
            Assert.Equal("請問保溫杯有黑色的嗎？", State.OnlineMessages.Last().Text);

            phone.Do("photo " + Jpeg(3000, 2000));
            phone.Tap("Picture.png");
            var picture = State.OnlineMessages.Last();
            // The longer side is capped at 1920: 3000 scales by 0.64 to 1920, and 2000 × 0.64
            // gives 1280.
            Assert.Equal(("M7X2K9", 1920, 1280), (picture.MemberID, picture.PicWidth, picture.PicHeight));

            Assert.Contains("alert No Camera", phone.Tap("Camera.png"));
            phone.Do("alert OK");

            // The message page also links to the running live stream by its name.
            phone.Tap("tap 週末直播特賣會");
            Assert.IsType<LiveStreamPage>(phone.CurrentPage);
        }

        // J50
        [Fact]
        public void LiveStreamRowOpensStreamPageWithItsButtons()
        {
            var phone = Home();
            string screen = Menu(phone, "直播中");

            Assert.IsType<LiveStreamPage>(phone.CurrentPage);
            Assert.Contains("label 週末直播特賣會", screen);
            // \S+ allows for further query parameters after LsID=31.
            Assert.Matches($@"web {Url}/App/AppLiveStream\.aspx\?LsID=31&\S+ 200 週末直播特賣會", screen);
            phone.Tap("LiveStream_Checkout.png");
            // Checkout runs addToCart() as script in the web view instead of navigating.
            Assert.Contains("script addToCart();", phone.History);
            phone.Tap("LiveStream_Video.png");
            Assert.Contains($"browser {Url}/App/AppLiveStreamVideo.aspx?LsID=31", phone.History);
            phone.Tap("LiveStream_OnlineMessage.png");
            Assert.IsType<OnlineMessagePage>(phone.CurrentPage);

            // With the phone offline, the same menu row leaves a no-network message 無法連上網路 in
            // place of the page.
            phone.Do("offline");
            Assert.Contains("無法連上網路", Menu(phone, "直播中"));
        }

        // J7, J8: one push for each page App.NavigateNotificationPage opens.
        [Fact]
        public void OpenedPushStartsAppOnPageOfItsActionNo()
        {
            // Uses Started, not Home, since each push is opened from the status bar, which
            // restarts through SplashActivity.
            var phone = TestPhone.Started(TestPhone.NewHome("Member.dat", MemberJson("M7X2K9")));
            // Each tuple holds ActionNo, NotifyID, ArgsJsonString, the page expected and a text
            // that page must show. NotifyID 9999 is expected to end on ErrorPage with 無法取得資料.
            var pushes = new (int action, int id, string args, Type page, string shows)[]
            {
                (101, 5001, "", typeof(TalkNotificationPage), "label 週末直播特賣會開跑"),
                (801, 5202, "", typeof(TalkNotificationPage), "label 陳美玲已將您加為好友。"),
                (103, 5003, $"{{\"ActUrl\":\"{Url}/tsindex.aspx?CatID=52\",\"ActUrlText\":\"前往活動專區\"}}", typeof(TalkNotification103Page), "button 前往活動專區"),
                (301, 5006, "{\"LsID\":31,\"LsName\":\"週末直播特賣會\"}", typeof(LiveStreamPage), "/App/AppLiveStream.aspx?LsID=31&"),
                (701, 5201, "", typeof(TalkNotification701Page), "tap 新手機怎麼挑：續航、相機與價格"),
                (861, 5206, "", typeof(OnlineMessagePage), "/AppOnlineMessage/Member?TalkID=195&EncryptMemberID=M7X2K9&"),
                (701, 9999, "", typeof(ErrorPage), "無法取得資料"),
            };
            foreach (var p in pushes)
            {
                // Every push field is a string, including the numbers, matching the push data
                // dictionary the app receives.
                var data = new Dictionary<string, string>
                {
                    ["NotifyID"] = p.id.ToString(), ["Title"] = "通知 " + p.id, ["Message"] = "快來看看",
                    ["ActionNo"] = p.action.ToString(), ["ArgsJsonString"] = p.args,
                };
                // Each push is expected to show as notification 1 with title "通知 " plus its ID.
                Assert.Contains("notification 1: 通知 " + p.id, phone.Do("push " + JsonConvert.SerializeObject(data)));

                string screen = phone.Do("open 1");
                // Opening starts SplashActivity with a NotificationPayload extra, which is what
                // routes the app to the page.
                Assert.Contains("activity SplashActivity NotificationPayload=", screen);
                Assert.IsType(p.page, phone.CurrentPage);
                Assert.Contains(p.shows, screen);
            }
        }

        [Fact]
        public void ListTapMarksReadAlsoForLiveStreamAndOnlineMessages()
        {
            // Both rows lead away from the notification pages, yet tapping them in the list still
            // marks them read: the menu count goes from 28 to 26.
            var phone = Home();
            Menu(phone, "滔客訊息");

            phone.Tap("| 直播開始囉：週末直播特賣會 |");
            Assert.IsType<LiveStreamPage>(phone.CurrentPage);
            Menu(phone, "滔客訊息");
            Assert.False(Unread(phone, "直播開始囉：週末直播特賣會"));
            phone.Tap("| 您有新的線上留言 |");
            Assert.IsType<OnlineMessagePage>(phone.CurrentPage);

            phone.Tap("{f0c9}");
            Assert.True(phone.Find("} 滔客訊息 26") > 0);
        }

        [Fact]
        public void ReadStateIsKeptPerMemberAndPerDevice()
        {
            // A home with no Member.dat, so the app runs as a guest and read state is tracked by
            // device.
            string home = TestPhone.NewHome();
            var phone = TestPhone.Home(home);
            Menu(phone, "滔客訊息");
            Assert.True(Unread(phone, "週末直播特賣會開跑"));
            // Member-only notifications such as 今日訂閱新文章 are not listed for a guest.
            Assert.DoesNotContain("今日訂閱新文章", RowTitles(phone.Screen()));
            phone.Tap("| 本週精選好文 |");
            phone.Do("back");
            Assert.False(Unread(phone, "本週精選好文"));

            // The device ID is static, so it is restored in finally; later tests then see the
            // usual ID even if an assertion fails.
            string device = DevicePlugins.Phone.DeviceId;
            try
            {
                // A different device ID on a fresh home sees the row the first device read as
                // unread again.
                DevicePlugins.Phone.DeviceId = "phone-another";
                phone = TestPhone.Home();
                Menu(phone, "滔客訊息");
                Assert.True(Unread(phone, "本週精選好文"));
            }
            finally
            {
                DevicePlugins.Phone.DeviceId = device;
            }

            // Signed in on the first phone: the member's own read state, not the device's.
            File.WriteAllText(Path.Combine(home, "Documents", "Member.dat"), MemberJson("M7X2K9"));
            phone = TestPhone.Started(home);
            Menu(phone, "滔客訊息");
            Assert.True(Unread(phone, "本週精選好文"));
            Assert.False(Unread(phone, "週末直播特賣會開跑"));

            // Another member reads its own state and its own notifications (訂單通知), never M7X2K9's
            // member-only ones.
            phone = Home("M4Q8R1");
            Menu(phone, "滔客訊息");
            Assert.True(Unread(phone, "週末直播特賣會開跑"));
            var titles = RowTitles(phone.Screen());
            Assert.Contains("訂單通知", titles);
            Assert.DoesNotContain("今日訂閱新文章", titles);
        }

        [Fact]
        public void ListLoadsTwentyAtATimeWhileServerHasMore()
        {
            var phone = Home();

            // The first load shows 20 rows.
            Assert.Equal(20, RowTitles(Menu(phone, "滔客訊息")).Count);

            // Expected rows are the public notifications (MemberID null) plus the member's own,
            // newest StartTime first, 30 in all.
            var all = State.Notifications.Where(n => n.MemberID == null || n.MemberID == "M7X2K9")
                .OrderByDescending(n => n.StartTime).Select(n => n.Title).ToList();
            Assert.Equal(30, all.Count);
            // The first "screen" command loads the remaining 10; the second checks that no further
            // or repeated rows appear once the server has no more.
            Assert.Equal(all, RowTitles(phone.Do("screen")));
            Assert.Equal(all, RowTitles(phone.Do("screen")));
        }

        [Fact]
        public void Notification103ButtonOnlyWithBothActUrlAndActUrlText()
        {
            // ActUrl is empty while ActUrlText is set, so the page must show no button.
            State.Notifications.Add(new Notification
            {
                NotifyID = 5007, ActionNo = 103, Title = "只有按鈕文字", Message = "m", MessageFull = "m",
                Args = new JsonObject { ["ActUrl"] = "", ["ActUrlText"] = "前往看看" }, StartTime = State.At(-1), EndTime = State.At(60),
            });
            var phone = Home();
            Menu(phone, "滔客訊息");

            // The seeded 會員日活動說明 and the added notification both show the page without a button;
            // Find returns 0 when no "button " line exists.
            foreach (var title in new[] { "會員日活動說明", "只有按鈕文字" })
            {
                phone.Tap($"| {title} |");
                Assert.IsType<TalkNotification103Page>(phone.CurrentPage);
                Assert.Equal(0, phone.Find("button "));
                phone.Do("back");
            }
        }

        [Fact]
        public void PictureIsCappedAt1920OnItsLongerSideKeepingItsShape()
        {
            var phone = Home();
            Menu(phone, "線上客服");

            // 1500×3000 scales by 1920/3000 = 0.64 to 960×1920; 800×600 is under the cap and is
            // sent unchanged.
            foreach (var (width, height, sentWidth, sentHeight) in new[] { (1500, 3000, 960, 1920), (800, 600, 800, 600) })
            {
                phone.Do("photo " + Jpeg(width, height));
                phone.Tap("Picture.png");
                var picture = State.OnlineMessages.Last();
                Assert.Equal((sentWidth, sentHeight), (picture.PicWidth, picture.PicHeight));
            }
        }

        [Fact]
        public void RefusedMessageStaysInEditor()
        {
            var phone = Home();
            Menu(phone, "線上客服");
            // Count taken before sending, so the later check proves nothing was stored.
            int stored = State.OnlineMessages.Count;

            // The site no longer knows the member, so it answers "false".
            lock (State)
                State.Members.RemoveAll(m => m.MemberID == "M7X2K9");
            phone.Do($"type {phone.Find("editor")} 還在嗎？");
            // A refused send leaves the typed text in the editor.
            Assert.Contains("editor 還在嗎？", phone.Tap("Send.png"));
            Assert.Equal(stored, State.OnlineMessages.Count);
        }
    }
}
