// Stands in for the app's backend: the auctions (lists, detail file, bids, tips, follows, the winner's pay form and order, member-only auctions, counters).
// After EndTime the bidders are ranked by their last bid (highest first, earlier first on a tie) into PayOrder 1, 2, ...;
// PayOrder k may pay from EndTime + (k-1)·PaymentWaitingMins to EndTime + k·PaymentWaitingMins, so the turn moves on by itself
// while nobody orders; an order ends the turns (the auction is sold).
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server;

public partial class State
{
    public List<Auction> Auctions { get; set; } = new();
    public List<AuctionBid> AuctionBids { get; set; } = new();
    public List<AuctionTip> AuctionTips { get; } = new();
    public List<AuctionFavorite> AuctionFavorites { get; set; } = new();
    public List<AuctionOrder> AuctionOrders { get; } = new();
}

public class Auction
{
    public int AuctionID { get; set; }
    public string AuctionName { get; set; }
    public string AuctionIntro { get; set; }
    public int ReservePrice { get; set; }
    public int Freight { get; set; }
    public short PaymentWaitingMins { get; set; } = 1440;
    public bool Frozen { get; set; }
    /// <summary>Member-only: listed only in AppOnlyTsAuctions_195_{page}.json, not in GetTsDisplayAuctions.</summary>
    public bool AppOnly { get; set; }
    public double BgMin { get; set; }
    public double EndMin { get; set; }
    public DateTime BgTime { get; set; }
    public DateTime EndTime { get; set; }
    public string Pic => $"auction{AuctionID}.png";
    public string Desc => $"<p>{System.Net.WebUtility.HtmlEncode(AuctionIntro)}</p><p>底價 {ReservePrice:#,##0} 元，運費 {Freight:#,##0} 元。</p>";
}

public class AuctionBid
{
    public int BidID { get; set; }
    public int AuctionID { get; set; }
    public string MemberID { get; set; }
    public int BidPrice { get; set; }
    public double Min { get; set; }
    public DateTime BidTime { get; set; }
}

public class AuctionTip
{
    public byte TipID { get; set; }
    public int AuctionID { get; set; }
    public string MemberID { get; set; }
    public int BidID { get; set; }
    public int BidMemberCnt { get; set; }
    public int BidPosition { get; set; }
    public DateTime TipTime { get; set; }
}

public class AuctionFavorite { public int AuctionID { get; set; } public string MemberID { get; set; } }

public class AuctionOrder
{
    public string EncryptedOrderID { get; set; }
    public int AuctionID { get; set; }
    public string MemberID { get; set; }
    public string PaymentMethod { get; set; }
    public string BuyerName { get; set; }
    public string BuyerSex { get; set; }
    public string BuyerEMail { get; set; }
    public string BuyerPhone { get; set; }
    public int BuyerAddrZipID { get; set; }
    public string BuyerAddr { get; set; }
    public int InvoiceKind { get; set; }
    public string InvoiceTitle { get; set; }
    public string InvoiceVatNumber { get; set; }
    public int Price { get; set; }
    public int Freight { get; set; }
    public int Total { get; set; }
    public DateTime PayEndTime { get; set; }
    public DateTime CreateTime { get; set; }
}

/// <summary>The app's TsAuctionLabelType (Enums/SystemEnum.cs); the label's Text is the name.</summary>
public enum AuctionLabel { 尚未開始 = 0, 競標中, 競標結束, 競標售出, 流標, 順位等待, 待繳款, 已得標, 落選競標, 錯過競標, 被凍結, 無人付款 }

/// <summary>One bidder's place after the end: PayOrder and pay window.</summary>
public record AuctionBidder(string MemberID, int PayOrder, int LastBidPrice, DateTime LastBidTime, int BidID, DateTime PayBgTime, DateTime PayEndTime);

