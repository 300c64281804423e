/*
 * Drives the app through a PhoneHost test phone against WithServer's seeded State. It covers the
 * article, menu, member-only, calendar, shopping, settings and error-page flows. Each test starts
 * a phone with Started and acts through text commands such as tap, type, back, offline and screen.
 * It then compares what Screen() prints with values computed from State, such as PublicArticles or
 * AppOnlyProducts. The helpers parse that text: TapBelow finds a line after a heading, Rows pulls
 * out list rows, and Web builds the exact line a WebView shows for a loaded URL. Several tests
 * change State before starting the phone, so the app reads the altered data from the start.
 */
using System;
using System.Linq;
using AndroidHost;
using TalkApp2BothNew.Pages;
using TalkApp2BothNew.UserCtrls;
using Xamarin.Forms;
using Xunit;

namespace TalkApp2BothNew.Tests
{
    /// <summary>Articles, article lists and search, the side and bottom menus, member-only content,
    /// calendar, shopping pages, settings and the error page (J14-J25), through the pages as the app
    /// joins them.</summary>
    public class ArticlesTests : WithServer
    {
        /// <summary>
        /// Composite format for the host's push command. The doubled braces become literal JSON
        /// braces, and {0} takes the NotifyID, so string.Format(Push, 5) sends a notification whose
        /// NotifyID is "5".
        /// </summary>
        const string Push = "push {{\"NotifyID\":\"{0}\",\"Title\":\"新文章\",\"Message\":\"快來看\",\"ActionNo\":\"101\",\"ArgsJsonString\":\"\"}}";

        /// <summary>The app started (as a member: Member.dat holds the first seeded member) with the home banner closed.</summary>
        static PhoneHost Started(bool member = false, string home = null) =>
            TestPhone.Home(home ?? (member ? TestPhone.NewHome("Member.dat", TestPhone.Ming) : null));

        /// <summary>
        /// The first member's WebMemberInfo without its "TalkMember=" prefix, which is the bare
        /// cookie value. Web appends it as talkmember, and the cookie test expects it as the
        /// TalkMember cookie's value.
        /// </summary>
        string Token => State.Members[0].WebMemberInfo.Replace("TalkMember=", "");

        /// <summary>Taps the first element holding the text below the line that ends with the heading.</summary>
        static string TapBelow(PhoneHost phone, string heading, string text)
        {
            // Screen() gives one element per line, and each line's first space-separated word is
            // the number that "tap" takes.
            var lines = phone.Screen().Split('\n');
            // The search skips to the heading's line before looking for the text, so a "看更多" under
            // an earlier heading is not chosen. If no line ends with the heading, FindIndex gives
            // -1 and Skip(-1) skips nothing, so the search starts from the top. First throws if no
            // later line holds the text.
            var line = lines.Skip(Array.FindIndex(lines, l => l.EndsWith(" " + heading))).First(l => l.Contains(text));
            // Returns what Do gives back after the tap; callers read it as the new screen and pass
            // it to Rows.
            return phone.Do("tap " + line.Split(' ')[0]);
        }

        /// <summary>The first cell's text of each list row on a screen.</summary>
        static string[] Rows(string screen) => screen.Split('\n').Where(l => l.Contains(" row "))
            .Select(l => l.Substring(l.IndexOf(" row ") + 5).Split(" | ")[0]).ToArray();

        /// <summary>
        /// The path must end in "?" or "&amp;" because PhoneEmbedded=true is appended directly to
        /// it. A member's talkmember token follows, then AppOnlyToken, then status 200 and the
        /// title. Example: "/calendar.aspx?" with 行事曆 gives "web
        /// {ServerUrl}/calendar.aspx?PhoneEmbedded=true&amp;AppOnlyToken=… 200 行事曆".
        /// </summary>
        string Web(string path, string title, bool member = false) =>
            $"web {TestPhone.ServerUrl}{path}PhoneEmbedded=true{(member ? "&talkmember=" + Token : "")}&AppOnlyToken={State.AppOnlyToken} 200 {title}";

