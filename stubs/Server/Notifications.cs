// Stands in for the app's backend: the channel's notifications (TalkNotificationList, TalkNotificationPage, the unread count TalkMsgNotReadCnt)
// and the channel site's notification page /App/AppNotification.aspx. Read state is kept per member, or per deviceID for a guest.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public partial class State
{
    public List<Notification> Notifications { get; set; } = new();
}

/// <summary>One notification: broadcast ("AppNotification", no MemberID) or a member's own ("MemNotification").</summary>
public class Notification
{
    public int NotifyID { get; set; }
    /// <summary>The member it is for; null = broadcast to everyone.</summary>
    public string MemberID { get; set; }
    public short ActionNo { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public string MessageFull { get; set; }
    /// <summary>Arguments kept as given (103: ActUrl, ActUrlText; a root-relative ActUrl is made absolute on this server).</summary>
    public JsonObject Args { get; set; }
    /// <summary>301: the live stream whose TsLiveStreamListVM is the args.</summary>
    public int LsID { get; set; }
    /// <summary>701: the articles of TodayNewArticles.</summary>
    public List<int> ArticleIDs { get; set; } = new();
    /// <summary>Members who had read it before the start.</summary>
    public List<string> ReadBy { get; set; } = new();
    public double StartMin { get; set; }
    public double EndMin { get; set; } = 43200;

    public string NotifyKind => MemberID == null ? "AppNotification" : "MemNotification";
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    /// <summary>Reader ("M:memberID" or "D:deviceID") → when it was read.</summary>
    public Dictionary<string, DateTime> Reads { get; } = new();
}

public sealed class Notifications : IArea
{
    static readonly Dictionary<short, string> Desc = new()
    {
        [101] = "活動通知", [102] = "圖文訊息", [103] = "場次拍品清單", [199] = "官方帳號通知", [301] = "直播通知", [701] = "訂閱文章通知",
        [801] = "好友通知", [802] = "訂單通知", [803] = "系統通知", [851] = "得標通知", [861] = "線上留言通知",
    };

    public void Seed(State s, JsonElement root)
    {
        s.Notifications = root.Find("Notifications")?.Read<List<Notification>>("Items") ?? new();
        foreach (var n in s.Notifications)
        {
            n.Message ??= n.Title;
            n.MessageFull ??= n.Message;
            (n.StartTime, n.EndTime) = (s.At(n.StartMin), s.At(n.EndMin));
            foreach (var m in n.ReadBy) n.Reads["M:" + m] = n.StartTime.AddMinutes(5);
        }
    }

    static string Reader(string memberID, string deviceID) => memberID != "" ? "M:" + memberID : "D:" + deviceID;

    /// <summary>What this member (or a guest, "") sees now: broadcast ones and the member's own, newest first.</summary>
    static IEnumerable<Notification> Visible(State s, string memberID) => s.Notifications
        .Where(n => n.StartTime <= DateTime.Now && n.EndTime > DateTime.Now && (n.MemberID == null || (memberID != "" && n.MemberID == memberID)))
        .OrderByDescending(n => n.StartTime).ThenByDescending(n => n.NotifyID);

