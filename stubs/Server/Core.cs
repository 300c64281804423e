// Stands in for the app's backend: the core area (app start and home): device use, channel info, home page, theme, banner,
// live stream, member-only summary, counters, push registration, and the pictures.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public partial class State
{
    /// <summary>When the backend last wrote each cache file, by name (e.g. "HomePage_195.json"): the CreateTime the file holds.
    /// A file not listed is written as it is asked for (now).</summary>
    public Dictionary<string, DateTime> CacheWritten { get; } = new();
    /// <summary>The backend is down (being updated): every request is answered 503.</summary>
    public bool Unavailable { get; set; }

    public DateTime CacheTime(string file) => CacheWritten.TryGetValue(file, out var t) ? t : DateTime.Now;
}

public sealed class Core : IArea
{
    public void Seed(State s, JsonElement root)
    {
        var c = root.Find("Core").Value;
        s.TalkID = c.Read<int>("TalkID");
        s.MenuHasShopping = c.Read<bool>("MenuHasShopping");
        s.MenuHasAuction = c.Read<bool>("MenuHasAuction");
        s.MenuHasCalendar = c.Read<bool>("MenuHasCalendar");
        s.HomeArticlesPerCat = c.Read<int>("HomeArticlesPerCat");
        s.Theme = c.Read<JsonObject>("Theme");
        s.ArticleCats = c.Read<List<Catalog>>("ArticleCats");
        s.ArticleTags = c.Read<List<Tag>>("ArticleTags");
        s.Editors = c.Read<List<Editor>>("Editors");
        s.Articles = c.Read<List<Article>>("Articles");
        s.ShoppingCats = c.Read<List<Catalog>>("ShoppingCats");
        s.ShoppingMenus = c.Read<List<ShoppingMenu>>("ShoppingMenus");
        s.Products = c.Read<List<Product>>("Products");
        s.Members = c.Read<List<Member>>("Members");
        s.Banners = c.Read<List<Banner>>("Banners");
        s.LiveStreams = c.Read<List<LiveStream>>("LiveStreams");
        foreach (var a in s.Articles) a.PublicTime = s.At(a.PublicMin);
        foreach (var b in s.Banners) (b.BgTime, b.EndTime) = (s.At(b.BgMin), s.At(b.EndMin));
        foreach (var l in s.LiveStreams) (l.BgTime, l.EndTime) = (s.At(l.BgMin), s.At(l.EndMin));
    }

    public void Actions(Dictionary<string, ApiAction> actions)
    {
        actions["LogDeviceUse"] = c =>
        {
            var d = c.Device;
            c.S.TouchDevice(d);
            var use = c.Read<DeviceUse>();
            use.DeviceID = d.DeviceID;
            use.ServerTime = DateTime.Now;
            c.S.DeviceUses.Add(use);
            c.Note = $"{use.Action} device={d.DeviceID} ({d.DevicePlatform} {d.DeviceVersion}, {d.DeviceModel}) app={use.AppVersion} at {use.ActTime:HH:mm:ss} uses={c.S.DeviceUses.Count}";
            return Api.Ok();
        };
        actions["TalkInfo"] = c => Api.Ok(new { TalkInfo = TalkInfo(c.S, c.Origin, DateTime.Now) });
        actions["HomePage"] = c => Api.Ok(new { PageData = HomePage(c.S, c.Origin, DateTime.Now) });
        actions["DeviceInfoNo"] = c =>
        {
            var d = c.Device;
            c.S.TouchDevice(d);
            var n = c.S.Count("", d.DeviceID);
            c.Note = $"device={d.DeviceID} notRead={n.TalkMsgNotReadCnt} auctionable={n.AuctionableAuctionCnt}";
            return Api.Ok(new { n.TalkMsgNotReadCnt, n.AuctionableAuctionCnt });
        };
        actions["MemberInfoNo"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            if (m == null) return Api.Fail(ErrorCodes.NoData, "查無會員資料！");
            var n = c.S.Count(m.MemberID, "");
            c.Note = $"member={m.MemberID} findArticles={n.FindArticleCntSum} notRead={n.TalkMsgNotReadCnt} auctionable={n.AuctionableAuctionCnt} bidding={n.MyBiddingAuctionCnt} favorites={n.MyFavoriteAuctionCnt} messages={n.OnlineMessageUnreadCnt}";
            return Api.Ok(new
            {
                MemberInfoNo = new { n.FindArticleCntSum, n.TalkMsgNotReadCnt, n.AuctionableAuctionCnt, n.MyBiddingAuctionCnt, n.MyFavoriteAuctionCnt, n.OnlineMessageUnreadCnt },
            });
        };
        actions["DevicePnsRegistration"] = c =>
        {
            var rec = c.S.TouchDevice(c.Device);
            rec.PnsHandle = c.Str("pnsHandle");
            if (rec.FirstOpenTime == default) rec.FirstOpenTime = c.Read<DateTime>("firstOpenTime");
            var memberID = c.Str("memberID");
            if (c.S.FindMember(memberID) != null) rec.MemberID = memberID;
            c.Note = $"device={rec.DeviceID} handle={rec.PnsHandle} member={(rec.MemberID == "" ? "-" : rec.MemberID)}";
            return Api.Ok();
        };
    }