        /// <summary>
        /// Depth-first over logical children: returns e itself if it is a T, otherwise the first
        /// match found among its children in order. The result is null when the subtree holds no T.
        /// </summary>
        static T Find<T>(Element e) where T : Element =>
            e as T ?? ((IElementController)e).LogicalChildren.Select(Find<T>).FirstOrDefault(x => x != null);

        [Fact]
        public void HomeTileOpensArticleInWebViewAndBackReturnsHome()
        {
            var phone = Started();
            // Category 3 is the category listed under the 財經新聞 heading, which the next test
            // checks.
            var article = State.PublicArticles().First(a => a.CatID == 3);

            phone.Tap("tap " + article.ArticleSubj);

            Assert.IsType<ArticlePage>(phone.CurrentPage);
            // A guest's URL carries the ArticleID and then only the query that Web adds, with no
            // talkmember.
            Assert.Contains(Web($"/App/Article.aspx?ArticleID={article.ArticleID}&", article.ArticleSubj), phone.Screen());
            phone.Do("back");
            // Back from the article page must return to MainPage and not leave the app.
            Assert.IsType<MainPage>(phone.CurrentPage);
        }

        [Fact]
        public void MoreListsCategorysArticlesAndRowOpensArticle()
        {
            var phone = Started();
            var articles = State.PublicArticles().Where(a => a.CatID == 3).ToList();

            // Several headings can have a 看更多 link, so TapBelow picks the one that follows 財經新聞.
            TapBelow(phone, "財經新聞", "看更多");

            Assert.IsType<ArticlesPage>(phone.CurrentPage);
            // The rows must equal the category's public articles exactly, in State order, with
            // nothing extra.
            Assert.Equal(articles.Select(a => a.ArticleSubj), Rows(phone.Screen()));
            // Taps the second row so that a row other than the first is shown to open its own
            // article.
            phone.Tap("row " + articles[1].ArticleSubj);
            Assert.IsType<ArticlePage>(phone.CurrentPage);
            Assert.Contains(Web($"/App/Article.aspx?ArticleID={articles[1].ArticleID}&", articles[1].ArticleSubj), phone.Screen());
        }

        [Fact]
        public void SearchForTagAndKeywordListsOnlyMatchingArticles()
        {
            var phone = Started();

            // Tapping {f002} from the home page opens ArticleSearchPage, as the next assertion
            // checks.
            phone.Tap("{f002}");
            Assert.IsType<ArticleSearchPage>(phone.CurrentPage);
            // Tapping the 美食 chip narrows the search to tag T3, which is what the expected set
            // filters on.
            phone.Tap("tap 美食");
            // Find returns the element number that the type command needs.
            phone.Do($"type {phone.Find("entry")} 咖啡");
            phone.Tap("搜尋文章");

            // The tag and the keyword combine with AND; the keyword may appear in the subject or
            // in the body.
            var expected = State.PublicArticles().Where(a => a.Tags.Contains("T3") && (a.ArticleSubj + a.ArticleText).Contains("咖啡"));
            Assert.IsType<ArticlesPage>(phone.CurrentPage);
            Assert.Equal(expected.Select(a => a.ArticleSubj), Rows(phone.Screen()));
        }

