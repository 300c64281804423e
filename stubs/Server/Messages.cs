// Stands in for the app's online-message site (/AppOnlineMessage/): a member's messages with the staff (Member page, Message/Send,
// the pictures sent) and the unread count OnlineMessageUnreadCnt (staff messages unread until the member's page is opened).
using System.Text.Json;

namespace Server;

public partial class State
{
    public List<OnlineMessage> OnlineMessages { get; set; } = new();
}

/// <summary>One message between a member and the staff. MsgFrom as the app's MsgFrom: 255 會員, 1 總管理人員, 2 編輯.</summary>
public class OnlineMessage
{
    public const byte FromMember = 0xFF;
    public int MsgID { get; set; }
    public string MemberID { get; set; }
    public byte MsgFrom { get; set; } = FromMember;
    /// <summary>1 text, 2 picture.</summary>
    public byte MsgType { get; set; } = 1;
    public string Text { get; set; }
    public byte[] Pic { get; set; }
    public int PicWidth { get; set; }
    public int PicHeight { get; set; }
    public double SendMin { get; set; }
    /// <summary>Seed: the member had already seen it.</summary>
    public bool Read { get; set; }
    public DateTime SendTime { get; set; }
    /// <summary>A staff message's: when the member's page showed it (null = unread).</summary>
    public DateTime? ReadTime { get; set; }
}

public sealed class Messages : IArea
{
    public void Seed(State s, JsonElement root)
    {
        s.OnlineMessages = root.Find("Messages")?.Read<List<OnlineMessage>>("Items") ?? new();
        int id = 0;
        foreach (var m in s.OnlineMessages)
        {
            m.MsgID = ++id;
            m.SendTime = s.At(m.SendMin);
            if (m.Read || m.MsgFrom == OnlineMessage.FromMember) m.ReadTime = m.SendTime.AddMinutes(1);
        }
    }

    public void Count(State s, Counts c)
    {
        if (c.MemberID != "") c.OnlineMessageUnreadCnt += s.OnlineMessages.Count(m => m.MemberID == c.MemberID && m.ReadTime == null);
    }

    public void Map(WebApplication app, State s)
    {
        // The app's URL: Member?TalkID=195&EncryptMemberID={UrlEncode(Member.MemberID)}&Now=yyyyMMddHHmmss.
        app.MapGet("/AppOnlineMessage/Member", (HttpContext h) =>
        {
            lock (s)
            {
                var member = s.FindMember(h.Request.Query["EncryptMemberID"]);
                if (member == null || h.Request.Query["TalkID"] != s.TalkID.ToString()) return Notifications.Html("線上留言", "<p>查無會員資料。</p>", 404);
                var list = s.OnlineMessages.Where(m => m.MemberID == member.MemberID).OrderBy(m => m.SendTime).ThenBy(m => m.MsgID).ToList();
                var body = $"<h1>線上留言</h1>\n<p>{Notifications.E(member.Name)} 您好，有任何問題都可以在這裡留言給我們。</p>\n" +
                    (list.Count == 0 ? "<p>目前沒有任何留言。</p>\n" : string.Join("", list.Select(Row)));
                var opened = 0;
                foreach (var m in list.Where(m => m.ReadTime == null)) { m.ReadTime = DateTime.Now; opened++; }
                Console.WriteLine($"Web OnlineMessage member={member.MemberID} messages={list.Count} staff messages read now={opened}");
                // doNotShoot: the app sets it true while its side menu covers the page; the page refreshes itself only while it is false.
                return Notifications.Html("線上留言", body, script: "var doNotShoot = false; setInterval(function () { if (!doNotShoot) location.reload(); }, 60000);");
            }
        });

        app.MapPost("/AppOnlineMessage/Message/Send", async (HttpContext h) =>
        {
            string text = await new StreamReader(h.Request.Body).ReadToEndAsync();
            lock (s)
            {
                var (ok, note) = Send(s, h.Request.Query["EncryptMemberID"], text);
                Console.WriteLine($"Web Message/Send {note} -> {(ok ? "true" : "false")}");
                return Results.Text(ok ? "true" : "false");
            }
        });

        app.MapGet("/AppOnlineMessage/Pic/{id:int}.jpg", (int id) =>
        {
            lock (s) return s.OnlineMessages.FirstOrDefault(m => m.MsgID == id)?.Pic is { } pic ? Results.Bytes(pic, "image/jpeg") : Results.NotFound();
        });
    }