/// <summary>An auction's state now: Status (NotStarted, Bidding, Frozen, ExpiredAndPaying, Sold, NoBid, NoPayment), the ranked bidders,
/// Turn (the PayOrder whose window holds now, after the end) and the order.</summary>
public sealed class AuctionStanding
{
    public Auction A { get; init; }
    public string Status { get; init; }
    public List<AuctionBidder> Bidders { get; init; }
    public int Turn { get; init; }
    public AuctionOrder Order { get; init; }
    public bool Ended => Status is "ExpiredAndPaying" or "Sold" or "NoBid" or "NoPayment";
    public int? CurrentPayOrder => Status == "ExpiredAndPaying" ? Turn : Status == "Sold" ? Bidder(Order.MemberID)?.PayOrder : null;
    public AuctionBidder Bidder(string memberID) => Bidders.FirstOrDefault(b => b.MemberID == memberID);

    public AuctionLabel Label(string memberID)
    {
        var me = Bidder(memberID);
        return Status switch
        {
            "Frozen" => AuctionLabel.被凍結,
            "NotStarted" => AuctionLabel.尚未開始,
            "Bidding" => AuctionLabel.競標中,
            "NoBid" => AuctionLabel.流標,
            "Sold" => me == null ? AuctionLabel.競標售出 : Order.MemberID == memberID ? AuctionLabel.已得標 : AuctionLabel.落選競標,
            "ExpiredAndPaying" => me == null ? AuctionLabel.競標結束 : me.PayOrder == Turn ? AuctionLabel.待繳款 : me.PayOrder > Turn ? AuctionLabel.順位等待 : AuctionLabel.錯過競標,
            _ => me == null ? AuctionLabel.無人付款 : AuctionLabel.錯過競標,
        };
    }
}

public sealed class AuctionArea : IArea
{
    static readonly Dictionary<AuctionLabel, (string Text, string Bg)> Colours = new()
    {
        [AuctionLabel.尚未開始] = ("76838f", "e4eaec"), [AuctionLabel.競標中] = ("ffffff", "e02727"), [AuctionLabel.競標結束] = ("ffffff", "b4289e"),
        [AuctionLabel.競標售出] = ("ffffff", "6d8a9c"), [AuctionLabel.流標] = ("ffffff", "a1a1a1"), [AuctionLabel.順位等待] = ("ffffff", "f0a04b"),
        [AuctionLabel.待繳款] = ("ffffff", "e8554e"), [AuctionLabel.已得標] = ("ffffff", "2e7d6b"), [AuctionLabel.落選競標] = ("ffffff", "8e8e8e"),
        [AuctionLabel.錯過競標] = ("ffffff", "8e6cc9"), [AuctionLabel.被凍結] = ("ffffff", "3a4a5a"), [AuctionLabel.無人付款] = ("ffffff", "a1a1a1"),
    };

    /// <summary>PaymentMethod codes and names; the app treats the code "Credit Card" as the card payment.</summary>
    public static readonly (string Code, string Name)[] PaymentMethods = { ("Credit Card", "信用卡"), ("ATM", "ATM 轉帳"), ("CVS", "超商代碼繳費") };

    public void Seed(State s, JsonElement root)
    {
        var sec = root.Find("Auctions").Value;
        s.Auctions = sec.Read<List<Auction>>("Auctions") ?? new();
        s.AuctionBids = sec.Read<List<AuctionBid>>("Bids") ?? new();
        s.AuctionFavorites = sec.Read<List<AuctionFavorite>>("Favorites") ?? new();
        foreach (var a in s.Auctions) (a.BgTime, a.EndTime) = (s.At(a.BgMin), s.At(a.EndMin));
        int id = 0;
        foreach (var b in s.AuctionBids) (b.BidID, b.BidTime) = (++id, s.At(b.Min));
    }

    // ---------- state ----------

    public static Auction Find(State s, int auctionID) => s.Auctions.FirstOrDefault(a => a.AuctionID == auctionID);