        [Fact]
        public void EveryMenuRowOpensItsPage()
        {
            var phone = Started(member: true);
            // Every row runs on the same phone, one after another. Each row therefore also checks
            // that the menu still works from the page the previous row left open.
            var rows = new (string[] taps, Type page)[]
            {
                (new[] { "{f03d} 直播中" }, typeof(LiveStreamPage)),
                (new[] { "{f15c} 文章分類", "tap 旅遊美食" }, typeof(ArticlesPage)),
                (new[] { "{f15c} 文章分類", "tap 會員專屬" }, typeof(AppOnlyArticlesPage)),
                (new[] { "{f09e} 訂閱文章" }, typeof(ArticleSubscriptionsPage)),
                (new[] { "{f0f3} 滔客訊息" }, typeof(TalkNotificationsPage)),
                (new[] { "{f086} 線上客服" }, typeof(OnlineMessagePage)),
                (new[] { "{f07a} 行動購物" }, typeof(WebViewPage)),
                (new[] { "{f03a} 購物分類", "tap 居家生活" }, typeof(WebViewPage)),
                (new[] { "{f03a} 購物分類", "tap 會員專屬" }, typeof(AppOnlyTsProdsPage)),
                (new[] { "{f0e3} 線上競標", "tap 所有競標" }, typeof(AuctionsPage)),
                (new[] { "{f0e3} 線上競標", "tap 我的競標" }, typeof(AuctionsPage)),
                (new[] { "{f0e3} 線上競標", "tap 我的追蹤" }, typeof(AuctionsPage)),
                (new[] { "{f0e3} 線上競標", "tap 會員專屬" }, typeof(AppOnlyTsAuctionsPage)),
                (new[] { "{f073} 行事曆" }, typeof(CalendarPage)),
                (new[] { "{f005} 會員專屬", "會員專屬內容" }, typeof(AppOnlyArticlesPage)),
                (new[] { "{f005} 會員專屬", "會員專屬商品" }, typeof(AppOnlyTsProdsPage)),
                (new[] { "{f005} 會員專屬", "會員專屬競標" }, typeof(AppOnlyTsAuctionsPage)),
                (new[] { "{f013} 設定" }, typeof(SettingPage)),
                (new[] { "{f015} 首頁" }, typeof(MainPage)),
            };

            foreach (var (taps, page) in rows)
            {
                phone.Menu(taps);
                // Assert.True with a message naming the tap path and the actual page type, so a
                // failure shows which row broke.
                Assert.True(page == phone.CurrentPage.GetType(), $"{string.Join(" > ", taps)}: {phone.CurrentPage.GetType().Name}");
            }
            // Fails if any History entry contains "crash", even when every page type matched.
            Assert.DoesNotContain("crash", string.Join("\n", phone.History));
        }

        [Fact]
        public void BottomMenuTabsOpenTheirPagesAndHighlightTheirTab()
        {
            var phone = Started();

            // Each tuple gives the tab to tap, the prefix of its label's x:Name, and the page
            // expected. 文章 is expected to land on MainPage.
            foreach (var (tab, item, page) in new[] { ("{f0e3} 競標", "Auction", typeof(AuctionsPage)), ("{f07a} 購物", "Shopping", typeof(WebViewPage)),
                                                      ("{f0f3} 訊息", "Message", typeof(TalkNotificationsPage)), ("{f1ea} 文章", "Article", typeof(MainPage)) })
            {
                phone.Tap(tab);
                Assert.IsType(page, phone.CurrentPage);
                var bottom = Find<BottomMenuUserCtrl>(phone.CurrentPage);
                // Exactly one label, the selected tab's label, may have StatusBarBgColor; every
                // other label must have a different colour.
                foreach (var name in new[] { "Article", "Auction", "Shopping", "Message" })
                    Assert.Equal(name == item, bottom.FindByName<Label>(name + "Label").TextColor == App.AppTheme.StatusBarBgColor);
            }
        }

        [Fact]
        public void MemberOnlyArticlesPageByPageAndOneOpens()
        {
            var phone = Started(member: true);
            var articles = State.AppOnlyArticles().ToList();

            // Menu returns the screen after the last tap, which shows the first page of results.
            string screen = phone.Menu("{f005} 會員專屬", "會員專屬內容");

            // The first load lists 20 rows.
            Assert.Equal(articles.Take(20).Select(a => a.ArticleSubj), Rows(screen));
            // A second screen read lists every member-only article, so by then the next page has
            // been appended. This test needs more than 20 member-only articles.
            Assert.Equal(articles.Select(a => a.ArticleSubj), Rows(phone.Do("screen")));
            // articles[20] is the first row of the appended page, so the tap shows that loaded
            // rows open as well.
            phone.Tap("row " + articles[20].ArticleSubj);
            Assert.Contains(Web($"/App/Article.aspx?ArticleID={articles[20].ArticleID}&", articles[20].ArticleSubj, member: true), phone.Screen());
        }

