// Stands in for the app's backend: accounts (web sign-in tickets and the member site's sign-in pages, e-mail sign-in,
// sign-out, registration, forgotten password, Facebook sign-in). Members themselves are seeded in Core.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;

namespace Server;

public partial class State
{
    /// <summary>Web sign-in tickets by LoginID (WebLoginCreate → the member site binds a member → WebLoginGet uses it once).</summary>
    public Dictionary<string, WebLoginTicket> WebLogins { get; } = new();
    public double WebLoginMinutes { get; set; } = 60;
    /// <summary>The mails the backend has sent (ForgetPassword).</summary>
    public List<SentMail> SentMails { get; } = new();

    public Member FindMemberByEMail(string eMail) =>
        string.IsNullOrWhiteSpace(eMail) ? null : Members.FirstOrDefault(m => string.Equals(m.EMail, eMail.Trim(), StringComparison.OrdinalIgnoreCase));
}

public class WebLoginTicket
{
    public string LoginID { get; set; }
    public string DeviceID { get; set; }
    public DateTime Expires { get; set; }
    /// <summary>The member who signed in on the site with this ticket ("" = not yet).</summary>
    public string MemberID { get; set; } = "";
}

public class SentMail
{
    public string To { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
    public DateTime SentTime { get; set; }
}

public sealed class Accounts : IArea
{
    public void Seed(State s, JsonElement root)
    {
        if (root.Find("Accounts") is { } a && a.Read<double>("WebLoginMinutes") is > 0 and var min) s.WebLoginMinutes = min;
    }

    public void Actions(Dictionary<string, ApiAction> actions)
    {
        actions["WebLoginCreate"] = c =>
        {
            var d = c.Device;
            c.S.TouchDevice(d);
            var t = new WebLoginTicket { LoginID = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(), DeviceID = d.DeviceID, Expires = DateTime.Now.AddMinutes(c.S.WebLoginMinutes) };
            foreach (var old in c.S.WebLogins.Values.Where(x => x.Expires < DateTime.Now).ToList()) c.S.WebLogins.Remove(old.LoginID);
            c.S.WebLogins[t.LoginID] = t;
            c.Note = $"device={d.DeviceID} loginID={t.LoginID} until {t.Expires:HH:mm:ss}";
            return Api.Ok(new { t.LoginID });
        };
        actions["WebLoginGet"] = c =>
        {
            var id = c.Str("loginID");
            c.Note = $"loginID={id}";
            if (!c.S.WebLogins.TryGetValue(id, out var t) || t.Expires < DateTime.Now)
                return Api.Fail(ErrorCodes.NoData, "登入連結已失效，請重新登入。");
            var m = c.S.FindMember(t.MemberID);
            if (m == null) return Api.Fail(ErrorCodes.NoData, "尚未完成登入，請重新登入。");
            c.S.WebLogins.Remove(id);
            return SignedIn(c, m);
        };
        actions["Login"] = c =>
        {
            var m = c.S.FindMemberByEMail(c.Str("eMail"));
            c.Note = $"eMail={c.Str("eMail")}";
            if (m == null) return Api.Fail(ErrorCodes.NoData, "此 EMail 尚未註冊。");
            if (m.Password != c.Str("password")) return Api.Fail(ErrorCodes.PasswordIncorrect, "密碼錯誤，請重新輸入。");
            return SignedIn(c, m);
        };
        actions["Logout"] = c =>
        {
            var rec = c.S.TouchDevice(c.Device);
            c.Note = $"device={rec.DeviceID} member={(rec.MemberID == "" ? "-" : rec.MemberID)} signed out";
            rec.MemberID = "";
            return Api.Ok();
        };
        actions["Registration"] = c =>
        {
            var m = c.Read<Member>("member") ?? new Member();
            m.EMail = m.EMail?.Trim() ?? "";
            c.Note = $"eMail={m.EMail}";
            if (m.EMail == "" || string.IsNullOrEmpty(m.Password)) return Api.Fail(ErrorCodes.Para_Incompatible, "EMail 與密碼必須填寫。");
            if (c.S.FindMemberByEMail(m.EMail) != null) return Api.Fail(ErrorCodes.MemberEMailExist, "此 EMail 已註冊，請直接登入或使用忘記密碼。");
            m.FacebookID = null;
            return SignedIn(c, AddMember(c.S, m));
        };
        actions["ForgetPassword"] = c =>
        {
            var m = c.S.FindMemberByEMail(c.Str("eMail"));
            c.Note = $"eMail={c.Str("eMail")}";
            if (m == null) return Api.Fail(ErrorCodes.NoData, "查無此 EMail 的會員資料。");
            var mail = new SentMail
            {
                To = m.EMail, Subject = "密碼通知", SentTime = DateTime.Now,
                Body = $"{m.Name} 您好：您的登入密碼為 {m.Password}，請使用此密碼重新登入。",
            };
            c.S.SentMails.Add(mail);
            Console.WriteLine($"Mail to {mail.To} at {mail.SentTime:HH:mm:ss} [{mail.Subject}] {mail.Body}");
            c.Note += $" mail sent (mails={c.S.SentMails.Count})";
            return Api.Ok();
        };
        actions["FacebookLogin"] = c =>
        {
            var fbID = c.Str("facebookID");
            var eMail = c.Str("eMail").Trim();
            c.Note = $"facebookID={fbID} eMail={eMail}";
            if (fbID == "") return Api.Fail(ErrorCodes.Para_Incompatible, "Facebook 登入失敗，請重新嘗試。");
            var m = c.S.Members.FirstOrDefault(x => x.FacebookID == fbID);
            if (m != null) c.Note += " found by facebookID";
            else if ((m = c.S.FindMemberByEMail(eMail)) != null)
            {
                m.FacebookID = fbID;
                c.Note += " found by e-mail";
            }
            else
            {
                m = AddMember(c.S, new Member { Name = c.Str("name"), Sex = c.Str("sex"), EMail = eMail, Password = c.Str("password"), Phone = "", Addr = "", FacebookID = fbID });
                c.Note += " created";
            }
            return SignedIn(c, m);
        };
    }

