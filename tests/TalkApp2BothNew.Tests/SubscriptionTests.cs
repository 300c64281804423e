/*
 * Drives article subscriptions through the menu's 訂閱文章 row against the server's State, signed in
 * as 王小明 unless a test passes another member file. J32 to J35 each follow one job from the list
 * through detail, delete and add. The remaining tests check the rules behind them: guest sign-in,
 * required fields, keyword splitting, paging, the see-more search and ownership. Rows reads the
 * list from the screen dump and compares it with State.ArticleSubscribes, which tests also change
 * directly.
 */
using System;
using System.Linq;
using AndroidHost;
using Server;
using TalkApp2BothNew.Pages;
using Xunit;

namespace TalkApp2BothNew.Tests
{
    /// <summary>Article subscriptions (J32-J35) through the menu's 訂閱文章 row against stubs/Server,
    /// signed in as the seeded member 王小明 (subscription 1 理財與省錢: tags 理財/投資/省錢).</summary>
    public class SubscriptionTests : WithServer
    {

        /// <summary>
        /// Looked up again on every use, so tests see changes the app made; Single throws once
        /// subscription 1 is gone.
        /// </summary>
        ArticleSubscribe Mings => State.ArticleSubscribes.Single(s => s.SubscribeID == 1);

        /// <summary>Starts the app, closes the home banner, then taps the menu's subscriptions row.</summary>
        static PhoneHost Subscriptions(string member = TestPhone.Ming)
        {
            // A null member starts with no Member.dat at all, as a guest.
            var phone = TestPhone.Home(member == null ? null : TestPhone.NewHome("Member.dat", member));
            phone.Menu("訂閱文章");
            return phone;
        }

        static string[] Rows(PhoneHost phone) => Rows(phone.Screen());

        /// <summary>
        /// Keeps the text after " row ", five characters: "3 row a | b" gives "a | b". The fields
        /// are icon, new-article count, "最新文章", title, description and date.
        /// </summary>
        static string[] Rows(string screen) =>
            screen.Split('\n').Where(l => l.Contains(" row ")).Select(l => l.Substring(l.IndexOf(" row ") + 5)).ToArray();

        // One a job.

        [Fact]
        public void J32_ListShowsMembersSubscriptionAndOpensIt()
        {
            var phone = Subscriptions();

            Assert.IsType<ArticleSubscriptionsPage>(phone.CurrentPage);
            // The row shows 6 new articles and the subscription's CheckBgTime date as yyyy/MM/dd.
            Assert.Equal("{f51b} | 6 | 最新文章 | 理財與省錢 | 理財,投資,省錢 | " + Mings.CheckBgTime.ToString("yyyy/MM/dd"), Assert.Single(Rows(phone)));
            phone.Tap("理財與省錢");
            Assert.IsType<ArticleSubscriptionPage>(phone.CurrentPage);
        }

        [Fact]
        public void J33_SubscriptionShowsNewArticlesMarksThemViewedAndOpensOne()
        {
            var phone = Subscriptions();
            phone.Tap("理財與省錢");

            string screen = phone.Screen();
            Assert.Contains("label 6\n", screen);
            // Five article cards are shown even though the count is 6, with a see-more button for
            // the rest.
            Assert.Equal(5, screen.Split('\n').Count(l => l.Contains(" tap ") && l.Contains("{f007}")));
            Assert.Contains("button 看更多文章", screen);
            // Viewing moves CheckBgTime past the start, so these articles stop counting as new.
            Assert.True(Mings.CheckBgTime > State.Start);
            Assert.Equal(0, App.MemberInfo.FindArticleCntSum); // the menu's count, refreshed after ArticleSubscribeViewed

            phone.Tap("利率決策前瞻");
            Assert.IsType<ArticlePage>(phone.CurrentPage);
            phone.Do("back");
            phone.Do("back");
            // Two backs return to the list, which now shows a count of 0.
            Assert.StartsWith("{f51b} | 0 | 最新文章 | 理財與省錢", Assert.Single(Rows(phone)));

            phone.Tap("理財與省錢");
            // Reopening finds no unviewed articles.
            Assert.Contains("無未檢視新文章", phone.Screen());
        }

        [Fact]
        public void J34_TrashDeletesSubscriptionAndListIsEmpty()
        {
            var phone = Subscriptions();
            phone.Tap("理財與省錢");

            // The trash icon on the detail page deletes the subscription.
            phone.Tap("{f2ed}");
            Assert.Contains("alert 刪除成功", phone.Screen());
            phone.Do("alert 我知道了");

            Assert.IsType<ArticleSubscriptionsPage>(phone.CurrentPage);
            Assert.Contains("沒有任何訂閱記錄", phone.Screen());
            Assert.DoesNotContain(State.ArticleSubscribes, s => s.MemberID == "M7X2K9");
        }