    public void Actions(Dictionary<string, ApiAction> actions)
    {
        actions["TalkNotificationList"] = c =>
        {
            var memberID = c.Str("memberID");
            if (memberID != "" && c.S.FindMember(memberID) == null) return Api.Fail(ErrorCodes.NoData, "查無會員資料！");
            var deviceID = c.S.TouchDevice(c.Device).DeviceID;
            int bg = Math.Max(1, c.Int("bgItem")), end = c.Int("endItem");
            if (end < bg) end = bg + 19;
            var all = Visible(c.S, memberID).ToList();
            var reader = Reader(memberID, deviceID);
            var page = all.Skip(bg - 1).Take(end - bg + 1).Select(n => Model(c.S, n, reader, c.Origin)).ToList();
            c.Note = $"{(memberID == "" ? "device=" + deviceID : "member=" + memberID)} items {bg}-{end} of {all.Count}, unread {all.Count(n => !n.Reads.ContainsKey(reader))}";
            return Api.Ok(new { TalkNotifications = page, HasMore = all.Count > end });
        };
        actions["TalkNotificationPage"] = c =>
        {
            var memberID = c.Str("memberID");
            if (memberID != "" && c.S.FindMember(memberID) == null) return Api.Fail(ErrorCodes.NoData, "查無會員資料！");
            var deviceID = c.S.TouchDevice(c.Device).DeviceID;
            int id = c.Int("notifyID");
            var n = c.S.Notifications.FirstOrDefault(x => x.NotifyID == id && string.Equals(x.NotifyKind, c.Str("notifyKind"), StringComparison.OrdinalIgnoreCase));
            c.Note = $"{c.Str("notifyKind")} {id} {(memberID == "" ? "device=" + deviceID : "member=" + memberID)}";
            if (n == null || n.StartTime > DateTime.Now) return Api.Fail(ErrorCodes.NoData, "查無此通知！");
            if (n.MemberID != null && n.MemberID != memberID) return Api.Fail(ErrorCodes.NoData, memberID == "" ? "請先登入會員！" : "這則通知不是您的！");
            var reader = Reader(memberID, deviceID);
            if (n.Reads.TryAdd(reader, DateTime.Now)) c.Note += " marked read";
            return Api.Ok(new { PageData = Model(c.S, n, reader, c.Origin) });
        };
    }

    static object Model(State s, Notification n, string reader, string origin) => new
    {
        n.NotifyKind, n.NotifyID, n.Title, n.Message, n.MessageFull, n.ActionNo, ActionNoDesc = Desc.GetValueOrDefault(n.ActionNo, ""),
        ArgsJsonString = Args(s, n, origin), n.StartTime, n.EndTime, ReadTime = n.Reads.TryGetValue(reader, out var t) ? t : (DateTime?)null,
    };

    /// <summary>The notification's arguments as the app parses them, computed now (absolute URLs on this server).</summary>
    static string Args(State s, Notification n, string origin)
    {
        if (n.LsID != 0 && s.LiveStreams.FirstOrDefault(l => l.LsID == n.LsID) is { } l)
            return JsonSerializer.Serialize(new { l.LsID, l.OrderSupplier, l.LsName, l.LsPic, VideoUri = origin + l.VideoPath, l.BgTime, l.EndTime }, Json.Options);
        if (n.ArticleIDs.Count > 0)
            return JsonSerializer.Serialize(new
            {
                TodayNewArticles = n.ArticleIDs.Select(id => s.Articles.FirstOrDefault(a => a.ArticleID == id))
                    .Where(a => a != null && a.PublicTime <= DateTime.Now).Select(a => s.ArticleModel(a, origin)).ToList(),
            }, Json.Options);
        if (n.Args == null) return null;
        var args = (JsonObject)n.Args.DeepClone();
        if (((string)args["ActUrl"])?.StartsWith("/") == true) args["ActUrl"] = origin + (string)args["ActUrl"];
        return args.ToJsonString(Json.Options);
    }

    public void Count(State s, Counts c)
    {
        var reader = Reader(c.MemberID, c.DeviceID);
        c.TalkMsgNotReadCnt += Visible(s, c.MemberID).Count(n => !n.Reads.ContainsKey(reader));
    }

    public void Map(WebApplication app, State s)
    {
        // The 103 page's WebView: a broadcast notification's full message.
        app.MapGet("/App/AppNotification.aspx", (int notifyID) =>
        {
            lock (s)
            {
                var n = Visible(s, "").FirstOrDefault(x => x.NotifyID == notifyID);
                if (n == null) return Html("查無此通知", "<p>查無此通知。</p>", 404);
                var text = string.Join("", (n.MessageFull ?? "").Split('\n').Select(p => $"<p>{E(p)}</p>\n"));
                return Html(n.Title, $"<h1>{E(n.Title)}</h1>\n<p>{n.StartTime:yyyy/MM/dd HH:mm}</p>\n{text}");
            }
        });
    }

    public static string E(string v) => WebUtility.HtmlEncode(v ?? "");

    /// <summary>A plain HTML page (the notification, online-message and live-stream pages).</summary>
    public static IResult Html(string title, string body, int status = 200, string script = "") => Results.Content(
        "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" +
        $"<title>{E(title)}</title>{(script == "" ? "" : $"\n<script>{script}</script>")}</head>\n<body>\n{body}</body></html>\n",
        "text/html; charset=utf-8", Encoding.UTF8, status);
}