    static string Row(OnlineMessage m)
    {
        var who = m.MsgFrom == OnlineMessage.FromMember ? "我" : m.MsgFrom == 1 ? "客服" : "編輯";
        var cont = m.MsgType == 2
            ? $"<img src=\"/AppOnlineMessage/Pic/{m.MsgID}.jpg\" width=\"{m.PicWidth}\" height=\"{m.PicHeight}\" style=\"max-width:100%;height:auto\" alt=\"圖片\"><br>圖片 {m.PicWidth}x{m.PicHeight}"
            : Notifications.E(m.Text).Replace("\n", "<br>");
        var cls = m.MsgFrom == OnlineMessage.FromMember ? "member" : "staff";
        var unread = m.ReadTime == null ? "（新）" : "";
        return $"<div class=\"{cls}\" id=\"msg{m.MsgID}\"><p>{who} {m.SendTime:yyyy/MM/dd HH:mm}{unread}</p><p>{cont}</p></div>\n";
    }

    /// <summary>Stores the member's message (PascalCase MessageCreateViewModel); text must be non-empty, a picture a JPEG.</summary>
    static (bool, string) Send(State s, string encryptMemberID, string text)
    {
        var member = s.FindMember(encryptMemberID);
        if (member == null) return (false, $"unknown member '{encryptMemberID}'");
        JsonElement b;
        try { using var doc = JsonDocument.Parse(text); b = doc.RootElement.Clone(); }
        catch (JsonException) { return (false, $"member={member.MemberID} body is not JSON"); }
        if (b.Read<int>("TalkID") != s.TalkID) return (false, $"member={member.MemberID} talkID={b.Read<int>("TalkID")}");
        var from = b.Read<byte>("MsgFrom");
        var m = new OnlineMessage
        {
            MsgID = s.OnlineMessages.Count == 0 ? 1 : s.OnlineMessages.Max(x => x.MsgID) + 1, MemberID = member.MemberID,
            MsgFrom = from is 1 or 2 ? from : OnlineMessage.FromMember, MsgType = b.Read<byte>("MsgType"),
            SendTime = b.Read<DateTime>("SendTime") is var t && t.Year > 1 ? t : DateTime.Now,
        };
        if (m.MsgFrom == OnlineMessage.FromMember) m.ReadTime = DateTime.Now;
        string note = $"member={member.MemberID} from={m.MsgFrom}";
        if (m.MsgType == 1)
        {
            m.Text = b.Read<string>("MsgCont");
            if (string.IsNullOrWhiteSpace(m.Text)) return (false, note + " empty text");
            note += $" text \"{m.Text}\"";
        }
        else if (m.MsgType == 2)
        {
            var b64 = b.Read<string>("MsgPicBase64") is { Length: > 0 } p ? p : b.Read<string>("MsgCont");
            try { m.Pic = Convert.FromBase64String(b64 ?? ""); } catch (FormatException) { return (false, note + " picture is not base64"); }
            if (JpegSize(m.Pic) is not var (w, hgt)) return (false, note + $" picture is not a JPEG ({m.Pic.Length} bytes)");
            (m.PicWidth, m.PicHeight) = (w, hgt);
            note += $" picture {w}x{hgt} ({m.Pic.Length / 1024} KB, .{b.Read<string>("MsgPicExt")})";
        }
        else return (false, note + $" unknown MsgType {m.MsgType}");
        s.OnlineMessages.Add(m);
        return (true, note + $" stored as {m.MsgID}");
    }

    /// <summary>A JPEG's width and height from its SOF marker; null when the bytes are not a JPEG.</summary>
    static (int, int)? JpegSize(byte[] j)
    {
        if (j.Length < 4 || j[0] != 0xFF || j[1] != 0xD8) return null;
        for (int i = 2; i + 8 < j.Length;)
        {
            if (j[i] != 0xFF) return null;
            byte mk = j[i + 1];
            if (mk == 0xFF) { i++; continue; }
            if (mk == 0x01 || mk is >= 0xD0 and <= 0xD7) { i += 2; continue; }
            if (mk is >= 0xC0 and <= 0xCF && mk != 0xC4 && mk != 0xC8 && mk != 0xCC)
                return ((j[i + 7] << 8) | j[i + 8], (j[i + 5] << 8) | j[i + 6]);
            i += 2 + ((j[i + 2] << 8) | j[i + 3]);
        }
        return null;
    }
}
