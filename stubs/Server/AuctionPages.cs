// Stands in for the app's channel web site: the auction pages (TsAuctionView.aspx, TsCreditCardAuthorizePage.aspx, TsOrderDetail.aspx,
// TsMemberOrder.aspx named by MemShoppingOrderUri) and the postal table the pay form uses (the app's Helpers/ZipHelper.cs).
using System.Net;

namespace Server;

public static class AuctionPages
{
    static string E(string t) => WebUtility.HtmlEncode(t ?? "");

    static IResult Html(string title, string body, int status = 200) => Results.Content(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{E(title)}</title></head><body><h1>{E(title)}</h1>{body}</body></html>",
        "text/html; charset=utf-8", null, status);

    /// <summary>The member the page is opened for: ?talkmember=.. (as the app adds it) or the TalkMember cookie.</summary>
    static Member Viewer(State s, HttpContext h)
    {
        string v = h.Request.Query["talkmember"].FirstOrDefault() ?? h.Request.Cookies["TalkMember"] ?? "";
        return v == "" ? null : s.Members.FirstOrDefault(m => m.WebMemberInfo == "TalkMember=" + v);
    }

    public static void Map(WebApplication app, State s)
    {
        app.MapGet("/TsAuctionView.aspx", (HttpContext h) =>
        {
            lock (s)
            {
                var a = int.TryParse(h.Request.Query["AuctionID"], out var id) ? AuctionArea.Find(s, id) : null;
                if (a == null) return Html("查無此競標活動", "<p>查無此競標活動。</p>", 404);
                var viewer = Viewer(s, h);
                if (a.AppOnly && viewer == null && h.Request.Query["AppOnlyToken"] != s.AppOnlyToken)
                    return Html(a.AuctionName, "<p>此競標僅限 App 會員觀看。</p>");
                var st = AuctionArea.Stand(s, a, DateTime.Now);
                var label = st.Label(viewer?.MemberID);
                return Html(a.AuctionName,
                    $"<p><img src=\"{State.PicUrl(h.Origin(), a.Pic)}\" alt=\"{E(a.AuctionName)}\" width=\"320\"></p>" +
                    $"<p>狀態：{label}</p>" +
                    $"<p>底價：{a.ReservePrice:#,##0} 元　運費：{a.Freight:#,##0} 元</p>" +
                    $"<p>起標：{a.BgTime:yyyy/MM/dd HH:mm}　結標：{a.EndTime:yyyy/MM/dd HH:mm}</p>" +
                    $"<p>出價人數：{st.Bidders.Count} 人</p>" +
                    $"<h2>商品說明</h2>{a.Desc}");
            }
        });

        app.MapGet("/TsCreditCardAuthorizePage.aspx", (HttpContext h) => OrderPage(s, h, "信用卡付款",
            o => $"<p>請以信用卡支付 NT$ {o.Total:#,##0}，並於 {o.PayEndTime:yyyy/MM/dd HH:mm} 前完成授權。</p>"));
        app.MapGet("/TsOrderDetail.aspx", (HttpContext h) => OrderPage(s, h, "訂單明細",
            o => $"<p>請於 {o.PayEndTime:yyyy/MM/dd HH:mm} 前以「{E(PayName(o))}」完成付款。</p>"));
        app.MapGet("/TsMemberOrder.aspx", (HttpContext h) =>
        {
            string title = h.Request.Query["Action"].ToString() switch { "0" => "宅配建議", "1" => "線上詢價", _ => "繳款截止通知" };
            return OrderPage(s, h, title, o => $"<p>繳款截止時間：{o.PayEndTime:yyyy/MM/dd HH:mm}，應付金額 NT$ {o.Total:#,##0}。</p>");
        });
    }

    static string PayName(AuctionOrder o) => AuctionArea.PaymentMethods.FirstOrDefault(p => p.Code == o.PaymentMethod).Name ?? o.PaymentMethod;