        [Fact]
        public void MemberOnlyProductCardsOpenProductPage()
        {
            var phone = Started(member: true);

            // Adds twenty app-only products after the phone starts but before the page opens, so
            // the page's first request already sees them. There must be at least 41 in total for
            // the products[40] check.
            State.Products.AddRange(Enumerable.Range(1, 20).Select(i => new Server.Product { EncryptProdID = "P9" + i, ProdName = "加購品" + i, SalePrice = i, MarketPrice = i, AppOnly = true }));
            phone.Menu("{f005} 會員專屬", "會員專屬商品");

            var products = State.AppOnlyProducts().ToList();
            string screen = phone.Screen();
            // The first page ends at index 19, which means 20 cards.
            Assert.Contains(products[19].ProdName, screen);
            Assert.DoesNotContain(products[20].ProdName, screen);
            // Two swipes at the end load the second page, up to index 39.
            screen = phone.SwipeTwiceAtTheEnd();
            Assert.Contains(products[39].ProdName, screen);
            Assert.DoesNotContain(products[40].ProdName, screen);
            screen = phone.Do("scroll");
            foreach (var p in products)
                Assert.Contains($"tap {p.ProdName} ${p.SalePrice:#,##0} ${p.MarketPrice:#,##0}", screen);
            var product = products.Last();
            phone.Tap("tap " + product.ProdName);
            Assert.IsType<WebViewPage>(phone.CurrentPage);
            // A product opens TsProdView by its encrypted ID, with the member token in the URL.
            Assert.Contains(Web($"/TsProdView.aspx?ProdID={product.EncryptProdID}&", product.ProdName, member: true), phone.Screen());
        }

        [Fact]
        public void MemberOnlyAuctionCardsShowStateAndOpenAuction()
        {
            var phone = Started(member: true);
            // Each auction's state label is computed from this one instant: 尚未開始 if BgTime is
            // later, 競標中 if only EndTime is later, and 競標結束 otherwise.
            var now = DateTime.Now;

            phone.Menu("{f005} 會員專屬", "會員專屬競標");

            string screen = phone.Screen();
            foreach (var a in State.Auctions.Where(a => a.AppOnly))
                Assert.Contains($"tap {(a.BgTime > now ? "尚未開始" : a.EndTime > now ? "競標中" : "競標結束")} {a.AuctionName}", screen);
            var auction = State.Auctions.First(a => a.AppOnly);
            // Taps by name alone; the card line starts with the state label, so a "tap {name}"
            // command would not match.
            phone.Tap(auction.AuctionName);
            Assert.IsType<AuctionPage>(phone.CurrentPage);
            Assert.Contains($"label {auction.AuctionName}", phone.Screen());
        }

        [Fact]
        public void CalendarShowsChannelCalendarAndBackGoesBackInWebHistory()
        {
            var phone = Started();

            phone.Menu("{f073} 行事曆");
            string first = Web("/calendar.aspx?", "行事曆");
            Assert.Contains(first, phone.Screen());
            // The web command navigates the WebView inside the same CalendarPage.
            phone.Do("web /calendar.aspx?Month=2020-01");
            Assert.Contains("calendar.aspx?Month=2020-01 200", phone.Screen());
            // Back on CalendarPage steps back in web history, so the page type stays the same and
            // the first URL returns.
            phone.Do("back");

            Assert.IsType<CalendarPage>(phone.CurrentPage);
            Assert.Contains(first, phone.Screen());
        }