    public static AuctionStanding Stand(State s, Auction a, DateTime now)
    {
        var w = a.PaymentWaitingMins;
        var bidders = s.AuctionBids.Where(b => b.AuctionID == a.AuctionID).GroupBy(b => b.MemberID)
            .Select(g => g.OrderBy(b => b.BidTime).ThenBy(b => b.BidID).Last())
            .OrderByDescending(b => b.BidPrice).ThenBy(b => b.BidTime)
            .Select((b, i) => new AuctionBidder(b.MemberID, i + 1, b.BidPrice, b.BidTime, b.BidID, a.EndTime.AddMinutes(w * i), a.EndTime.AddMinutes(w * (i + 1))))
            .ToList();
        var order = s.AuctionOrders.FirstOrDefault(o => o.AuctionID == a.AuctionID);
        int turn = now < a.EndTime ? 0 : (int)((now - a.EndTime).TotalMinutes / w) + 1;
        string status = a.Frozen ? "Frozen" : now < a.BgTime ? "NotStarted" : now < a.EndTime ? "Bidding"
            : order != null ? "Sold" : bidders.Count == 0 ? "NoBid" : turn <= bidders.Count ? "ExpiredAndPaying" : "NoPayment";
        return new AuctionStanding { A = a, Status = status, Bidders = bidders, Turn = turn, Order = order };
    }

    /// <summary>The member's number (the int the app's MemberID / BuyMemberID fields hold): the position in the member list.</summary>
    static int? MemberNo(State s, string memberID)
    {
        int i = string.IsNullOrEmpty(memberID) ? -1 : s.Members.FindIndex(m => m.MemberID == memberID);
        return i < 0 ? null : i + 1;
    }

    static object Label(AuctionLabel t) => new { LabelType = (int)t, TextColorRGB = Colours[t].Text, BgColorRGB = Colours[t].Bg, Text = t.ToString() };

    static bool Matches(Auction a, string keyword) =>
        string.IsNullOrWhiteSpace(keyword) || keyword.Split(new[] { ' ', ',', '，', '　' }, StringSplitOptions.RemoveEmptyEntries)
            .All(k => a.AuctionName.Contains(k, StringComparison.OrdinalIgnoreCase) || (a.AuctionIntro ?? "").Contains(k, StringComparison.OrdinalIgnoreCase));

    /// <summary>The default order: open ones first (ending soonest first), then not started (starting soonest), frozen, then ended (latest first).</summary>
    static IEnumerable<Auction> DefaultOrder(IEnumerable<Auction> list, DateTime at) => list
        .Select(a => (a, g: a.Frozen ? 2 : at < a.BgTime ? 1 : at < a.EndTime ? 0 : 3))
        .OrderBy(x => x.g).ThenBy(x => x.g == 1 ? x.a.BgTime.Ticks : x.g == 3 ? -x.a.EndTime.Ticks : x.a.EndTime.Ticks).ThenBy(x => x.a.AuctionID)
        .Select(x => x.a);

    static object ListItem(State s, Auction a, string memberID, string origin, DateTime viewingTime)
    {
        var st = Stand(s, a, DateTime.Now);
        var me = st.Bidder(memberID);
        return new
        {
            a.AuctionID, a.AuctionName, AuctionStatus = st.Status, AuctionPic = State.PicUrl(origin, a.Pic), a.ReservePrice, a.BgTime, a.EndTime,
            BidMemberCnt = st.Bidders.Count, st.CurrentPayOrder, BuyMemberID = st.Order == null ? null : MemberNo(s, st.Order.MemberID),
            LastBidPrice = me?.LastBidPrice, PayOrder = st.Ended ? me?.PayOrder : null,
            GreatThenViewingTime = a.EndTime > viewingTime,
            Label = Label(st.Label(memberID)),
        };
    }

    static JsonObject ListPage(Call c, IEnumerable<Auction> sorted, string memberID, DateTime viewingTime)
    {
        int size = c.Int("pageSize") > 0 ? c.Int("pageSize") : 20, page = Math.Max(1, c.Int("page"));
        var all = sorted.ToList();
        var items = all.Skip((page - 1) * size).Take(size).Select(a => ListItem(c.S, a, memberID, c.Origin, viewingTime)).ToList();
        bool more = all.Count > page * size;
        c.Note += $" page={page}/{size} -> {items.Count} of {all.Count}{(more ? " more" : "")}";
        return Api.Ok(new { Auctions = items, HasMore = more });
    }

    static List<Auction> MyBidding(State s, string memberID) => s.AuctionBids.Where(b => b.MemberID == memberID)
        .GroupBy(b => b.AuctionID).OrderByDescending(g => g.Max(b => b.BidTime)).Select(g => Find(s, g.Key)).Where(a => a != null).ToList();