        [Fact]
        public void J35_AddWithTitleCategoryAndKeywordIsListedAndFindsNewArticles()
        {
            var phone = Subscriptions();
            phone.Tap("新增訂閱");
            Assert.IsType<ArticleSubscriptionAddPage>(phone.CurrentPage);

            // Fields are located by their placeholder text.
            phone.Do($"type {phone.Find("請輸入訂閱標題")} 3C新知");
            phone.Tap("科技新知");
            phone.Do($"type {phone.Find("多個關鍵字")} 耳機");
            phone.Tap("button 新增訂閱");
            Assert.Contains("alert 新增成功", phone.Screen());
            phone.Do("alert 我知道了");

            Assert.IsType<ArticleSubscriptionsPage>(phone.CurrentPage);
            // The new subscription lists first with count 0, and its description is the chosen
            // category then the keyword.
            Assert.StartsWith("{f51b} | 0 | 最新文章 | 3C新知 | 科技新知,耳機", Rows(phone)[0]);
            var added = State.ArticleSubscribes.Single(s => s.SubscribeTitle == "3C新知");
            // Category 15 is stored for the 科技新知 chip.
            Assert.Equal("M7X2K9 15 耳機", $"{added.MemberID} {string.Join(",", added.Cats)} {string.Join(",", added.Keywords)}");

            // Article 1016 (科技新知, 耳機) goes public after the subscription was made.
            State.Articles.Single(a => a.ArticleID == 1016).PublicTime = DateTime.Now;
            // Reopening finds an article published after the subscription was made.
            phone.Tap("3C新知");
            Assert.Contains("新品開箱：本週話題耳機", phone.Screen());
        }

        // The rules the jobs rest on.

        [Fact]
        public void GuestIsSentToSignInAndMemberWithoutSubscriptionsSeesNone()
        {
            // A guest is sent to LoginWebPage instead of the list.
            Assert.IsType<LoginWebPage>(Subscriptions(null).CurrentPage);

            State.ArticleSubscribes.Clear();
            var phone = Subscriptions();
            Assert.Contains("沒有任何訂閱記錄", phone.Screen());
            Assert.Empty(Rows(phone));
        }

        [Fact]
        public void AddPageRefusesMissingTitleOrCondition()
        {
            var phone = Subscriptions();
            phone.Tap("新增訂閱");
            int title = phone.Find("請輸入訂閱標題");

            // Taps add, expects the missing-data alert, then dismisses it.
            void Refused()
            {
                phone.Tap("button 新增訂閱");
                Assert.Contains("alert 資料未填寫或選取 / 未填寫訂閱標題或未選取任何搜尋條件。", phone.Screen());
                phone.Do("alert 我知道了");
            }

            // No title and no condition.
            Refused();
            phone.Tap("財經新聞");
            // A category but no title; the second tap below clears the category again.
            Refused();
            phone.Tap("財經新聞");
            phone.Do($"type {title} 理財");
            // A title but no condition.
            Refused();
            phone.Tap("label 全部");
            // Choosing 全部 does not count as a condition either.
            Refused();

            Assert.IsType<ArticleSubscriptionAddPage>(phone.CurrentPage);
            // Nothing was added to the two seeded subscriptions.
            Assert.Equal(2, State.ArticleSubscribes.Count);
        }

        [Fact]
        public void KeywordsSplitOnSpacesAfterChosenChipsInDescription()
        {
            var phone = Subscriptions();
            phone.Tap("新增訂閱");
            phone.Do($"type {phone.Find("請輸入訂閱標題")} 手機");
            phone.Tap("科技新知");
            phone.Tap("label 手機");
            int keywords = phone.Find("多個關鍵字");
            // Leading, trailing and repeated spaces are dropped, giving 耳機 and 開箱.
            phone.Do($"type {keywords}   耳機   開箱 ");
            phone.Tap("button 新增訂閱");
            phone.Do("alert 我知道了");

            var added = State.ArticleSubscribes.Single(s => s.SubscribeTitle == "手機");
            Assert.Equal(new[] { "耳機", "開箱" }, added.Keywords);
            // The description lists the chosen chips in tap order, then the keywords; the 手機 chip
            // is stored as tag T5.
            Assert.Equal("科技新知,手機,耳機,開箱 15 T5", $"{added.SubscribeDesc} {string.Join(",", added.Cats)} {string.Join(",", added.Tags)}");
        }

