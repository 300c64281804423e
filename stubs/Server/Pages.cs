// Stands in for the channel's web site: the pages the app's WebViews load (/App/Article.aspx, /calendar.aspx, /tsindex.aspx and the
// shopping menus' links, /TsProdView.aspx) and the backend's member-only product list files AppOnlyTsProds_195_{page}.json.
using System.Net;
using System.Text;
using System.Text.Json;

namespace Server;

public partial class State
{
    /// <summary>Member-only products (the same set Core counts as AppOnlySumm's ProdCnt).</summary>
    public IEnumerable<Product> AppOnlyProducts() => Products.Where(p => p.AppOnly);

    /// <summary>The member a web page is for: the `talkmember` query value, else the TalkMember cookie (the token of Member.WebMemberInfo).</summary>
    public Member MemberOfPage(HttpContext h)
    {
        string token = h.Request.Query["talkmember"];
        if (string.IsNullOrEmpty(token)) token = h.Request.Cookies["TalkMember"];
        return string.IsNullOrEmpty(token) ? null : Members.FirstOrDefault(m => m.WebMemberInfo == "TalkMember=" + token);
    }
}

/// <summary>Who looks at a page: the member or a guest, whether member-only content shows (a member, or the app's AppOnlyToken), and the app's query to keep on links.</summary>
sealed class Viewer
{
    public Member Member;
    public bool SeesAppOnly;
    string q;

    public Viewer(HttpContext h, State s)
    {
        Member = s.MemberOfPage(h);
        SeesAppOnly = Member != null || (string)h.Request.Query["AppOnlyToken"] == s.AppOnlyToken;
        q = string.Join("&", new[] { "PhoneEmbedded", "talkmember", "AppOnlyToken" }
            .Where(k => !string.IsNullOrEmpty(h.Request.Query[k])).Select(k => $"{k}={Uri.EscapeDataString(h.Request.Query[k])}"));
    }

    /// <summary>A root-relative link carrying the app's query (PhoneEmbedded, talkmember, AppOnlyToken) on.</summary>
    public string Link(string path) => WebUtility.HtmlEncode(q == "" ? path : path + (path.Contains('?') ? "&" : "?") + q);

    public IResult Page(string title, string body, int status = 200) => Results.Content(
        "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" +
        $"<title>{E(title)}</title></head>\n<body>\n<p>{(Member != null ? "會員：" + E(Member.Name) : "訪客")}</p>\n{body}</body></html>\n",
        "text/html; charset=utf-8", Encoding.UTF8, status);

    public static string E(string s) => WebUtility.HtmlEncode(s ?? "");
}

public sealed class Pages : IArea
{
    const int PageSize = 20;
    static string Price(int p) => "$" + p.ToString("#,##0");
    static string Day(DateTime d) => $"{d:M/d}（{"日一二三四五六"[(int)d.DayOfWeek]}）";

    public void Seed(State s, JsonElement root)
    {
        s.Products.AddRange(root.Find("Pages")?.Read<List<Product>>("Products") ?? new());
    }

    public void Map(WebApplication app, State s)
    {
        // The app asks page 1, 2, ... (AppOnlyTsProdsPage._page) while the previous page said HasMore.
        app.MapJson($"/AppCache/AppOnlyTsProds_{s.TalkID}_{{page:int}}.json", s, h =>
        {
            var n = int.Parse((string)h.Request.RouteValues["page"]);
            if (n < 1) return null;
            var all = s.AppOnlyProducts().ToList();
            return new
            {
                Prods = all.Skip((n - 1) * PageSize).Take(PageSize)
                    .Select(p => new { p.EncryptProdID, p.ProdName, p.MarketPrice, p.SalePrice, ProdPic = State.PicUrl(h.Origin(), p.Pic) }).ToList(),
                HasMore = all.Count > n * PageSize,
            };
        });

        app.MapGet("/App/Article.aspx", (HttpContext h) => { lock (s) return Article(s, h); });
        app.MapGet("/calendar.aspx", (HttpContext h) => { lock (s) return Calendar(s, h); });
        app.MapGet("/tsindex.aspx", (HttpContext h) => { lock (s) return ShopIndex(s, h); });
        app.MapGet("/TsProdView.aspx", (HttpContext h) => { lock (s) return Product(s, h); });
    }

