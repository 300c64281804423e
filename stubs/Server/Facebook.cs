// Stands in for the app's backend side of Facebook sign-in: a plain stand-in of the sign-in service (not a rebuild of it),
// reached through TALKAPP_SERVER: the OAuth dialog (/dialog/oauth, /v{version}/dialog/oauth) asks the person's name, e-mail
// and gender and redirects to redirect_uri#access_token=T; Graph's /me (/v{version}/me) answers that person for the token;
// /connect/login_success.html is the plain page the app passes as redirect_uri.
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Server;

public partial class State
{
    /// <summary>The Facebook stand-in's access tokens → the person who signed in on its dialog.</summary>
    public Dictionary<string, FacebookPerson> FacebookTokens { get; } = new();
}

public class FacebookPerson
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Gender { get; set; }
    public string Email { get; set; }
}

public sealed class Facebook : IArea
{
    public void Map(WebApplication app, State s)
    {
        IResult Dialog(HttpContext h)
        {
            var q = h.Request.Query;
            string Q(string k) => q[k].FirstOrDefault()?.Trim() ?? "";
            var redirect = Q("redirect_uri");
            if (!Uri.TryCreate(redirect, UriKind.Absolute, out _))
                return Accounts.Html("Facebook 登入", "<h1>Facebook 登入</h1><p>缺少或無效的 redirect_uri。</p>");
            string name = Q("name"), email = Q("email"), gender = Q("gender");
            if (!q.ContainsKey("name") && !q.ContainsKey("email")) return DialogForm(q, name, email, gender, "");
            if (name == "" || !email.Contains('@') || gender is not ("male" or "female"))
                return DialogForm(q, name, email, gender, "請輸入姓名、EMail 並選擇性別。");
            var person = new FacebookPerson { Id = IdOf(email), Name = name, Gender = gender, Email = email };
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            lock (s) s.FacebookTokens[token] = person;
            Console.WriteLine($"Facebook dialog {email} -> id={person.Id} token={token}");
            return Results.Redirect($"{redirect.Split('#')[0]}#access_token={token}&expires_in=3600");
        }
        app.MapGet("/dialog/oauth", Dialog);
        app.MapGet("/v{version}/dialog/oauth", Dialog);

        IResult Me(HttpContext h)
        {
            var token = h.Request.Query["access_token"].FirstOrDefault() ?? "";
            FacebookPerson p;
            lock (s) s.FacebookTokens.TryGetValue(token, out p);
            if (p == null)
            {
                Console.WriteLine("Facebook me -> refused: unknown token");
                return Results.Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, statusCode: 400);
            }
            var fields = (h.Request.Query["fields"].FirstOrDefault() ?? "id,name").Split(',', StringSplitOptions.TrimEntries);
            var all = new Dictionary<string, string> { ["id"] = p.Id, ["name"] = p.Name, ["gender"] = p.Gender, ["email"] = p.Email };
            Console.WriteLine($"Facebook me -> id={p.Id} {p.Email}");
            return Results.Json(all.Where(f => f.Key == "id" || fields.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value));
        }
        app.MapGet("/me", Me);
        app.MapGet("/v{version}/me", Me);

        app.MapGet("/connect/login_success.html", () => Accounts.Html("Success", "<p>Success</p>"));
    }

    /// <summary>The person's Facebook id: 15 digits derived from the e-mail, so the same e-mail always gets the same id.</summary>
    static string IdOf(string email) =>
        (100000000000000UL + BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))) % 900000000000000UL).ToString();

    static IResult DialogForm(IQueryCollection q, string name, string email, string gender, string message)
    {
        string E(string v) => WebUtility.HtmlEncode(v);
        var hidden = string.Concat(new[] { "client_id", "redirect_uri", "response_type", "scope" }
            .Where(q.ContainsKey).Select(k => $"<input type=\"hidden\" name=\"{k}\" value=\"{E(q[k].FirstOrDefault() ?? "")}\">\n"));
        string Checked(string g) => gender == g ? " checked" : "";
        return Accounts.Html("Facebook 登入", $"""
            <h1>Facebook 登入（替身）</h1>
            {(message == "" ? "" : $"<p class=\"message\">{E(message)}</p>")}
            <form method="get">
            {hidden}<p><label>姓名 <input type="text" name="name" value="{E(name)}"></label></p>
            <p><label>EMail <input type="email" name="email" value="{E(email)}"></label></p>
            <p>性別 <label><input type="radio" name="gender" value="male"{Checked("male")}> 男</label>
            <label><input type="radio" name="gender" value="female"{Checked("female")}> 女</label></p>
            <p><button type="submit">登入</button></p>
            </form>
            """);
    }
}
