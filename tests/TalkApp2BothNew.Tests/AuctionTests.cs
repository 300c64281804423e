/*
 * Exercises the auction pages through a PhoneHost driven by text commands against WithServer's
 * seeded State. It covers the list, paging, search and sort orders, bidding, bid tips, follows,
 * the pay form and orders. Tests start as the seeded member or as a guest with Home and reach
 * pages through Menu. Results are read back from the screen text or from the State lists the stub
 * server fills, such as AuctionBids and AuctionOrders. Cards maps card lines back to State
 * auctions by name so lists can be compared with computed orders. Answered closes the newest alert
 * and returns its text, which Bid builds on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidHost;
using TalkApp2BothNew.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Auction = Server.Auction;

namespace TalkApp2BothNew.Tests
{
    /// <summary>The auctions (J36-J44): the menu's auction rows, the list, search, detail, bids, tips,
    /// follows, the pay form and orders, against stubs/Server's seeded auctions.</summary>
    public class AuctionTests : WithServer
    {
        /// <summary>The app started (signed in as 王小明 unless a guest), its home banner closed.</summary>
        static PhoneHost Home(bool guest = false) => TestPhone.Home(guest ? null : TestPhone.NewHome("Member.dat", TestPhone.Ming));

        /// <summary>Side menu → 線上競標 → the row.</summary>
        static void Menu(PhoneHost phone, string row) => phone.Menu("線上競標", "tap " + row);

        /// <summary>The open alert's title (and message), answered.</summary>
        static string Answered(PhoneHost phone)
        {
            // The newest dialog must be an alert; IsType fails on any other kind.
            var alert = Assert.IsType<AlertArguments>(phone.Dialogs.Last());
            // Presses Cancel when the alert has one, otherwise Accept.
            phone.Do("alert " + (alert.Cancel ?? alert.Accept));
            // A title with a message gives "title / message"; a null or empty message gives the
            // title alone.
            return alert.Title + (string.IsNullOrEmpty(alert.Message) ? "" : " / " + alert.Message);
        }

        /// <summary>Types the amount in the open bid dialog and confirms; the alert it gives.</summary>
        static string Bid(PhoneHost phone, string amount)
        {
            // The amount entry is the element numbered just before the 確定出價 button.
            phone.Do($"type {phone.Find("button 確定出價") - 1} {amount}");
            phone.Tap("確定出價");
            return Answered(phone);
        }

        /// <summary>Signs in as 王小明 on the member site's page the sign-in page shows.</summary>
        static void SignInOnWeb(PhoneHost phone)
        {
            // Reads the AppLoginID from the login URL on the screen; \w+ stops at the next "&".
            // With no match, the ID is an empty string.
            string id = Regex.Match(phone.Screen(), @"Login\.aspx\?AppLoginID=(\w+)").Groups[1].Value;
            // Loads the member site's login URL with that ID and the seeded member's credentials
            // through the web command.
            phone.Do($"web /Member/Login.aspx?AppLoginID={id}&EMail=ming@mail.example&Password=ming1234");
        }

        /// <summary>The auctions of the cards on the screen, in order.</summary>
        List<Auction> Cards(PhoneHost phone) => phone.Screen().Split('\n')
            .Select(l => Regex.Match(l, @"^\d+ tap \S+ (.+) [起結]標："))
            .Where(m => m.Success).Select(m => Find(m.Groups[1].Value)).ToList();

        /// <summary>
        /// Single throws if no auction, or more than one, has the name, so the card names must be
        /// unique in State.
        /// </summary>
        Auction Find(string name) => State.Auctions.Single(a => a.AuctionName == name);

        /// <summary>
        /// The most recent URL the phone sent to an outside browser; Last throws if there is none.
        /// </summary>
        string Browser(PhoneHost phone) => phone.History.Last(e => e.StartsWith("browser "));

        /// <summary>The won auction 551 (王小明 first in PayOrder) opened from 我的競標: its pay form.</summary>
        static PhoneHost PayForm()
        {
            var phone = Home();
            Menu(phone, "我的競標");
            // Auction 551 is the one the member has won, so its page offers the pay image.
            phone.Tap("老件柚木斗櫃");
            phone.Tap("AuctionPayment.png");
            return phone;
        }

        [Fact]
        public void AllAuctionsListOpenOnesInTwoColumnsPageOnScrollAndOpenTheTappedOne()
        {
            var phone = Home();
            Menu(phone, "所有競標");

            var page = Assert.IsType<AuctionsPage>(phone.CurrentPage);
            // The first load shows 20 cards.
            Assert.Equal(20, Cards(phone).Count);
            // The cards sit in 10 Grid rows, and each row uses columns 0 and 2.
            var rows = page.FindByName<StackLayout>("AuctionsStackLayout").Children.OfType<Grid>().ToList();
            Assert.Equal(10, rows.Count);
            Assert.All(rows, r => Assert.Equal(new[] { 0, 2 }, r.Children.Select(Grid.GetColumn)));

            // Scrolling while offline must leave the 20 cards as they are.
            phone.Do("offline");
            phone.Do("scroll");
            Assert.Equal(20, Cards(phone).Count);
            phone.Do("online");
            phone.SwipeTwiceAtTheEnd();
            // State.Answered logs the requests the stub answered. Two GetTsDisplayAuctions entries
            // mean the first load plus exactly one more page.
            Assert.Equal(2, State.Answered.Count(a => a == "GetTsDisplayAuctions"));
            phone.Do("scroll");
            var cards = Cards(phone);
            // Open means not frozen, already started and not yet ended.
            var open = State.Auctions.Where(a => !a.AppOnly && !a.Frozen && a.BgTime <= DateTime.Now && DateTime.Now < a.EndTime).ToList();
            // Every public auction is listed, open auctions first and ordered by EndTime.
            Assert.Equal(State.Auctions.Count(a => !a.AppOnly), cards.Count);
            Assert.Equal(open.OrderBy(a => a.EndTime), cards.Take(open.Count));

            phone.Tap("復古黃銅桌燈");
            Assert.IsType<AuctionPage>(phone.CurrentPage);
            // 復古黃銅桌燈 opens auction 501.
            Assert.Contains("TsAuctionView.aspx?AuctionID=501&", phone.Screen());

            phone.Do("back");
            // With the server stopped, reopening the list must show the empty text instead of the
            // app failing.
            System.Threading.Tasks.Task.Run(() => Server.StopAsync()).GetAwaiter().GetResult();
            Menu(phone, "所有競標");
            Assert.IsType<AuctionsPage>(phone.CurrentPage);
            Assert.Contains("沒有符合的資料", phone.Screen());
        }

        [Fact]
        public void MyBiddingAsksGuestToSignInThenListsTheMembersBidsAndFollows()
        {
            var phone = Home(guest: true);
            Menu(phone, "我的競標");
            // A guest asking for 我的競標 is sent to the login page first.
            Assert.IsType<LoginWebPage>(phone.CurrentPage);

            SignInOnWeb(phone);
            // After the web sign-in, the app goes on to 我的競標 without another menu tap.
            Assert.Contains("label 我的競標", phone.Screen());
            Assert.Contains(Find("實木小圓凳"), Cards(phone));
            Assert.Contains("出價︰1,000", phone.Screen());

            Menu(phone, "我的追蹤");
            // The followed auctions appear in this order: 551 first, then 505.
            Assert.Equal(new[] { 551, 505 }, Cards(phone).Select(a => a.AuctionID));
        }

        [Fact]
        public void SearchWithKeywordAndPriceOrderListsMatchingAuctionsByPrice()
        {
            var phone = Home();
            Menu(phone, "所有競標");
            phone.Tap("{f002}");
            phone.Do($"type {phone.Find("競標活動名稱關鍵字")} 黃銅");
            // Picker index 1 is 底價，低到高, the order that the header label then echoes after the
            // keyword.
            phone.Do($"pick {phone.Find("picker")} 1");
            phone.Tap("搜尋競標");

            Assert.Contains("label 黃銅, 底價，低到高", phone.Screen());
            // The two 黃銅 auctions are ordered by ascending reserve price.
            Assert.Equal(new[] { "黃銅鋼筆", "復古黃銅桌燈" }, Cards(phone).Select(a => a.AuctionName));

            phone.Tap("{f002}");
            phone.Do($"type {phone.Find("競標活動名稱關鍵字")} 沒有這種東西");
            phone.Tap("搜尋競標");
            // A keyword with no matches shows the empty text.
            Assert.Contains("沒有符合的資料", phone.Screen());
        }

        [Fact]
        public void EachSortOrderListsAuctionsInThatOrder()
        {
            // Counts the distinct members who bid on an auction, which is the key for the 熱標商品
            // order.
            Func<Auction, double> bidders = a => State.AuctionBids.Where(b => b.AuctionID == a.AuctionID).Select(b => b.MemberID).Distinct().Count();
            // The entries follow the picker's indices, so pick i selects orders[i].
            var orders = new (string Name, Func<Auction, double> Key, bool Desc)[]
            {
                ("熱標商品", bidders, true), ("底價，低到高", a => a.ReservePrice, false), ("底價，高到低", a => a.ReservePrice, true),
                ("結標時間，早到晚", a => a.EndTime.Ticks, false), ("結標時間，晚到早", a => a.EndTime.Ticks, true),
            };
            var phone = Home();
            Menu(phone, "所有競標");
            for (int i = 0; i < orders.Length; i++)
            {
                phone.Tap("{f002}");
                phone.Do($"pick {phone.Find("picker")} {i}");
                phone.Tap("搜尋競標");

                Assert.Contains("label " + orders[i].Name, phone.Screen());
                var keys = Cards(phone).Select(orders[i].Key).ToList();
                // Only the first page of 20 cards is checked.
                Assert.Equal(20, keys.Count);
                // The keys must already be sorted in the stated direction.
                Assert.Equal(orders[i].Desc ? keys.OrderByDescending(k => k) : keys.OrderBy(k => k), keys);
                // Unequal keys keep the order check from passing on a list where every key is the
                // same.
                Assert.NotEqual(keys.Min(), keys.Max());
            }
        }

        [Fact]
        public void AuctionPageShowsMyBidTipAndBidPayOrWaitButtonsAsTheStateSays()
        {
            var phone = Home();
            Menu(phone, "我的競標");

            phone.Tap("實木小圓凳");
            string screen = phone.Screen();
            // The member's earlier bid of 1,000 is shown, along with the tip and bid-again images.
            Assert.Contains("label 1,000", screen);
            Assert.Contains("AuctionBidTip.png", screen);
            Assert.Contains("AuctionBidAgain.png", screen);
            phone.Do("back");

            phone.Tap("復刻版收音機");
            Assert.Contains("AuctionUnPayment.png", phone.Screen());
            // The "AuctionBid" substring covers every bid image, so none of them may show on this
            // auction.
            Assert.DoesNotContain("AuctionBid", phone.Screen());
            phone.Do("back");

            phone.Tap("老件柚木斗櫃");
            Assert.Contains("AuctionPayment.png", phone.Screen());
        }

        [Fact]
        public void BidChecksTheAmountThenBidsAndShowsItAsMyLastBid()
        {
            var phone = Home();
            Menu(phone, "所有競標");
            phone.Tap("復古黃銅桌燈");
            phone.Tap("image AuctionBid.png");

            // An empty amount and a non-numeric amount are both refused with the same alert.
            Assert.Equal("請輸入正確的出價金額！", Bid(phone, ""));
            Assert.Equal("請輸入正確的出價金額！", Bid(phone, "abc"));
            Assert.Equal("出價成功！", Bid(phone, "2000"));
            Assert.Contains("label 2,000", phone.Screen());
            // M7X2K9 is the signed-in member's ID in the stub data.
            Assert.Contains(State.AuctionBids, b => b.AuctionID == 501 && b.MemberID == "M7X2K9" && b.BidPrice == 2000);

            phone.Tap("AuctionBidAgain.png");
            // An amount equal to the last bid is refused, and the message quotes that bid as
            // 2,000.
            Assert.Equal("本次出價金額必須大於上次出價金額2,000！", Bid(phone, "2000"));
            // The refused bid leaves only the single earlier bid on auction 501.
            Assert.Single(State.AuctionBids, b => b.AuctionID == 501);

            phone.Do("back");
            Menu(phone, "我的競標");
            // The newly bid auction heads 我的競標.
            Assert.Equal(Find("復古黃銅桌燈"), Cards(phone)[0]);
            Assert.Contains("出價︰2,000", phone.Screen());
        }

        [Fact]
        public void GuestsBidLeadsToSignInAndBackToTheAuction()
        {
            var phone = Home(guest: true);
            Menu(phone, "所有競標");
            phone.Tap("手工皂禮盒");
            phone.Tap("image AuctionBid.png");
            Assert.IsType<LoginWebPage>(phone.CurrentPage);

            SignInOnWeb(phone);
            // After the web sign-in, the app returns to the auction the guest tried to bid on,
            // auction 516.
            Assert.IsType<AuctionPage>(phone.CurrentPage);
            Assert.Contains("AuctionID=516&", phone.Screen());
            phone.Tap("image AuctionBid.png");
            Assert.Equal("出價成功！", Bid(phone, "400"));
        }

        [Fact]
        public void ServerRefusesBidBeforeStartAfterEndAndOnFrozenAuction()
        {
            var phone = Home();
            Menu(phone, "所有競標");
            phone.Tap("復古黃銅桌燈");
            phone.Tap("image AuctionBid.png");
            var a = Find("復古黃銅桌燈");
            // Keeps the original times so each case can restore the field that the previous case
            // changed.
            var (bg, end) = (a.BgTime, a.EndTime);

            // The bid dialog stays open after each refusal, so Bid is called three times without
            // reopening it.
            a.BgTime = DateTime.Now.AddMinutes(5);
            Assert.Equal("競標尚未開始，無法出價！", Bid(phone, "2000"));
            (a.BgTime, a.EndTime) = (bg, DateTime.Now.AddSeconds(-1));
            Assert.Equal("競標已經結束，無法出價！", Bid(phone, "2000"));
            (a.EndTime, a.Frozen) = (end, true);
            Assert.Equal("此競標活動已被凍結，無法出價！", Bid(phone, "2000"));
            // None of the three refused bids was stored.
            Assert.DoesNotContain(State.AuctionBids, b => b.AuctionID == 501);
        }

        [Fact]
        public void TipTellsTheRankAtMostThreeTimesAndNotInTheLastTenMinutes()
        {
            var phone = Home();
            Menu(phone, "我的競標");
            phone.Tap("實木小圓凳");

            for (int i = 1; i <= 3; i++)
            {
                phone.Tap("AuctionBidTip.png");
                // Reports 3 bidders and a bid of 1,000 ranked 2nd, the same on each of the three
                // taps.
                Assert.StartsWith("您的出價提示 / 目前共有 3 人出價，您的出價 1,000 元排名第 2 名。", Answered(phone));
            }
            // After the third tip, the tip image is gone.
            Assert.DoesNotContain("AuctionBidTip.png", phone.Screen());

            phone.Do("back");
            Menu(phone, "所有競標");
            phone.Tap("復古黃銅桌燈");
            phone.Tap("image AuctionBid.png");
            Bid(phone, "2000");
            // Moving EndTime to 9 minutes away puts the auction inside the last ten minutes.
            Find("復古黃銅桌燈").EndTime = DateTime.Now.AddMinutes(9);
            phone.Tap("AuctionBidTip.png");
            Assert.Equal("無法取得提示 / 結標前 10 分鐘起不提供出價提示！", Answered(phone));
            // A refused tip also hides the tip image.
            Assert.DoesNotContain("AuctionBidTip.png", phone.Screen());
        }

        [Fact]
        public void HeartFollowsAndUnfollowsAndMyFavoritesFollowsSuit()
        {
            var phone = Home();
            Menu(phone, "所有競標");
            phone.Tap("復古黃銅桌燈");
            // Tapping {f004} toggles the follow and confirms it with an alert.
            phone.Tap("{f004}");
            Assert.Equal("已加入追蹤", Answered(phone));
            phone.Do("back");
            Menu(phone, "我的追蹤");
            // The newly followed auction heads 我的追蹤.
            Assert.Equal(Find("復古黃銅桌燈"), Cards(phone)[0]);

            phone.Tap("復古黃銅桌燈");
            phone.Tap("{f004}");
            Assert.Equal("已移除追蹤", Answered(phone));
            phone.Do("back");
            Menu(phone, "我的追蹤");
            Assert.DoesNotContain(Find("復古黃銅桌燈"), Cards(phone));
        }

        [Fact]
        public void PayFormRefusesBadEmailThenOrdersAndOpensCardPaymentInBrowser()
        {
            var phone = PayForm();
            string screen = phone.Screen();
            Assert.IsType<AuctionPayPage>(phone.CurrentPage);
            // The item price of 8,800 plus 600 gives the total of 9,400.
            foreach (var shown in new[] { "label 8,800", "label 600", "label 9,400", "entry 王小明", "editor 台北市大安區和平東路一段 10 號" })
                Assert.Contains(shown, screen);

            // Keeps the email entry's element number so it can be retyped later.
            int email = phone.Find("entry ming@mail.example");
            // An address with no full domain is refused, and no order is created.
            phone.Do($"type {email} ming@mail");
            phone.Tap("確認結帳");
            Assert.Equal("請輸入正確的購買人 EMail！", Answered(phone));
            Assert.Empty(State.AuctionOrders);

            phone.Do($"type {email} ming@mail.example");
            phone.Tap("確認結帳");
            var order = Assert.Single(State.AuctionOrders);
            // The order stores the default Credit Card payment and the 9,400 total.
            Assert.Equal((551, "Credit Card", 9400), (order.AuctionID, order.PaymentMethod, order.Total));
            Assert.IsType<AuctionPage>(phone.CurrentPage);
            // Card payment opens the authorize page with the encrypted order ID in the outside
            // browser, and the app returns to the auction page.
            Assert.StartsWith($"browser {TestPhone.ServerUrl}/TsCreditCardAuthorizePage.aspx?OID={order.EncryptedOrderID}&", Browser(phone));
            Assert.Contains("AuctionOrder.png", phone.Screen());
        }

        [Fact]
        public void PayFormChecksAddressAgainstCityAndDistrictAndOtherPaymentOpensOrderDetail()
        {
            var phone = PayForm();
            // After this district pick, confirming is refused because the address is incomplete.
            phone.Do($"pick {phone.Find("picker : 中正區")} 0");
            phone.Tap("確認結帳");
            Assert.Equal("請輸入完整聯絡地址！", Answered(phone));

            int addr = phone.Find("editor ");
            phone.Do($"type {addr} 新北市板橋區文化路一段 20 號");
            phone.Tap("確認結帳");
            // An address in another city and district is refused, and still no order exists.
            Assert.Equal("完整聯絡地址的縣市行政區應與選取的相同！", Answered(phone));
            Assert.Empty(State.AuctionOrders);

            phone.Do($"type {addr} 台北市中正區重慶南路一段 1 號");
            // Invoice index 1 requires a title; switching back to index 0 lets the form pass.
            phone.Do($"pick {phone.Find("picker : 二聯式")} 1");
            phone.Tap("確認結帳");
            Assert.Equal("三聯式發票請輸入發票抬頭！", Answered(phone));
            phone.Do($"pick {phone.Find("picker : 二聯式")} 0");
            // Payment index 1 is ATM, which opens the order-detail page rather than the card page.
            phone.Do($"pick {phone.Find("picker : 信用卡")} 1");
            phone.Tap("確認結帳");
            var order = Assert.Single(State.AuctionOrders);
            // The accepted address saves zip ID 1.
            Assert.Equal(("ATM", 1), (order.PaymentMethod, order.BuyerAddrZipID));
            Assert.StartsWith($"browser {TestPhone.ServerUrl}/TsOrderDetail.aspx?OID={order.EncryptedOrderID}&", Browser(phone));
        }

        [Fact]
        public void PayButtonSendsMemberBackWhenTheFormStatusIsNotNormal()
        {
            var phone = Home();
            Menu(phone, "我的競標");
            phone.Tap("老件柚木斗櫃");
            // Freezing happens after the page is shown, so the pay image is still there to tap and
            // the refusal comes from the server.
            Find("老件柚木斗櫃").Frozen = true;

            phone.Tap("AuctionPayment.png");
            Assert.Equal("此競標活動已被凍結，無法付款！", Answered(phone));
            Assert.IsType<AuctionPage>(phone.CurrentPage);
            // After the refusal, the page stays on the auction and drops the pay image.
            Assert.DoesNotContain("AuctionPayment.png", phone.Screen());
        }

        [Fact]
        public void OrderButtonOpensTheOrderPageInBrowser()
        {
            // A stored order for auction 551 and this member makes the page show the order image.
            State.AuctionOrders.Add(new Server.AuctionOrder { EncryptedOrderID = "TOTEST", AuctionID = 551, MemberID = "M7X2K9", PaymentMethod = "ATM" });
            var phone = Home();
            Menu(phone, "我的競標");
            phone.Tap("老件柚木斗櫃");

            phone.Tap("AuctionOrder.png");
            // The order page opens in the outside browser with the order ID and Action=2.
            Assert.StartsWith($"browser {TestPhone.ServerUrl}/TsMemberOrder.aspx?OID=TOTEST&Action=2&", Browser(phone));
        }
    }
}