        [Fact]
        public void ListLoadsNextTwentyWhenLastRowShows()
        {
            // Each CreateTime is one step later than the last, so the newest 訂閱24 lists first.
            for (int i = 1; i <= 24; i++)
                State.ArticleSubscribes.Add(new ArticleSubscribe { SubscribeID = 100 + i, MemberID = "M7X2K9", SubscribeTitle = "訂閱" + i, SubscribeDesc = "理財", Tags = { "T1" }, CreateTime = State.At(i), CheckBgTime = State.At(i) });

            var phone = TestPhone.Home(TestPhone.NewHome("Member.dat", TestPhone.Ming));
            // The first load shows 20 of the 25 subscriptions.
            Assert.Equal(20, Rows(phone.Menu("訂閱文章")).Length);

            // Each "screen" command lets the last row show; the second one checks that nothing
            // further loads.
            phone.Do("screen");
            phone.Do("screen");
            var titles = Rows(phone).Select(r => r.Split(" | ")[3]);
            Assert.Equal(Enumerable.Range(1, 24).Reverse().Select(i => "訂閱" + i).Append("理財與省錢"), titles);
        }

        [Fact]
        public void SeeMoreArticlesSearchesSubscriptionsFiltersWithinItsTimeRange()
        {
            // Only 帳戶 articles of 財經新聞, tag 理財, by 阿德小編, published after CheckBgTime match.
            State.ArticleSubscribes.Add(new ArticleSubscribe
            {
                SubscribeID = 9, MemberID = "M7X2K9", SubscribeTitle = "帳戶", SubscribeDesc = "財經新聞,理財,阿德小編,帳戶",
                Cats = { 3 }, Tags = { "T1" }, Editors = { 21 }, Keywords = { "帳戶" }, CreateTime = State.At(1), CheckBgTime = State.At(-60),
            });
            // Adds a public article to State, with PublicTime offset by the given minutes through
            // State.At.
            Article Add(int id, int cat, string tag, int editor, string subj, double min)
            {
                var a = new Article { ArticleID = id, CatID = cat, Tags = { tag }, EditorID = editor, ArticleSubj = subj, ArticleText = "", Pic = "a1001.png", PublicTime = State.At(min) };
                State.Articles.Add(a);
                return a;
            }
            // Six matching articles are published at -49 to -44 minutes, all after CheckBgTime at
            // -60.
            for (int i = 1; i <= 6; i++)
                Add(9000 + i, 3, "T1", 21, "帳戶" + i, -50 + i);
            // Each of these differs from a match in exactly one condition: category, tag, editor,
            // keyword, or publication before CheckBgTime.
            Add(9011, 7, "T1", 21, "帳戶 其他分類", -30);
            Add(9012, 3, "T2", 21, "帳戶 其他標籤", -30);
            Add(9013, 3, "T1", 22, "帳戶 其他編輯", -30);
            Add(9014, 3, "T1", 21, "沒有關鍵字", -30);
            Add(9015, 3, "T1", 21, "帳戶 檢查之前", -70);

            var phone = Subscriptions();
            // The new subscription's row shows 6, one for each match.
            phone.Tap("row {f51b} | 6 | 最新文章 | 帳戶");
            // Published after the subscription was opened, so it falls outside the search's time
            // range.
            Add(9016, 3, "T1", 21, "帳戶 開啟之後", 0).PublicTime = DateTime.Now;
            phone.Tap("看更多文章");

            Assert.IsType<ArticlesPage>(phone.CurrentPage);
            Assert.Contains("label 帳戶\n", phone.Screen());
            // Only the six matches appear, newest first.
            Assert.Equal(Enumerable.Range(1, 6).Reverse().Select(i => "帳戶" + i), Rows(phone).Select(r => r.Split(" | ")[0]));
        }

        [Fact]
        public void AnotherMembersSubscriptionIsNotListedNorDeleted()
        {
            var phone = Subscriptions();
            // The other member's 旅遊小吃 subscription is not listed.
            Assert.DoesNotContain("旅遊小吃", phone.Screen());
            phone.Tap("理財與省錢");

            // The owner is changed after the page is open, so the delete request is refused with
            // not found.
            Mings.MemberID = "M4Q8R1";
            phone.Tap("{f2ed}");

            Assert.Contains("alert 刪除失敗 / 查無此訂閱記錄！", phone.Screen());
            phone.Do("alert 我知道了");
            // The page stays put, and both subscriptions remain in State.
            Assert.IsType<ArticleSubscriptionPage>(phone.CurrentPage);
            Assert.Equal(2, State.ArticleSubscribes.Count);
        }
    }
}