    public void Map(WebApplication app, State s)
    {
        app.Use((h, next) => s.Unavailable ? Results.StatusCode(503).ExecuteAsync(h) : next(h));
        var t = s.TalkID;
        app.MapJson($"/AppCache/TalkInfo_{t}.json", s, h => TalkInfo(s, h.Origin(), s.CacheTime($"TalkInfo_{t}.json")));
        app.MapJson($"/AppCache/HomePage_{t}.json", s, h => HomePage(s, h.Origin(), s.CacheTime($"HomePage_{t}.json")));
        app.MapJson($"/AppCache/AppOnlySumm_{t}.json", s, h =>
        {
            var n = s.Count("", "");
            return new { TalkID = t, ArticleCnt = n.AppOnlyArticleCnt, ProdCnt = n.AppOnlyProdCnt, AuctionCnt = n.AppOnlyAuctionCnt, CreateTime = s.CacheTime($"AppOnlySumm_{t}.json") };
        });
        app.MapJson($"/AppCache/AppBannerHp_{t}.json", s, h => s.Banners.Where(b => b.EndTime >= DateTime.Now).Select(b => new
        {
            b.BannerID, b.BannerName, BannerFile = State.PicUrl(h.Origin(), b.Pic), b.Width, b.Height, b.ActionType, b.ActionID,
            ActionName = b.ActionType == 1 ? s.Articles.FirstOrDefault(a => a.ArticleID == b.ActionID)?.ArticleSubj ?? b.ActionName : b.ActionName,
            ActionLink = b.ActionType == 32767 && b.ActionLink?.StartsWith("/") == true ? h.Origin() + b.ActionLink : b.ActionLink,
            b.BgTime, b.EndTime,
        }).ToList());
        app.MapJson("/AppCache/NoDel_TsLiveStreamList.json", s, h => s.LiveStreams.Where(l => l.EndTime > DateTime.Now).Select(l => new
        {
            l.LsID, l.OrderSupplier, l.LsName, l.LsPic, VideoUri = h.Origin() + l.VideoPath, l.BgTime, l.EndTime,
        }).ToList());
        app.MapJson($"/AppCache/ThemeV2_{t}.json", s, h =>
        {
            var theme = (JsonObject)s.Theme.DeepClone();
            theme["TitleIconBase64"] ??= "";
            theme["MenuLogoBase64"] ??= Convert.ToBase64String(Png.Make(96, 96, (string)theme["StatusBarBgColor"]));
            theme["CreateTime"] = s.CacheTime($"ThemeV2_{t}.json").ToString("yyyy-MM-ddTHH:mm:ss");
            return theme;
        });

        app.MapGet("/TalkShoppingDataFile/TsLiveStream/{pic}", (string pic) =>
        {
            lock (s) if (!s.LiveStreams.Any(l => l.LsPic == pic)) return Results.NotFound();
            return Results.Bytes(Png.Make(320, 180, Png.ColourOf(pic)), "image/png");
        });
        app.MapGet("/Pic/{pic}", (string pic) => pic.EndsWith(".png")
            ? Results.Bytes(Png.Make(320, 180, Png.ColourOf(pic)), "image/png") : Results.NotFound());
    }

    public void Count(State s, Counts c)
    {
        c.AppOnlyArticleCnt += s.Articles.Count(a => a.AppOnly && a.PublicTime <= DateTime.Now);
        c.AppOnlyProdCnt += s.Products.Count(p => p.AppOnly);
    }

    static object TalkInfo(State s, string origin, DateTime createTime) => new
    {
        s.MenuHasShopping, s.MenuHasAuction, s.MenuHasCalendar, s.AppOnlyToken,
        s.ArticleCats,
        s.ArticleTags,
        ArticleYears = s.PublicArticles().Select(a => a.PublicTime.Year).Distinct().OrderByDescending(y => y).ToList(),
        ArticleEditors = s.Editors,
        s.ShoppingCats,
        ShoppingMenus = s.ShoppingMenus.Select(m => new { m.MenuName, LinkUrl = origin + m.Path }).ToList(),
        CreateTime = createTime,
    };

    static object HomePage(State s, string origin, DateTime createTime)
    {
        var articles = s.PublicArticles().ToList();
        return new
        {
            TopArticles = articles.Where(a => a.Top).Select(a => s.ArticleModel(a, origin)).ToList(),
            ArticleCatalogs = s.ArticleCats.Where(c => c.Lv == 1).OrderBy(c => c.Sort).ThenBy(c => c.CatID)
                .Select(c => new { c.CatID, c.CatName, Articles = articles.Where(a => a.CatID == c.CatID).Take(s.HomeArticlesPerCat).Select(a => s.ArticleModel(a, origin)).ToList() })
                .Where(c => c.Articles.Count > 0).ToList(),
            CreateTime = createTime,
        };
    }
}