        [Fact]
        public void ShoppingPageLeadsToProductAndBackGoesBackInWebHistory()
        {
            var phone = Started();
            var product = State.Products.First(p => !p.AppOnly);

            phone.Menu("{f07a} 行動購物");
            string index = Web("/tsindex.aspx?", "行動購物");
            Assert.Contains(index, phone.Screen());
            // The product page loads inside the shopping WebViewPage, and back then steps back in
            // its history.
            phone.Do("web /TsProdView.aspx?ProdID=" + product.EncryptProdID);
            Assert.Contains($"200 {product.ProdName}", phone.Screen());
            phone.Do("back");

            Assert.IsType<WebViewPage>(phone.CurrentPage);
            Assert.Contains(index, phone.Screen());
        }

        [Fact]
        public void SettingsRefreshThemeAndStatusBarSwitchStopsNotifications()
        {
            // A fresh home directory that the second start reuses, so settings saved by the first
            // run are seen again.
            string home = TestPhone.NewHome();
            var phone = Started(home: home);
            phone.Menu("{f013} 設定");
            // The theme is changed on the server after the page opens, so only 更新 can bring it in;
            // the status bar then shows it in upper case as #AA3355.
            State.Theme["StatusBarBgColor"] = "aa3355";

            phone.Tap("更新");
            Assert.Contains("status bar #AA3355", phone.Screen());
            // The first push arrives while notifications are on.
            phone.Do(string.Format(Push, 5));
            // Toggling the switch that shows "on" turns it off, so the second push must produce
            // nothing.
            phone.Do("toggle " + phone.Find("switch on"));
            phone.Do(string.Format(Push, 6));

            // Single checks that only one notification was shown.
            Assert.Equal("新文章", Assert.Single(phone.Notifications).Title);
            phone = Started(home: home);
            phone.Menu("{f013} 設定");
            // The off state survives a restart with the same home.
            Assert.Contains("switch off", phone.Screen());
        }

        [Fact]
        public void ErrorPageBackHomeReturnsToMainPage()
        {
            var phone = Started();

            // Going offline before the tap makes the article load show the error page.
            phone.Do("offline");
            phone.Tap("tap " + State.PublicArticles().First(a => a.CatID == 3).ArticleSubj);
            Assert.Contains("無法連上網路", phone.Screen());
            // Back online before 回首頁, so the home page can load.
            phone.Do("online");
            phone.Tap("回首頁");

            Assert.IsType<MainPage>(phone.CurrentPage);
        }

        [Fact]
        public void OfflineShoppingTabStaysOnTheErrorPage()
        {
            var phone = Started();

            phone.Do("offline");
            // Tap returns the screen after the tap, which must already show the error text.
            Assert.Contains("無法連上網路", phone.Tap("{f07a} 購物"));
            Assert.IsType<ErrorPage>(phone.CurrentPage);
            Assert.Contains("無法連上網路", phone.Screen());
        }

        [Fact]
        public void ArticleListLoadsNextPageAtTheEndOnlyWhileMoreAndShowsEmptyText()
        {
            var phone = Started();
            // Category 12 must hold between 21 and 39 articles, so the list has exactly two pages.
            var articles = State.PublicArticles().Where(a => a.CatID == 12).Select(a => a.ArticleSubj).ToList();
            Assert.True(articles.Count > 20 && articles.Count < 40);

            Assert.Equal(articles.Take(20), Rows(TapBelow(phone, "旅遊美食", "看更多")));
            // The second read shows all the articles; the third must be identical, so no further
            // page loads or duplicates rows once the list is complete.
            Assert.Equal(articles, Rows(phone.Do("screen")));
            Assert.Equal(articles, Rows(phone.Do("screen")));

            phone.Tap("{f002}");
            // A keyword that matches nothing leaves no rows and shows the empty-list text.
            phone.Do($"type {phone.Find("entry")} 沒有這個字");
            phone.Tap("搜尋文章");
            Assert.Empty(Rows(phone.Screen()));
            Assert.Contains("沒有符合的文章", phone.Screen());
        }

