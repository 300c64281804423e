// Stands in for the app's backend: article subscriptions (saved article searches per member, their new-article counts).
using System.Text.Json;

namespace Server;

public partial class State
{
    public List<ArticleSubscribe> ArticleSubscribes { get; set; } = new();
}

/// <summary>One member's subscription: its conditions as ids (categories, tags, editors) and keywords.</summary>
public class ArticleSubscribe
{
    public int SubscribeID { get; set; }
    public string MemberID { get; set; }
    public string SubscribeTitle { get; set; }
    public string SubscribeDesc { get; set; }
    public List<int> Cats { get; set; } = new();
    public List<string> Tags { get; set; } = new();
    public List<int> Editors { get; set; } = new();
    public List<string> Keywords { get; set; } = new();
    public double CreateMin { get; set; }
    public double CheckBgMin { get; set; }
    public DateTime CreateTime { get; set; }
    /// <summary>New articles are those published after this.</summary>
    public DateTime CheckBgTime { get; set; }
    /// <summary>Up to when ArticleSubscribePage last looked (ArticleSubscribeViewed moves CheckBgTime here).</summary>
    public DateTime? FindArticleTime { get; set; }
}

public sealed class Subscriptions : IArea
{
    /// <summary>How many of the new articles ArticleSubscribePage returns; the app offers "看更多文章" for the rest.</summary>
    const int PageArticles = 5;

    /// <summary>The subscription as the app sends it (Models/ArticleSubscription.cs, camelCase).</summary>
    sealed class SubscribeIn
    {
        public string SubscribeTitle { get; set; }
        public string SubscribeDesc { get; set; }
        public List<Catalog> ArticleCats { get; set; }
        public List<Tag> ArticleTags { get; set; }
        public List<Editor> ArticleEditors { get; set; }
        public List<string> ArticleKeywords { get; set; }
    }

    public void Seed(State s, JsonElement root)
    {
        s.ArticleSubscribes = root.Find("Subscriptions")?.Read<List<ArticleSubscribe>>("ArticleSubscribes") ?? new();
        foreach (var a in s.ArticleSubscribes) (a.CreateTime, a.CheckBgTime) = (s.At(a.CreateMin), s.At(a.CheckBgMin));
    }

    public void Actions(Dictionary<string, ApiAction> actions)
    {
        actions["AddArticleSubscribe"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            if (m == null) return Api.Fail(ErrorCodes.NoData, "查無會員資料！");
            var i = c.Read<SubscribeIn>("subscribe") ?? new SubscribeIn();
            var sub = new ArticleSubscribe
            {
                SubscribeID = c.S.ArticleSubscribes.Select(x => x.SubscribeID).DefaultIfEmpty(0).Max() + 1,
                MemberID = m.MemberID,
                SubscribeTitle = i.SubscribeTitle?.Trim() ?? "",
                Cats = (i.ArticleCats ?? new()).Select(x => x.CatID).Where(id => c.S.ArticleCats.Any(x => x.CatID == id)).Distinct().ToList(),
                Tags = (i.ArticleTags ?? new()).Select(x => x.TagID).Where(id => c.S.ArticleTags.Any(x => x.TagID == id)).Distinct().ToList(),
                Editors = (i.ArticleEditors ?? new()).Select(x => x.EditorID).Where(id => c.S.Editors.Any(x => x.EditorID == id)).Distinct().ToList(),
                Keywords = (i.ArticleKeywords ?? new()).Select(k => k?.Trim()).Where(k => !string.IsNullOrEmpty(k)).Distinct().ToList(),
                CreateTime = DateTime.Now,
            };
            sub.CheckBgTime = sub.CreateTime;
            if (sub.SubscribeTitle == "") return Api.Fail(ErrorCodes.ProcFail, "未填寫訂閱標題。");
            if (sub.Cats.Count + sub.Tags.Count + sub.Editors.Count + sub.Keywords.Count == 0) return Api.Fail(ErrorCodes.ProcFail, "未選取任何搜尋條件。");
            sub.SubscribeDesc = string.IsNullOrWhiteSpace(i.SubscribeDesc) ? string.Join(",", Names(c.S, sub)) : i.SubscribeDesc.Trim();
            c.S.ArticleSubscribes.Add(sub);
            c.Note = $"member={m.MemberID} id={sub.SubscribeID} \"{sub.SubscribeTitle}\" ({sub.SubscribeDesc})";
            return Api.Ok();
        };
        actions["ArticleSubscribeList"] = c =>
        {
            var m = c.S.FindMember(c.Str("memberID"));
            if (m == null) return Api.Fail(ErrorCodes.NoData, "查無會員資料！");
            int bg = Math.Max(1, c.Int("bgItem")), end = c.Int("endItem") < 1 ? bg + 19 : c.Int("endItem");
            var all = c.S.ArticleSubscribes.Where(x => x.MemberID == m.MemberID).OrderByDescending(x => x.CreateTime).ThenByDescending(x => x.SubscribeID).ToList();
            var now = DateTime.Now;
            var page = all.Skip(bg - 1).Take(Math.Max(0, end - bg + 1)).Select(x => Model(c.S, x, now, null)).ToList();
            c.Note = $"member={m.MemberID} items {bg}..{end} of {all.Count}";
            return Api.Ok(new { ArticleSubscribes = page, HasMore = all.Count > end });
        };
        actions["ArticleSubscribePage"] = c =>
        {
            var sub = Own(c, out var refused);
            if (sub == null) return refused;
            var now = DateTime.Now;
            sub.FindArticleTime = now;
            c.Note = $"member={sub.MemberID} id={sub.SubscribeID} new={Found(c.S, sub, now).Count()}";
            return Api.Ok(new { ArticleSubscribe = Model(c.S, sub, now, c.Origin) });
        };
        actions["ArticleSubscribeViewed"] = c =>
        {
            var sub = Own(c, out var refused);
            if (sub == null) return refused;
            sub.CheckBgTime = sub.FindArticleTime ?? DateTime.Now;
            c.Note = $"member={sub.MemberID} id={sub.SubscribeID} checked up to {sub.CheckBgTime:HH:mm:ss}";
            return Api.Ok();
        };
        actions["DeleteArticleSubscribe"] = c =>
        {
            var sub = Own(c, out var refused);
            if (sub == null) return refused;
            c.S.ArticleSubscribes.Remove(sub);
            c.Note = $"member={sub.MemberID} id={sub.SubscribeID}";
            return Api.Ok();
        };
    }