    static List<Auction> MyFavorites(State s, string memberID) => s.AuctionFavorites.Where(f => f.MemberID == memberID)
        .AsEnumerable().Reverse().Select(f => Find(s, f.AuctionID)).Where(a => a != null).ToList();

    static List<Auction> AppOnlyList(State s) => DefaultOrder(s.Auctions.Where(a => a.AppOnly), DateTime.Now).ToList();

    static bool Open(Auction a, DateTime now) => !a.Frozen && a.BgTime <= now && now < a.EndTime;

    /// <summary>The pay form's Status (TsBidMemberOrderFormData.FormStatus) and its message, for GetTsBidMemberOrderFormData and AddTsAddBidMemberOrder.</summary>
    static (byte Status, string Msg) PayCheck(AuctionStanding st, string memberID)
    {
        if (st == null) return (1, "查無此競標活動！");
        if (st.A.Frozen) return (2, "此競標活動已被凍結，無法付款！");
        if (st.Order != null) return (5, st.Order.MemberID == memberID ? "您已完成此競標的訂單，請點選「查看訂單」。" : "此競標活動已有得標訂單！");
        if (!st.Ended || st.Status == "NoBid") return (3, "此競標活動目前無法付款！");
        var me = st.Bidder(memberID);
        if (me == null || me.PayOrder > st.Turn) return (4, "目前付款順位不是您，無法付款！");
        if (me.PayOrder < st.Turn) return (6, "已超過您的付款時間，無法付款！");
        return (0, "");
    }

    // ---------- actions ----------