    static IResult OrderPage(State s, HttpContext h, string title, Func<AuctionOrder, string> lead)
    {
        lock (s)
        {
            var o = s.AuctionOrders.FirstOrDefault(x => x.EncryptedOrderID == h.Request.Query["OID"]);
            if (o == null) return Html("查無訂單資料", "<p>查無訂單資料。</p>", 404);
            var a = AuctionArea.Find(s, o.AuctionID);
            var rows = new (string, string)[]
            {
                ("訂單編號", o.EncryptedOrderID), ("競標商品", a?.AuctionName), ("得標金額", $"{o.Price:#,##0}"), ("運費", $"{o.Freight:#,##0}"),
                ("應付金額", $"{o.Total:#,##0}"), ("付款方式", PayName(o)), ("購買人", $"{o.BuyerName}{(o.BuyerSex == "F" ? " 女士" : " 先生")}"),
                ("EMail", o.BuyerEMail), ("電話", o.BuyerPhone), ("地址", $"{AuctionZip.Get(o.BuyerAddrZipID)?.Code} {o.BuyerAddr}"),
                ("發票", o.InvoiceKind == 3 ? $"三聯式　{o.InvoiceTitle}　{o.InvoiceVatNumber}" : "二聯式"),
                ("訂購時間", $"{o.CreateTime:yyyy/MM/dd HH:mm}"), ("付款期限", $"{o.PayEndTime:yyyy/MM/dd HH:mm}"),
            };
            return Html(title, lead(o) + "<table>" + string.Concat(rows.Select(r => $"<tr><th>{E(r.Item1)}</th><td>{E(r.Item2)}</td></tr>")) + "</table>");
        }
    }
}

/// <summary>The app's postal table (Helpers/ZipHelper.cs): ZipID → code, district, city.</summary>
public static class AuctionZip
{
    public record Zip(int ZipID, string Code, string Area, string City);

    public static Zip Get(int zipID) => Table.GetValueOrDefault(zipID);

    static readonly Dictionary<int, Zip> Table = Rows.Split('\n', StringSplitOptions.RemoveEmptyEntries)
        .SelectMany(line => line.Split(": ", 2) is var p ? p[1].Split(", ").Select(z => z.Split(' ')).Select(z => new Zip(int.Parse(z[0]), z[1], z[2], p[0].Trim())) : null)
        .ToDictionary(z => z.ZipID);