    /// <summary>Links the device to the member and answers the member as the app's Member (no password sent back).</summary>
    static System.Text.Json.Nodes.JsonObject SignedIn(Call c, Member m)
    {
        var rec = c.S.TouchDevice(c.Device);
        rec.MemberID = m.MemberID;
        c.Note += $" -> member={m.MemberID} device={rec.DeviceID}";
        return Api.Ok(new { Member = new { m.MemberID, m.WebMemberInfo, m.Name, m.Sex, m.EMail, Password = (string)null, m.Phone, m.AddrZipID, m.Addr } });
    }

    static Member AddMember(State s, Member m)
    {
        const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        do m.MemberID = "M" + new string(RandomNumberGenerator.GetItems<char>(chars, 5));
        while (s.FindMember(m.MemberID) != null);
        m.WebMemberInfo = "TalkMember=" + Convert.ToHexString(RandomNumberGenerator.GetBytes(10)).ToLowerInvariant();
        s.Members.Add(m);
        return m;
    }

    public void Map(WebApplication app, State s)
    {
        // The member site's sign-in form for a web sign-in ticket; submitted with GET to itself.
        app.MapGet("/Member/Login.aspx", (HttpContext h) =>
        {
            var q = h.Request.Query;
            string loginID = q["AppLoginID"].FirstOrDefault() is { Length: > 0 } id ? id : h.Request.Cookies["AppLoginID"] ?? "";
            string eMail = q["EMail"].FirstOrDefault()?.Trim() ?? "", password = q["Password"].FirstOrDefault() ?? "";
            if (!q.ContainsKey("EMail") && !q.ContainsKey("Password")) return LoginForm(loginID, "", "");
            lock (s)
            {
                if (!s.WebLogins.TryGetValue(loginID, out var t) || t.Expires < DateTime.Now)
                {
                    Console.WriteLine($"Site Login.aspx loginID={loginID} -> refused: no such ticket");
                    return LoginForm(loginID, eMail, "登入連結已失效，請回到 App 重新登入。");
                }
                var m = s.FindMemberByEMail(eMail);
                if (m == null || m.Password != password)
                {
                    Console.WriteLine($"Site Login.aspx loginID={loginID} eMail={eMail} -> refused: wrong e-mail or password");
                    return LoginForm(loginID, eMail, eMail == "" || password == "" ? "請輸入 EMail 與密碼。" : "帳號或密碼錯誤，請重新輸入。");
                }
                t.MemberID = m.MemberID;
                Console.WriteLine($"Site Login.aspx loginID={loginID} -> member={m.MemberID}, to AppIsOk.aspx");
            }
            return Results.Redirect(h.Origin() + "/Member/AppIsOk.aspx");
        });
        app.MapGet("/Member/AppIsOk.aspx", () => Html("登入成功", "<h1>登入成功</h1><p>您已登入會員，請回到 App。</p>"));
    }

    static IResult LoginForm(string loginID, string eMail, string message) => Html("會員登入", $"""
        <h1>會員登入</h1>
        {(message == "" ? "" : $"<p class=\"message\">{WebUtility.HtmlEncode(message)}</p>")}
        <form method="get" action="/Member/Login.aspx">
        <input type="hidden" name="AppLoginID" value="{WebUtility.HtmlEncode(loginID)}">
        <p><label>EMail <input type="email" name="EMail" value="{WebUtility.HtmlEncode(eMail)}"></label></p>
        <p><label>密碼 <input type="password" name="Password"></label></p>
        <p><button type="submit">登入</button></p>
        </form>
        """);

    internal static IResult Html(string title, string body) => Results.Content(
        $"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head>\n<body>\n{body}\n</body></html>\n",
        "text/html; charset=utf-8");
}
