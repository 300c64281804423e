// Stands in for the app's backend: the state in memory (core part: channel, articles, products, members, devices, banner, live stream).
// An area adds itself with one file of its own: `public partial class State { ...its collections... }` plus a class implementing IArea
// (found by reflection; seeds from its own section of seed.json, adds its actions, maps its files and pages, adds to Counts).
namespace Server;

public partial class State
{
    /// <summary>The server's start: every time in the seed is minutes relative to it.</summary>
    public readonly DateTime Start = DateTime.Now;
    public DateTime At(double minutes) => Start.AddMinutes(minutes);
    public List<IArea> Areas { get; internal set; } = new();

    public int TalkID { get; set; }
    public bool MenuHasShopping { get; set; }
    public bool MenuHasAuction { get; set; }
    public bool MenuHasCalendar { get; set; }
    /// <summary>The token the web pages accept for member-only content from guests (new each start).</summary>
    public string AppOnlyToken { get; set; } = Guid.NewGuid().ToString("N");
    public int HomeArticlesPerCat { get; set; } = 4;
    /// <summary>Theme colours as the app's AppTheme reads them (hex without "#"), StatusBarTextColor 0/1.</summary>
    public System.Text.Json.Nodes.JsonObject Theme { get; set; } = new();

    public List<Catalog> ArticleCats { get; set; } = new();
    public List<Tag> ArticleTags { get; set; } = new();
    public List<Editor> Editors { get; set; } = new();
    public List<Article> Articles { get; set; } = new();
    public List<Catalog> ShoppingCats { get; set; } = new();
    public List<ShoppingMenu> ShoppingMenus { get; set; } = new();
    public List<Product> Products { get; set; } = new();
    public List<Member> Members { get; set; } = new();
    public List<Banner> Banners { get; set; } = new();
    public List<LiveStream> LiveStreams { get; set; } = new();
    public Dictionary<string, DeviceRec> Devices { get; } = new();
    public List<DeviceUse> DeviceUses { get; } = new();
    /// <summary>The API actions answered, in order (what the console prints first on each line).</summary>
    public List<string> Answered { get; } = new();

    /// <summary>Articles readers can see now (published, not member-only), newest first.</summary>
    public IEnumerable<Article> PublicArticles() =>
        Articles.Where(a => !a.AppOnly && a.PublicTime <= DateTime.Now).OrderByDescending(a => a.PublicTime);

    public Member FindMember(string memberID) =>
        string.IsNullOrEmpty(memberID) ? null : Members.FirstOrDefault(m => m.MemberID == memberID);

    /// <summary>Upserts the device record with the fields the app sent.</summary>
    public DeviceRec TouchDevice(DeviceInfo d)
    {
        var id = d.DeviceID ?? "";
        if (!Devices.TryGetValue(id, out var rec)) Devices[id] = rec = new DeviceRec { DeviceID = id, FirstSeen = DateTime.Now };
        if (!string.IsNullOrEmpty(d.DeviceModel)) (rec.DeviceModel, rec.DevicePlatform, rec.DeviceVersion) = (d.DeviceModel, d.DevicePlatform, d.DeviceVersion);
        rec.LastSeen = DateTime.Now;
        return rec;
    }

    /// <summary>The app's Article (list item) with its picture on this server.</summary>
    public object ArticleModel(Article a, string origin) => new
    {
        a.ArticleID, a.ArticleSubj, ArticlePic = PicUrl(origin, a.Pic), a.EditorID,
        EditorPseudonym = Editors.FirstOrDefault(e => e.EditorID == a.EditorID)?.Pseudonym ?? "", a.PublicTime,
    };

    public static string PicUrl(string origin, string pic) => $"{origin}/Pic/{pic}";

    /// <summary>Every counter the app shows, counted by all areas: the single place MemberInfoNo, DeviceInfoNo and AppOnlySumm read.</summary>
    public Counts Count(string memberID, string deviceID)
    {
        var c = new Counts { MemberID = memberID ?? "", DeviceID = deviceID ?? "" };
        foreach (var a in Areas) a.Count(this, c);
        return c;
    }
}