    public void Actions(Dictionary<string, ApiAction> actions)
    {
        actions["GetTsDisplayAuctions"] = c =>
        {
            string memberID = c.Str("memberID"), keyword = c.Str("keyword").Trim(), orderBy = c.Str("orderBy");
            var vt = DateTime.TryParse(c.Str("viewingTime"), out var v) ? v : DateTime.Now;
            var list = c.S.Auctions.Where(a => !a.AppOnly && Matches(a, keyword)).ToList();
            var bidders = list.ToDictionary(a => a.AuctionID, a => c.S.AuctionBids.Where(b => b.AuctionID == a.AuctionID).Select(b => b.MemberID).Distinct().Count());
            var sorted = orderBy switch
            {
                "BidMemberCnt" => list.OrderByDescending(a => bidders[a.AuctionID]).ThenBy(a => a.EndTime).ThenBy(a => a.AuctionID),
                "PriceASC" => list.OrderBy(a => a.ReservePrice).ThenBy(a => a.AuctionID),
                "PriceDESC" => list.OrderByDescending(a => a.ReservePrice).ThenBy(a => a.AuctionID),
                "EndTimeASC" => list.OrderBy(a => a.EndTime).ThenBy(a => a.AuctionID),
                "EndTimeDESC" => list.OrderByDescending(a => a.EndTime).ThenBy(a => a.AuctionID),
                _ => DefaultOrder(list, DateTime.Now),
            };
            c.Note = $"member={(memberID == "" ? "-" : memberID)} keyword=\"{keyword}\" orderBy={(orderBy == "" ? "-" : orderBy)}";
            return ListPage(c, sorted, memberID, vt);
        };
        actions["GetTsMyBiddingAuctions"] = c => MyList(c, MyBidding);
        actions["GetTsMyFavoriteAuctions"] = c => MyList(c, MyFavorites);

        actions["GetTsMemberBidInfo"] = c =>
        {
            string memberID = c.Str("memberID");
            var a = Find(c.S, c.Int("auctionID"));
            c.Note = $"auction={c.Int("auctionID")} member={memberID}";
            if (a == null) return Api.Fail(ErrorCodes.NoData, "查無此競標活動！");
            var now = DateTime.Now;
            var st = Stand(c.S, a, now);
            var me = st.Ended ? st.Bidder(memberID) : null;
            var bids = c.S.AuctionBids.Where(b => b.AuctionID == a.AuctionID && b.MemberID == memberID).OrderBy(b => b.BidTime).ThenBy(b => b.BidID).ToList();
            var tips = c.S.AuctionTips.Where(t => t.AuctionID == a.AuctionID && t.MemberID == memberID).ToList();
            var last = bids.LastOrDefault();
            bool turnCame = me != null && me.PayOrder <= st.Turn;
            c.Note += $" bids={bids.Count} last={last?.BidPrice} payOrder={me?.PayOrder} status={st.Status}";
            return Api.Ok(new
            {
                AuctionMyInfo = new
                {
                    a.AuctionID, MemberID = MemberNo(c.S, memberID) ?? 0,
                    IsFavorite = c.S.AuctionFavorites.Any(f => f.AuctionID == a.AuctionID && f.MemberID == memberID),
                    MemberBidCnt = bids.Count, LastBidPrice = last?.BidPrice, LastBidTime = last?.BidTime,
                    PayOrder = me?.PayOrder, PayBgTime = turnCame ? me.PayBgTime : (DateTime?)null, PayEndTime = turnCame ? me.PayEndTime : (DateTime?)null,
                    RelOrderID = st.Order?.MemberID == memberID && memberID != "" ? st.Order.EncryptedOrderID : null,
                    Bids = bids.Select(b => new { b.BidID, b.BidPrice, b.BidTime }).ToList(),
                    Tips = tips.Select(t => new { t.TipID, t.BidID, t.BidMemberCnt, t.BidPosition, t.TipTime }).ToList(),
                },
                ServerTime = now,
            });
        };

        actions["BidTsAuction"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            var a = Find(c.S, c.Int("auctionID"));
            int price = c.Int("bidPrice");
            var now = DateTime.Now;
            c.Note = $"auction={c.Int("auctionID")} member={m?.MemberID ?? "-"} price={price}";
            if (m == null) return Api.Fail(ErrorCodes.NoData, "請先登入會員！");
            if (a == null) return Api.Fail(ErrorCodes.NoData, "查無此競標活動！");
            if (a.Frozen) return Api.Fail(ErrorCodes.ProcFail, "此競標活動已被凍結，無法出價！");
            if (now < a.BgTime) return Api.Fail(ErrorCodes.ProcFail, "競標尚未開始，無法出價！");
            if (now >= a.EndTime) return Api.Fail(ErrorCodes.ProcFail, "競標已經結束，無法出價！");
            if (price <= 0) return Api.Fail(ErrorCodes.ProcFail, "請輸入正確的出價金額！");
            var last = c.S.AuctionBids.Where(b => b.AuctionID == a.AuctionID && b.MemberID == m.MemberID).OrderBy(b => b.BidTime).ThenBy(b => b.BidID).LastOrDefault();
            if (last != null && price <= last.BidPrice) return Api.Fail(ErrorCodes.ProcFail, $"本次出價金額必須大於上次出價金額{last.BidPrice:#,##0}！");
            var bid = new AuctionBid { BidID = c.S.AuctionBids.Select(b => b.BidID).DefaultIfEmpty().Max() + 1, AuctionID = a.AuctionID, MemberID = m.MemberID, BidPrice = price, BidTime = now };
            c.S.AuctionBids.Add(bid);
            c.Note += $" -> bid {bid.BidID}";
            return Api.Ok();
        };

        actions["GetTsAuctionBidTip"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            var a = Find(c.S, c.Int("auctionID"));
            var now = DateTime.Now;
            c.Note = $"auction={c.Int("auctionID")} member={m?.MemberID ?? "-"}";
            if (m == null) return Api.Fail(ErrorCodes.NoData, "請先登入會員！");
            if (a == null) return Api.Fail(ErrorCodes.NoData, "查無此競標活動！");
            var st = Stand(c.S, a, now);
            var me = st.Bidder(m.MemberID);
            if (me == null) return Api.Fail(ErrorCodes.ProcFail, "您尚未出價，無法取得出價提示！");
            var tips = c.S.AuctionTips.Count(t => t.AuctionID == a.AuctionID && t.MemberID == m.MemberID);
            if (tips >= 3) return Api.Fail(ErrorCodes.OverErrorCnt, "每個競標最多只能取得 3 次出價提示！");
            if (now >= a.EndTime.AddMinutes(-10)) return Api.Fail(ErrorCodes.ProcFail, "結標前 10 分鐘起不提供出價提示！");
            var tip = new AuctionTip
            {
                TipID = (byte)(tips + 1), AuctionID = a.AuctionID, MemberID = m.MemberID, BidID = me.BidID,
                BidMemberCnt = st.Bidders.Count, BidPosition = me.PayOrder, TipTime = now,
            };
            c.S.AuctionTips.Add(tip);
            var text = $"目前共有 {tip.BidMemberCnt} 人出價，您的出價 {me.LastBidPrice:#,##0} 元排名第 {tip.BidPosition} 名。（第 {tip.TipID} 次提示，每個競標最多 3 次）";
            c.Note += $" -> tip {tip.TipID}: {tip.BidPosition}/{tip.BidMemberCnt}";
            return Api.Ok(new { CustErrMsg = text });
        };

        actions["AddTsAuctionToFavorites"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            var a = Find(c.S, c.Int("auctionID"));
            c.Note = $"auction={c.Int("auctionID")} member={m?.MemberID ?? "-"}";
            if (m == null) return Api.Fail(ErrorCodes.NoData, "請先登入會員！");
            if (a == null) return Api.Fail(ErrorCodes.NoData, "查無此競標活動！");
            if (!c.S.AuctionFavorites.Any(f => f.AuctionID == a.AuctionID && f.MemberID == m.MemberID))
                c.S.AuctionFavorites.Add(new AuctionFavorite { AuctionID = a.AuctionID, MemberID = m.MemberID });
            return Api.Ok();
        };
        actions["RemoveTsAuctionFromFavorites"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            int id = c.Int("auctionID");
            c.Note = $"auction={id} member={m?.MemberID ?? "-"}";
            if (m == null) return Api.Fail(ErrorCodes.NoData, "請先登入會員！");
            c.S.AuctionFavorites.RemoveAll(f => f.AuctionID == id && f.MemberID == m.MemberID);
            return Api.Ok();
        };

        actions["GetTsBidMemberOrderFormData"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            if (m == null) return Api.Fail(ErrorCodes.NoData, "請先登入會員！");
            var a = Find(c.S, c.Int("auctionID"));
            var st = a == null ? null : Stand(c.S, a, DateTime.Now);
            var (status, msg) = PayCheck(st, m.MemberID);
            var me = st?.Bidder(m.MemberID);
            var zip = AuctionZip.Get(m.AddrZipID);
            c.Note = $"auction={c.Int("auctionID")} member={m.MemberID} status={status}";
            return Api.Ok(new
            {
                FormData = new
                {
                    AuctionID = a?.AuctionID ?? c.Int("auctionID"), SupplierID = c.S.TalkID, PlatformCommissionPercent = 0.0,
                    a?.AuctionName, AuctionPic = a == null ? null : State.PicUrl(c.Origin, a.Pic), a?.AuctionIntro, AuctionDesc = a?.Desc,
                    ReservePrice = a?.ReservePrice ?? 0, Freight = a?.Freight ?? 0,
                    HammerPrice = st?.Order == null ? (int?)null : st.Order.Price, RelProdID = (int?)null,
                    MemberID = MemberNo(c.S, m.MemberID) ?? 0,
                    LastBidPrice = me?.LastBidPrice ?? 0, Total = (me?.LastBidPrice ?? 0) + (a?.Freight ?? 0),
                    RelOrderID = st?.Order?.MemberID == m.MemberID ? st.Order.EncryptedOrderID : null,
                    PayBgTime = me?.PayBgTime ?? a?.EndTime ?? DateTime.Now, PayEndTime = me?.PayEndTime ?? a?.EndTime ?? DateTime.Now,
                    AvailablePaymentMethods = PaymentMethods.Select(p => new { PaymentMethod = p.Code, PaymentMethodName = p.Name }).ToList(),
                    DefaultBuyerName = m.Name, DefaultBuyerSex = m.Sex, DefaultBuyerEMail = m.EMail, DefaultBuyerPhone = m.Phone,
                    DefaultBuyerAddrZipID = zip == null ? (double?)null : m.AddrZipID,
                    DefaultBuyerAddrZipCode = zip?.Code, DefaultBuyerAddrCity = zip?.City, DefaultBuyerAddrCityArea = zip?.Area, DefaultBuyerAddr = m.Addr,
                    Status = status, ErrMsg = status == 0 ? null : $"Status {status}", CustMsg = msg,
                },
            });
        };

        actions["AddTsAddBidMemberOrder"] = c =>
        {
            c.S.TouchDevice(c.Device);
            var m = c.S.FindMember(c.Str("memberID"));
            c.Note = $"auction={c.Int("auctionID")} member={m?.MemberID ?? "-"} payment={c.Str("paymentMethod")}";
            if (m == null) return Api.Fail(ErrorCodes.NoData, "請先登入會員！");
            var a = Find(c.S, c.Int("auctionID"));
            var st = a == null ? null : Stand(c.S, a, DateTime.Now);
            var (status, msg) = PayCheck(st, m.MemberID);
            if (status != 0) return Api.Fail(status == 1 ? ErrorCodes.NoData : ErrorCodes.ProcFail, msg);

            string pay = c.Str("paymentMethod"), name = c.Str("buyerName").Trim(), email = c.Str("buyerEMail").Trim(), phone = c.Str("buyerPhone").Trim();
            string addr = c.Str("buyerAddr").Trim(), title = c.Str("invoiceTitle").Trim(), vat = c.Str("invoiceVatNumber").Trim();
            int zipID = c.Int("buyerAddrZipID"), kind = c.Int("invoiceKind");
            var zip = AuctionZip.Get(zipID);
            if (!PaymentMethods.Any(p => p.Code == pay)) return Api.Fail(ErrorCodes.ProcFail, "請選擇付款方式！");
            if (name == "") return Api.Fail(ErrorCodes.ProcFail, "請輸入購買人姓名！");
            if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Api.Fail(ErrorCodes.ProcFail, "請輸入正確的購買人 EMail！");
            if (phone == "") return Api.Fail(ErrorCodes.ProcFail, "請輸入購買人電話！");
            if (zip == null || !addr.StartsWith(zip.City + zip.Area, StringComparison.Ordinal)) return Api.Fail(ErrorCodes.ProcFail, "完整聯絡地址的縣市行政區應與選取的相同！");
            if (addr == zip.City + zip.Area) return Api.Fail(ErrorCodes.ProcFail, "請輸入完整聯絡地址！");
            if (kind != 2 && kind != 3) return Api.Fail(ErrorCodes.ProcFail, "請選擇發票種類！");
            if (kind == 3 && title == "") return Api.Fail(ErrorCodes.ProcFail, "三聯式發票請輸入發票抬頭！");
            if (kind == 3 && !Regex.IsMatch(vat, @"^\d{8}$")) return Api.Fail(ErrorCodes.ProcFail, "請輸入正確的統一編號（8 碼數字）！");

            var me = st.Bidder(m.MemberID);
            var order = new AuctionOrder
            {
                EncryptedOrderID = "TO" + Guid.NewGuid().ToString("N")[..10].ToUpperInvariant(), AuctionID = a.AuctionID, MemberID = m.MemberID,
                PaymentMethod = pay, BuyerName = name, BuyerSex = c.Str("buyerSex"), BuyerEMail = email, BuyerPhone = phone,
                BuyerAddrZipID = zipID, BuyerAddr = addr, InvoiceKind = kind, InvoiceTitle = kind == 3 ? title : "", InvoiceVatNumber = kind == 3 ? vat : "",
                Price = me.LastBidPrice, Freight = a.Freight, Total = me.LastBidPrice + a.Freight, PayEndTime = me.PayEndTime, CreateTime = DateTime.Now,
            };
            c.S.AuctionOrders.Add(order);
            c.Note += $" -> order {order.EncryptedOrderID} total={order.Total}";
            return Api.Ok(new { NewEncryptedOrderID = order.EncryptedOrderID });
        };

        actions["MemShoppingOrderUri"] = c =>
        {
            string memberID = c.Str("memberID"), orderID = c.Str("orderID");
            int action = c.Int("action");
            c.Note = $"member={memberID} order={orderID} action={action}";
            var o = c.S.AuctionOrders.FirstOrDefault(x => x.EncryptedOrderID == orderID);
            if (o == null || o.MemberID != memberID || c.S.FindMember(memberID) == null) return Api.Fail(ErrorCodes.NoData, "查無訂單資料！");
            if (action < 0 || action > 2) return Api.Fail(ErrorCodes.Para_Incompatible, "系統發生錯誤（參數不符）！");
            return Api.Ok(new { ShoppingOrderUri = $"TsMemberOrder.aspx?OID={Uri.EscapeDataString(o.EncryptedOrderID)}&Action={action}" });
        };
    }

