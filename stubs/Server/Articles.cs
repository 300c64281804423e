// Stands in for the app's backend: articles – the ArticleListPage search and the member-only article list files AppOnlyArticles_195_{page}.json.
using System.Text.Json;

namespace Server;

public partial class State
{
    /// <summary>Member-only articles published by now, newest first (the same set Core counts as AppOnlySumm's ArticleCnt).</summary>
    public IEnumerable<Article> AppOnlyArticles() =>
        Articles.Where(a => a.AppOnly && a.PublicTime <= DateTime.Now).OrderByDescending(a => a.PublicTime);
}

/// <summary>
/// An article search as the app's ArticleSearchApiRequest sends it: comma-joined lists, "" = no filter.
/// Kinds combine with AND, values of one kind with OR (any category, any tag, any keyword in the subject or text).
/// The time range is (PublicTimeBg, PublicTimeEnd]: a subscription's "看更多文章" passes CheckBgTime..FindArticleTime,
/// i.e. the articles published after CheckBgTime.
/// </summary>
public class ArticleSearch
{
    public string Cats { get; set; }
    public string Tags { get; set; }
    public string Years { get; set; }
    public string Editors { get; set; }
    public string Keyword { get; set; }
    public DateTime? PublicTimeBg { get; set; }
    public DateTime? PublicTimeEnd { get; set; }
    public int BgItem { get; set; }
    public int EndItem { get; set; }

    static string[] Split(string s) =>
        (s ?? "").Split([',', ' ', '\u3000'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    static int[] Ints(string s) => Split(s).Select(x => int.TryParse(x, out var i) ? i : int.MinValue).ToArray();
    static bool Set(DateTime? t) => t is { } v && v != default;

    public bool Matches(Article a)
    {
        var cats = Ints(Cats);
        var tags = Split(Tags);
        var years = Ints(Years);
        var editors = Ints(Editors);
        var keywords = Split(Keyword);
        return (cats.Length == 0 || cats.Contains(a.CatID))
            && (tags.Length == 0 || tags.Any(a.Tags.Contains))
            && (years.Length == 0 || years.Contains(a.PublicTime.Year))
            && (editors.Length == 0 || editors.Contains(a.EditorID))
            && (keywords.Length == 0 || keywords.Any(k =>
                (a.ArticleSubj ?? "").Contains(k, StringComparison.OrdinalIgnoreCase) || (a.ArticleText ?? "").Contains(k, StringComparison.OrdinalIgnoreCase)))
            && (!Set(PublicTimeBg) || a.PublicTime > PublicTimeBg.Value)
            && (!Set(PublicTimeEnd) || a.PublicTime <= PublicTimeEnd.Value);
    }

    public override string ToString() =>
        $"cats={Cats} tags={Tags} years={Years} editors={Editors} keyword={Keyword}" +
        (Set(PublicTimeBg) ? $" after={PublicTimeBg:MM-dd HH:mm}" : "") + (Set(PublicTimeEnd) ? $" until={PublicTimeEnd:MM-dd HH:mm}" : "") +
        $" items={BgItem}..{EndItem}";
}

public sealed class ArticleArea : IArea
{
    const int PageSize = 20;

    public void Seed(State s, JsonElement root)
    {
        var more = root.Find("Articles")?.Read<List<Article>>("Articles") ?? new();
        foreach (var a in more) a.PublicTime = s.At(a.PublicMin);
        s.Articles.AddRange(more);
    }

    public void Actions(Dictionary<string, ApiAction> actions)
    {
        actions["ArticleListPage"] = c =>
        {
            var q = c.Read<ArticleSearch>();
            var found = c.S.PublicArticles().Where(q.Matches).ToList();
            int bg = Math.Max(1, q.BgItem), take = Math.Max(0, q.EndItem - bg + 1);
            var page = found.Skip(bg - 1).Take(take).ToList();
            var hasMore = found.Count > bg - 1 + take;
            c.Note = $"{q} -> {found.Count} found, {page.Count} sent, hasMore={hasMore}";
            return Api.Ok(new
            {
                PageData = new { Articles = page.Select(a => c.S.ArticleModel(a, c.Origin)).ToList(), CreateTime = DateTime.Now, HasMore = hasMore },
            });
        };
    }

    public void Map(WebApplication app, State s)
    {
        // The app asks page 1, 2, ... (AppOnlyArticlesPage._page) while the previous page said HasMore.
        app.MapJson($"/AppCache/AppOnlyArticles_{s.TalkID}_{{page:int}}.json", s, h =>
        {
            var n = int.Parse((string)h.Request.RouteValues["page"]);
            if (n < 1) return null;
            var all = s.AppOnlyArticles().ToList();
            return new
            {
                Articles = all.Skip((n - 1) * PageSize).Take(PageSize).Select(a => new
                {
                    a.ArticleID, a.ArticleSubj, ArticlePic = State.PicUrl(h.Origin(), a.Pic), a.PublicTime, a.EditorID,
                    Pseudonym = s.Editors.FirstOrDefault(e => e.EditorID == a.EditorID)?.Pseudonym ?? "",
                }).ToList(),
                HasMore = all.Count > n * PageSize,
            };
        });
    }
}