    /// <summary>One article: subject as the title, its text; a member-only article's text only for a member or the app's token. Unpublished or unknown → 404.</summary>
    static IResult Article(State s, HttpContext h)
    {
        var v = new Viewer(h, s);
        int.TryParse(h.Request.Query["ArticleID"], out var id);
        var a = s.Articles.FirstOrDefault(x => x.ArticleID == id && x.PublicTime <= DateTime.Now);
        if (a == null) return v.Page("找不到文章", "<h1>找不到文章</h1>\n<p>這篇文章不存在或尚未發布。</p>\n", 404);
        var cat = s.ArticleCats.FirstOrDefault(c => c.CatID == a.CatID)?.CatName ?? "";
        var editor = s.Editors.FirstOrDefault(e => e.EditorID == a.EditorID)?.Pseudonym ?? "";
        var tags = string.Join("、", a.Tags.Select(t => s.ArticleTags.FirstOrDefault(x => x.TagID == t)?.TagName ?? t));
        var b = new StringBuilder();
        b.Append($"<h1>{Viewer.E(a.ArticleSubj)}</h1>\n<p>{Viewer.E(cat)}｜{Viewer.E(editor)}｜{a.PublicTime:yyyy/MM/dd HH:mm}{(a.AppOnly ? "｜會員專屬" : "")}</p>\n");
        b.Append($"<p><img src=\"/Pic/{Viewer.E(a.Pic)}\" alt=\"\" width=\"320\"></p>\n");
        b.Append(!a.AppOnly || v.SeesAppOnly
            ? $"<p>{Viewer.E(a.ArticleText)}</p>\n"
            : "<p>這是會員專屬文章，請登入會員或在 App 內閱讀全文。</p>\n");
        if (tags != "") b.Append($"<p>標籤：{Viewer.E(tags)}</p>\n");
        return v.Page(a.ArticleSubj, b.ToString());
    }

    /// <summary>The channel's calendar for a month (?Month=yyyy-MM, default this month): its events (banners, live streams) and the articles published each day.</summary>
    static IResult Calendar(State s, HttpContext h)
    {
        var v = new Viewer(h, s);
        var first = DateTime.TryParseExact(h.Request.Query["Month"], "yyyy-MM", null, System.Globalization.DateTimeStyles.None, out var m)
            ? m : new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        var next = first.AddMonths(1);
        bool InMonth(DateTime bg, DateTime end) => bg < next && end >= first;

        var b = new StringBuilder();
        b.Append($"<h1>{first:yyyy} 年 {first.Month} 月 行事曆</h1>\n");
        b.Append($"<p><a href=\"{v.Link($"/calendar.aspx?Month={first.AddMonths(-1):yyyy-MM}")}\">上個月</a>　<a href=\"{v.Link($"/calendar.aspx?Month={next:yyyy-MM}")}\">下個月</a></p>\n");

        b.Append("<h2>活動</h2>\n");
        var events = s.Banners.Where(x => InMonth(x.BgTime, x.EndTime)).Select(x => (x.BgTime, x.EndTime, Text: x.BannerName, Link: x.ActionType switch
            {
                1 => $"/App/Article.aspx?ArticleID={x.ActionID}",
                2 => "/" + x.ActionLink.TrimStart('/'),
                _ => x.ActionLink?.StartsWith("/") == true ? x.ActionLink : null,
            }))
            .Concat(s.LiveStreams.Where(x => x.OrderSupplier == s.TalkID && InMonth(x.BgTime, x.EndTime))
                .Select(x => (x.BgTime, x.EndTime, Text: "直播：" + x.LsName, Link: (string)null)))
            .OrderBy(x => x.BgTime).ToList();
        if (events.Count == 0) b.Append("<p>本月沒有活動。</p>\n");
        else
        {
            b.Append("<ul>\n");
            foreach (var e in events)
            {
                var text = Viewer.E(e.Text);
                b.Append($"<li>{Day(e.BgTime)} {e.BgTime:HH:mm} – {Day(e.EndTime)} {e.EndTime:HH:mm}　{(e.Link == null ? text : $"<a href=\"{v.Link(e.Link)}\">{text}</a>")}</li>\n");
            }
            b.Append("</ul>\n");
        }