/// <summary>The counters; MemberID "" = a guest (DeviceInfoNo, AppOnlySumm). Each area adds its share in IArea.Count.</summary>
public class Counts
{
    public string MemberID { get; set; }
    public string DeviceID { get; set; }
    public int FindArticleCntSum { get; set; }
    public int TalkMsgNotReadCnt { get; set; }
    public int AuctionableAuctionCnt { get; set; }
    public int MyBiddingAuctionCnt { get; set; }
    public int MyFavoriteAuctionCnt { get; set; }
    public int OnlineMessageUnreadCnt { get; set; }
    public int AppOnlyArticleCnt { get; set; }
    public int AppOnlyProdCnt { get; set; }
    public int AppOnlyAuctionCnt { get; set; }
}

public class Catalog { public int CatID { get; set; } public string CatName { get; set; } public int UpID { get; set; } public int Lv { get; set; } public int Sort { get; set; } }
public class Tag { public string TagID { get; set; } public string TagName { get; set; } }
public class Editor { public int EditorID { get; set; } public string Pseudonym { get; set; } }
public class ShoppingMenu { public string MenuName { get; set; } public string Path { get; set; } }

public class Article
{
    public int ArticleID { get; set; }
    public int CatID { get; set; }
    public string ArticleSubj { get; set; }
    public string ArticleText { get; set; }
    public int EditorID { get; set; }
    public List<string> Tags { get; set; } = new();
    public string Pic { get; set; }
    public bool Top { get; set; }
    public bool AppOnly { get; set; }
    public double PublicMin { get; set; }
    public DateTime PublicTime { get; set; }
}

public class Product
{
    public string EncryptProdID { get; set; }
    public int CatID { get; set; }
    public string ProdName { get; set; }
    public int MarketPrice { get; set; }
    public int SalePrice { get; set; }
    public string Pic { get; set; }
    public bool AppOnly { get; set; }
}

public class Member
{
    public string MemberID { get; set; }
    public string WebMemberInfo { get; set; }
    public string Name { get; set; }
    public string Sex { get; set; }
    public string EMail { get; set; }
    public string Password { get; set; }
    public string Phone { get; set; }
    public int AddrZipID { get; set; }
    public string Addr { get; set; }
    public string FacebookID { get; set; }
}

public class Banner
{
    public int BannerID { get; set; }
    public string BannerName { get; set; }
    public string Pic { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public short ActionType { get; set; }
    public int? ActionID { get; set; }
    public string ActionName { get; set; }
    public string ActionLink { get; set; }
    public double BgMin { get; set; }
    public double EndMin { get; set; }
    public DateTime BgTime { get; set; }
    public DateTime EndTime { get; set; }
}

public class LiveStream
{
    public int LsID { get; set; }
    public short OrderSupplier { get; set; }
    public string LsName { get; set; }
    public string LsPic { get; set; }
    public string VideoPath { get; set; }
    public double BgMin { get; set; }
    public double EndMin { get; set; }
    public DateTime BgTime { get; set; }
    public DateTime EndTime { get; set; }
}

public class DeviceRec
{
    public string DeviceID { get; set; }
    public string DeviceModel { get; set; }
    public string DevicePlatform { get; set; }
    public string DeviceVersion { get; set; }
    public string PnsHandle { get; set; }
    /// <summary>The member signed in on this device ("" = none): set by sign-in and DevicePnsRegistration, cleared by Logout.</summary>
    public string MemberID { get; set; } = "";
    public DateTime FirstOpenTime { get; set; }
    public DateTime FirstSeen { get; set; }
    public DateTime LastSeen { get; set; }
}

public class DeviceUse
{
    public string DeviceID { get; set; }
    public int TalkID { get; set; }
    public string AppVersion { get; set; }
    public string Action { get; set; }
    public DateTime ActTime { get; set; }
    public double GeoLocationLat { get; set; }
    public double GeoLocationLng { get; set; }
    public DateTime ServerTime { get; set; }
}