    const string Rows = """
        台北市: 1 100 中正區, 2 103 大同區, 3 104 中山區, 4 105 松山區, 5 106 大安區, 6 108 萬華區, 7 110 信義區, 8 111 士林區, 9 112 北投區, 10 114 內湖區, 11 115 南港區, 12 116 文山區
        新北市: 13 207 萬里區, 14 208 金山區, 15 220 板橋區, 16 221 汐止區, 17 222 深坑區, 18 223 石碇區, 19 224 瑞芳區, 20 226 平溪區, 21 227 雙溪區, 22 228 貢寮區, 23 231 新店區, 24 232 坪林區, 25 233 烏來區, 26 234 永和區, 27 235 中和區, 28 236 土城區, 29 237 三峽區, 30 238 樹林區, 31 239 鶯歌區, 32 241 三重區, 33 242 新莊區, 34 243 泰山區, 35 244 林口區, 36 247 蘆洲區, 37 248 五股區, 38 249 八里區, 39 251 淡水區, 40 252 三芝區, 41 253 石門區
        基隆市: 42 200 仁愛區, 43 201 信義區, 44 202 中正區, 45 203 中山區, 46 204 安樂區, 47 205 暖暖區, 48 206 七堵區
        桃園市: 49 320 中壢區, 50 324 平鎮區, 51 325 龍潭區, 52 326 楊梅區, 53 327 新屋區, 54 328 觀音區, 55 330 桃園區, 56 333 龜山區, 57 334 八德區, 58 335 大溪區, 59 336 復興區, 60 337 大園區, 61 338 蘆竹區
        新竹縣: 63 302 竹北市, 64 303 湖口鄉, 65 304 新豐鄉, 66 305 新埔鎮, 67 306 關西鎮, 68 307 芎林鄉, 69 308 寶山鄉, 70 309 香山鄉, 71 310 竹東鎮, 72 311 五峰鄉, 73 312 橫山鄉, 74 313 尖石鄉, 75 314 北埔鄉, 76 315 峨嵋鄉
        苗栗縣: 77 350 竹南鎮, 78 351 頭份鎮, 79 352 三灣鄉, 80 353 南庄鄉, 81 354 獅潭鄉, 82 356 後龍鎮, 83 357 通霄鎮, 84 358 苑裡鎮, 85 360 苗栗市, 86 361 造橋鄉, 87 362 頭屋鄉, 88 363 公館鄉, 89 364 大湖鄉, 90 365 泰安鄉, 91 366 銅鑼鄉, 92 367 三義鄉, 93 368 西湖鄉, 94 369 卓蘭鎮
        台中市: 95 400 中區, 96 401 東區, 97 402 南區, 98 403 西區, 99 404 北區, 100 406 北屯區, 101 407 西屯區, 102 408 南屯區, 103 411 太平區, 104 412 大里區, 105 413 霧峰區, 106 414 烏日區, 107 420 豐原區, 108 421 后里區, 109 422 石岡區, 110 423 東勢區, 111 424 和平區, 112 426 新社區, 113 427 潭子區, 114 428 大雅區, 115 429 神岡區, 116 432 大肚區, 117 433 沙鹿區, 118 434 龍井區, 119 435 梧棲區, 120 436 清水區, 121 437 大甲區, 122 438 外埔區, 123 439 大安區
        彰化縣: 124 500 彰化市, 125 502 芬園鄉, 126 503 花壇鄉, 127 504 秀水鄉, 128 505 鹿港鎮, 129 506 福興鄉, 130 507 線西鄉, 131 508 和美鎮, 132 509 伸港鄉, 133 510 員林鎮, 134 511 社頭鄉, 135 512 永靖鄉, 136 513 埔心鄉, 137 514 溪湖鎮, 138 515 大村鄉, 139 516 埔鹽鄉, 140 520 田中鎮, 141 521 北斗鎮, 142 522 田尾鄉, 143 523 埤頭鄉, 144 524 溪州鄉, 145 525 竹塘鄉, 146 526 二林鎮, 147 527 大城鄉, 148 528 芳苑鄉, 149 530 二水鄉
        南投縣: 150 540 南投市, 151 541 中寮鄉, 152 542 草屯鎮, 153 544 國姓鄉, 154 545 埔里鎮, 155 546 仁愛鄉, 156 551 名間鄉, 157 552 集集鎮, 158 553 水里鄉, 159 555 魚池鄉, 160 556 信義鄉, 161 557 竹山鎮, 162 558 鹿谷鄉
        嘉義縣: 166 602 番路鄉, 167 603 梅山鄉, 168 604 竹崎鄉, 169 605 阿里山, 170 606 中埔鄉, 171 607 大埔鄉, 172 608 水上鄉, 173 611 鹿草鄉, 174 612 太保鄉, 175 613 朴子鎮, 176 614 東石鄉, 177 615 六腳鄉, 178 616 新港鄉, 179 621 民雄鄉, 180 622 大林鎮, 181 623 溪口鄉, 182 624 義竹鄉, 183 625 布袋鎮
        雲林縣: 184 630 斗南鎮, 185 631 大埤鄉, 186 632 虎尾鎮, 187 633 土庫鎮, 188 634 褒忠鄉, 189 635 東勢鄉, 190 636 台西鄉, 191 637 崙背鄉, 192 638 麥寮鄉, 193 640 斗六市, 194 643 林內鄉, 195 646 古坑鄉, 196 647 莿桐鄉, 197 648 西螺鎮, 198 649 二崙鄉, 199 651 北港鎮, 200 652 水林鄉, 201 653 口湖鄉, 202 654 四湖鄉, 203 655 元長鄉
        台南市: 204 700 中西區, 205 701 東區, 206 702 南區, 208 704 北區, 209 708 安平區, 210 709 安南區, 211 710 永康區, 212 711 歸仁區, 213 712 新化區, 214 713 左鎮區, 215 714 玉井區, 216 715 楠西區, 217 716 南化區, 218 717 仁德區, 219 718 關廟區, 220 719 龍崎區, 221 720 官田區, 222 721 麻豆區, 223 722 佳里區, 224 723 西港區, 225 724 七股區, 226 725 將軍區, 227 726 學甲區, 228 727 北門區, 229 730 新營區, 230 731 後壁區, 231 732 白河區, 232 733 東山區, 233 734 六甲區, 234 735 下營區, 235 736 柳營區, 236 737 鹽水區, 237 741 善化區, 238 742 大內區, 239 743 山上區, 240 744 新市區, 241 745 安定區
        高雄市: 242 800 新興區, 243 801 前金區, 244 802 苓雅區, 245 803 鹽埕區, 246 804 鼓山區, 247 805 旗津區, 248 806 前鎮區, 249 807 三民區, 250 811 楠梓區, 251 812 小港區, 252 813 左營區, 253 814 仁武區, 254 815 大社區, 255 820 岡山區, 256 821 路竹區, 257 822 阿蓮區, 258 823 田寮區, 259 824 燕巢區, 260 825 橋頭區, 261 826 梓官區, 262 827 彌陀區, 263 828 永安區, 264 829 湖內區, 265 830 鳳山區, 266 831 大寮區, 267 832 林園區, 268 833 鳥松區, 269 840 大樹區, 270 842 旗山區, 271 843 美濃區, 272 844 六龜區, 273 845 內門區, 274 846 杉林區, 275 847 甲仙區, 276 848 桃源區, 277 849 那瑪夏區, 278 851 茂林區, 279 852 茄萣區
        屏東縣: 280 900 屏東市, 281 901 三地鄉, 282 902 霧台鄉, 283 903 瑪家鄉, 284 904 九如鄉, 285 905 里港鄉, 286 906 高樹鄉, 287 907 鹽埔鄉, 288 908 長治鄉, 289 909 麟洛鄉, 290 911 竹田鄉, 291 912 內埔鄉, 292 913 萬丹鄉, 293 920 潮州鎮, 294 921 泰武鄉, 295 922 來義鄉, 296 923 萬巒鄉, 297 924 崁頂鄉, 298 925 新埤鄉, 299 926 南州鄉, 300 927 林邊鄉, 301 928 東港鎮, 302 929 琉球鄉, 303 931 佳冬鄉, 304 932 新園鄉, 305 940 枋寮鄉, 306 941 枋山鄉, 307 942 春日鄉, 308 943 獅子鄉, 309 944 車城鄉, 310 945 牡丹鄉, 311 946 恆春鎮, 312 947 滿州鄉
        宜蘭縣: 313 260 宜蘭市, 314 261 頭城鎮, 315 262 礁溪鄉, 316 263 壯圍鄉, 317 264 員山鄉, 318 265 羅東鎮, 319 266 三星鄉, 320 267 大同鄉, 321 268 五結鄉, 322 269 冬山鄉, 323 270 蘇澳鎮, 324 272 南澳鄉
        花蓮縣: 325 970 花蓮市, 326 971 新城鄉, 327 972 秀林鄉, 328 973 吉安鄉, 329 974 壽豐鄉, 330 975 鳳林鎮, 331 976 光復鄉, 332 977 豐濱鄉, 333 978 瑞穗鄉, 334 979 萬榮鄉, 335 981 玉里鎮, 336 982 卓溪鄉, 337 983 富里鄉
        台東縣: 338 950 台東市, 339 951 綠島鄉, 340 952 蘭嶼鄉, 341 953 延平鄉, 342 954 卑南鄉, 343 955 鹿野鄉, 344 956 關山鎮, 345 957 海端鄉, 346 958 池上鄉, 347 959 東河鄉, 348 961 成功鎮, 349 962 長濱鄉, 350 963 太麻里, 351 964 金峰鄉, 352 965 大武鄉, 353 966 達仁鄉
        澎湖縣: 354 880 馬公市, 355 881 西嶼鄉, 356 882 望安鄉, 357 883 七美鄉, 358 884 白沙鄉, 359 885 湖西鄉
        金門縣: 360 890 金沙鎮, 361 891 金湖鎮, 362 892 金寧鄉, 363 893 金城鎮, 364 894 烈嶼鄉, 365 896 烏坵鄉
        新竹市: 370 300 東區, 371 300 北區, 372 300 香山區
        嘉義市: 373 600 東區, 374 600 西區
        """;
}