        b.Append("<h2>文章</h2>\n");
        var days = s.Articles.Where(a => a.PublicTime <= DateTime.Now && a.PublicTime >= first && a.PublicTime < next && (!a.AppOnly || v.SeesAppOnly))
            .OrderBy(a => a.PublicTime).GroupBy(a => a.PublicTime.Date).ToList();
        if (days.Count == 0) b.Append("<p>本月沒有文章。</p>\n");
        foreach (var d in days)
        {
            b.Append($"<h3>{Day(d.Key)}</h3>\n<ul>\n");
            foreach (var a in d)
                b.Append($"<li>{a.PublicTime:HH:mm} <a href=\"{v.Link($"/App/Article.aspx?ArticleID={a.ArticleID}")}\">{Viewer.E(a.ArticleSubj)}</a>{(a.AppOnly ? "（會員專屬）" : "")}</li>\n");
            b.Append("</ul>\n");
        }
        return v.Page("行事曆", b.ToString());
    }

    /// <summary>The shopping index (?CatID=.. for one category; the shopping menus link here): the products with links to their pages; member-only ones only for a member or the app's token.</summary>
    static IResult ShopIndex(State s, HttpContext h)
    {
        var v = new Viewer(h, s);
        string catID = h.Request.Query["CatID"];
        var cat = string.IsNullOrEmpty(catID) ? null : s.ShoppingCats.FirstOrDefault(c => c.CatID.ToString() == catID);
        if (!string.IsNullOrEmpty(catID) && cat == null) return v.Page("找不到分類", "<h1>找不到分類</h1>\n<p>這個商品分類不存在。</p>\n", 404);

        var b = new StringBuilder();
        b.Append($"<h1>{Viewer.E(cat?.CatName ?? "行動購物")}</h1>\n<p>");
        b.Append(cat == null ? "全部商品" : $"<a href=\"{v.Link("/tsindex.aspx")}\">全部商品</a>");
        foreach (var c in s.ShoppingCats.OrderBy(c => c.Sort))
            b.Append(c == cat ? $"｜{Viewer.E(c.CatName)}" : $"｜<a href=\"{v.Link($"/tsindex.aspx?CatID={c.CatID}")}\">{Viewer.E(c.CatName)}</a>");
        b.Append("</p>\n");

        var prods = s.Products.Where(p => (cat == null || p.CatID == cat.CatID) && (!p.AppOnly || v.SeesAppOnly)).ToList();
        if (prods.Count == 0) b.Append("<p>目前沒有商品。</p>\n");
        else
        {
            b.Append("<ul>\n");
            foreach (var p in prods)
                b.Append($"<li><a href=\"{v.Link($"/TsProdView.aspx?ProdID={Uri.EscapeDataString(p.EncryptProdID)}")}\"><img src=\"/Pic/{Viewer.E(p.Pic)}\" alt=\"\" width=\"120\"> {Viewer.E(p.ProdName)}</a> {Price(p.SalePrice)} <s>{Price(p.MarketPrice)}</s>{(p.AppOnly ? "（會員專屬）" : "")}</li>\n");
            b.Append("</ul>\n");
        }
        return v.Page(cat?.CatName ?? "行動購物", b.ToString());
    }

    /// <summary>One product by its EncryptProdID; a member-only product's price only for a member or the app's token. Unknown → 404.</summary>
    static IResult Product(State s, HttpContext h)
    {
        var v = new Viewer(h, s);
        string id = h.Request.Query["ProdID"];
        var p = s.Products.FirstOrDefault(x => x.EncryptProdID == id);
        if (p == null) return v.Page("找不到商品", $"<h1>找不到商品</h1>\n<p>這個商品不存在。</p>\n<p><a href=\"{v.Link("/tsindex.aspx")}\">回商品列表</a></p>\n", 404);
        var cat = s.ShoppingCats.FirstOrDefault(c => c.CatID == p.CatID);
        var b = new StringBuilder();
        b.Append($"<h1>{Viewer.E(p.ProdName)}</h1>\n<p><img src=\"/Pic/{Viewer.E(p.Pic)}\" alt=\"\" width=\"320\"></p>\n");
        b.Append(!p.AppOnly || v.SeesAppOnly
            ? $"<p>售價 {Price(p.SalePrice)}　原價 <s>{Price(p.MarketPrice)}</s>{(p.AppOnly ? "（會員專屬）" : "")}</p>\n"
            : "<p>這是會員專屬商品，請登入會員或在 App 內查看。</p>\n");
        if (cat != null) b.Append($"<p>分類：<a href=\"{v.Link($"/tsindex.aspx?CatID={cat.CatID}")}\">{Viewer.E(cat.CatName)}</a></p>\n");
        b.Append($"<p><a href=\"{v.Link("/tsindex.aspx")}\">回商品列表</a></p>\n");
        return v.Page(p.ProdName, b.ToString());
    }
}