        [Fact]
        public void SearchSendsEveryChosenFilterAndChipsToggle()
        {
            var phone = Started();
            phone.Tap("{f002}");

            phone.Tap("tap 旅遊美食");
            // Tapping 科技新知 twice toggles it back off, so it is not among the expected filters.
            phone.Tap("tap 科技新知");
            phone.Tap("tap 科技新知");
            phone.Tap("tap 親子");
            phone.Tap("tap " + DateTime.Now.Year);
            phone.Tap("tap 阿德小編");
            // Two spaces separate the keywords; the expected set matches either keyword.
            phone.Do($"type {phone.Find("entry")} 露營  景點");
            phone.Tap("搜尋文章");

            // "is var t" binds the subject plus body once, so both keywords are tested against the
            // same string.
            var expected = State.PublicArticles().Where(a => a.CatID == 12 && a.Tags.Contains("T7") && a.PublicTime.Year == DateTime.Now.Year
                && a.EditorID == 21 && (a.ArticleSubj + a.ArticleText is var t) && (t.Contains("露營") || t.Contains("景點"))).Select(a => a.ArticleSubj).ToList();
            // Guards against a pass in which both lists are empty.
            Assert.NotEmpty(expected);
            Assert.Equal(expected, Rows(phone.Screen()));
        }

        [Fact]
        public void MenuSectionsFollowTalkInfoAndAppOnlySumm()
        {
            // These switches and removals must happen before Started, because the menu is built
            // from what the server returns at start.
            State.MenuHasShopping = false;
            State.MenuHasCalendar = false;
            State.Articles.RemoveAll(a => a.AppOnly);
            State.Auctions.RemoveAll(a => a.AppOnly);
            var phone = Started();

            phone.Menu("{f005} 會員專屬");

            string screen = phone.Screen();
            // Shopping, calendar, the member-only articles and auctions, and logout must all be
            // hidden for a guest.
            foreach (var hidden in new[] { "行動購物", "購物分類", "行事曆", "會員專屬內容", "會員專屬競標", "會員登出", "{f07a} 購物" })
                Assert.DoesNotContain(hidden, screen);
            foreach (var shown in new[] { "{f0e3} 線上競標", "會員專屬商品", "{f2f6} 會員登入", "{f0e3} 競標" })
                Assert.Contains(shown, screen);
            // With the app-only products also gone and a member signed in, the whole 會員專屬 row
            // disappears and logout appears.
            State.Products.RemoveAll(p => p.AppOnly);
            phone = Started(member: true);
            phone.Tap("{f0c9}");
            Assert.DoesNotContain("{f005} 會員專屬", phone.Screen());
            Assert.Contains("{f2f5} 會員登出", phone.Screen());
        }

        [Fact]
        public void WebPagesGetAppQueryAndCookiesForGuestAndMember()
        {
            // Runs as a guest and then as a member, each on a newly started phone.
            foreach (bool member in new[] { false, true })
            {
                var phone = Started(member);
                phone.Menu("{f03a} 購物分類", "tap 居家生活");

                // The 居家生活 category opens tsindex with CatID 51.
                Assert.Contains(Web("/tsindex.aspx?CatID=51&", "居家生活", member), phone.Screen());
                // Reads the WebView's cookie container for the tsindex URL; GetCookies returns
                // only the cookies that apply to that URI.
                var cookies = Find<WebView>(phone.CurrentPage).Cookies.GetCookies(new Uri(TestPhone.ServerUrl + "/tsindex.aspx"));
                Assert.Equal("true", cookies["PhoneEmbedded"]?.Value);
                // A guest must have no TalkMember cookie, and the null-conditional operator turns
                // a missing cookie into null.
                Assert.Equal(member ? Token : null, cookies["TalkMember"]?.Value);
            }
        }
    }
}