    public void Count(State s, Counts c)
    {
        if (c.MemberID == "") return;
        var now = DateTime.Now;
        c.FindArticleCntSum += s.ArticleSubscribes.Where(x => x.MemberID == c.MemberID).Sum(x => Found(s, x, now).Count());
    }

    /// <summary>The member's own subscription named in the body; else null and the refusal.</summary>
    static ArticleSubscribe Own(Call c, out System.Text.Json.Nodes.JsonObject refused)
    {
        refused = null;
        var m = c.S.FindMember(c.Str("memberID"));
        if (m == null) { refused = Api.Fail(ErrorCodes.NoData, "查無會員資料！"); return null; }
        var id = c.Int("subscribeID");
        var sub = c.S.ArticleSubscribes.FirstOrDefault(x => x.SubscribeID == id && x.MemberID == m.MemberID);
        if (sub == null)
        {
            c.Note = $"member={m.MemberID} id={id}";
            refused = Api.Fail(ErrorCodes.NoData, "查無此訂閱記錄！");
        }
        return sub;
    }

    /// <summary>Public articles published after CheckBgTime and by `now` that match the subscription, by the article list's own filter.</summary>
    static IEnumerable<Article> Found(State s, ArticleSubscribe sub, DateTime now)
    {
        var search = new ArticleSearch
        {
            Cats = string.Join(",", sub.Cats), Tags = string.Join(",", sub.Tags), Editors = string.Join(",", sub.Editors),
            Keyword = string.Join(",", sub.Keywords), PublicTimeBg = sub.CheckBgTime, PublicTimeEnd = now,
        };
        return s.PublicArticles().Where(search.Matches);
    }

    static IEnumerable<string> Names(State s, ArticleSubscribe sub) =>
        sub.Cats.Select(id => s.ArticleCats.First(x => x.CatID == id).CatName)
            .Concat(sub.Tags.Select(id => s.ArticleTags.First(x => x.TagID == id).TagName))
            .Concat(sub.Editors.Select(id => s.Editors.First(x => x.EditorID == id).Pseudonym))
            .Concat(sub.Keywords);

    /// <summary>The app's ArticleSubscription; FindArticles (the first PageArticles) only when origin is given.</summary>
    static object Model(State s, ArticleSubscribe sub, DateTime now, string origin)
    {
        var found = Found(s, sub, now).ToList();
        return new
        {
            sub.SubscribeID, sub.SubscribeTitle, sub.SubscribeDesc,
            ArticleCats = s.ArticleCats.Where(x => sub.Cats.Contains(x.CatID)).ToList(),
            ArticleTags = s.ArticleTags.Where(x => sub.Tags.Contains(x.TagID)).ToList(),
            ArticleEditors = s.Editors.Where(x => sub.Editors.Contains(x.EditorID)).ToList(),
            ArticleKeywords = sub.Keywords,
            sub.CheckBgTime,
            FindArticleCnt = found.Count,
            FindArticleTime = now,
            FindArticles = origin == null ? null : found.Take(PageArticles).Select(a => s.ArticleModel(a, origin)).ToList(),
            sub.CreateTime,
        };
    }
}