    static JsonObject MyList(Call c, Func<State, string, List<Auction>> which)
    {
        var m = c.S.FindMember(c.Str("memberID"));
        if (m == null) return Api.Fail(ErrorCodes.NoData, "請先登入會員！");
        var keyword = c.Str("keyword").Trim();
        c.Note = $"member={m.MemberID} keyword=\"{keyword}\"";
        return ListPage(c, which(c.S, m.MemberID).Where(a => Matches(a, keyword)), m.MemberID, DateTime.Now);
    }

    // ---------- files and pages ----------

    public void Map(WebApplication app, State s)
    {
        app.MapJson("/TalkShoppingDataFile/CacheNotDelete/AuctionDetail_{id:int}.json", s, h =>
        {
            var a = Find(s, int.Parse((string)h.Request.RouteValues["id"]));
            if (a == null) return null;
            var st = Stand(s, a, DateTime.Now);
            var origin = h.Origin();
            return new
            {
                a.AuctionID, a.AuctionName, AuctionStatus = st.Status, AuctionPic = State.PicUrl(origin, a.Pic), a.AuctionIntro, AuctionDesc = a.Desc,
                a.ReservePrice, a.Freight, a.BgTime, a.EndTime, a.PaymentWaitingMins,
                HammerPrice = st.Order?.Price, st.CurrentPayOrder, BuyMemberID = st.Order == null ? null : MemberNo(s, st.Order.MemberID),
                VideoPics = new[] { new { ItemName = a.AuctionName, ItemKind = (byte)1, PicFile = State.PicUrl(origin, a.Pic), VideoUri = (string)null } },
                BidMembers = (st.Ended ? st.Bidders : new()).Select(b =>
                {
                    bool came = b.PayOrder <= (st.CurrentPayOrder ?? st.Turn);
                    return new
                    {
                        b.PayOrder, b.LastBidPrice, b.LastBidTime,
                        PayBgTime = came ? b.PayBgTime : (DateTime?)null, PayEndTime = came ? b.PayEndTime : (DateTime?)null,
                        LabelType = (int)st.Label(b.MemberID),
                    };
                }).ToList(),
            };
        });

        app.MapJson($"/AppCache/AppOnlyTsAuctions_{s.TalkID}_{{page:int}}.json", s, h =>
        {
            int page = int.Parse((string)h.Request.RouteValues["page"]);
            var all = AppOnlyList(s);
            if (page < 1) return null;
            return new
            {
                Auctions = all.Skip((page - 1) * 20).Take(20).Select(a => new
                {
                    a.AuctionID, a.AuctionName, AuctionPic = State.PicUrl(h.Origin(), a.Pic), a.ReservePrice, a.BgTime, a.EndTime,
                }).ToList(),
                HasMore = all.Count > page * 20,
            };
        });

        AuctionPages.Map(app, s);
    }

    public void Count(State s, Counts c)
    {
        var now = DateTime.Now;
        c.AuctionableAuctionCnt += s.Auctions.Count(a => !a.AppOnly && Open(a, now));
        c.AppOnlyAuctionCnt += AppOnlyList(s).Count;
        if (!string.IsNullOrEmpty(c.MemberID))
        {
            c.MyBiddingAuctionCnt += MyBidding(s, c.MemberID).Count;
            c.MyFavoriteAuctionCnt += MyFavorites(s, c.MemberID).Count;
        }
    }
}
