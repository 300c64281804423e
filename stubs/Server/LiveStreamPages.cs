// Stands in for the channel's web site: the live stream's pages /App/AppLiveStream.aspx (the stream page the app's LiveStreamPage shows,
// with the global addToCart() its checkout button runs) and /App/AppLiveStreamVideo.aspx (the stream's video).
namespace Server;

public sealed class LiveStreamPages : IArea
{
    static string Status(LiveStream l) => DateTime.Now < l.BgTime ? "尚未開始" : DateTime.Now < l.EndTime ? "直播中" : "已結束";

    public void Map(WebApplication app, State s)
    {
        app.MapGet("/App/AppLiveStream.aspx", (int lsID) =>
        {
            lock (s)
            {
                var l = s.LiveStreams.FirstOrDefault(x => x.LsID == lsID && x.OrderSupplier == s.TalkID);
                if (l == null) return Notifications.Html("查無此直播", "<p>查無此直播。</p>", 404);
                // The product on sale in the stream: the channel's first product open to everyone.
                var p = s.Products.FirstOrDefault(x => !x.AppOnly);
                var body = $"<h1>{Notifications.E(l.LsName)}</h1>\n<p>{Status(l)}：{l.BgTime:yyyy/MM/dd HH:mm} ~ {l.EndTime:yyyy/MM/dd HH:mm}</p>\n" +
                    $"<p><img src=\"/TalkShoppingDataFile/TsLiveStream/{Notifications.E(l.LsPic)}\" width=\"320\" height=\"180\" alt=\"{Notifications.E(l.LsName)}\"></p>\n" +
                    $"<p><a href=\"{Notifications.E(l.VideoPath)}\">觀看直播影片</a></p>\n" +
                    (p == null ? "" : $"<p>直播商品：{Notifications.E(p.ProdName)} ${p.SalePrice}（原價 ${p.MarketPrice}）</p>\n<p id=\"cart\">購物車是空的</p>\n");
                var script = p == null ? "function addToCart() { }" :
                    $"var cartCount = 0; function addToCart() {{ cartCount++; document.getElementById('cart').textContent = '已加入購物車：' + {System.Text.Json.JsonSerializer.Serialize(p.ProdName)} + ' × ' + cartCount; }}";
                return Notifications.Html(l.LsName, body, script: script);
            }
        });

        app.MapGet("/App/AppLiveStreamVideo.aspx", (HttpContext h, int lsID) =>
        {
            lock (s)
            {
                var l = s.LiveStreams.FirstOrDefault(x => x.LsID == lsID);
                if (l == null) return Notifications.Html("查無此直播", "<p>查無此直播。</p>", 404);
                var uri = h.Origin() + l.VideoPath;
                return Notifications.Html(l.LsName + " 直播影片", $"<h1>{Notifications.E(l.LsName)}</h1>\n<p>{Status(l)}</p>\n<p>影片位址：{Notifications.E(uri)}</p>\n");
            }
        });
    }
}
