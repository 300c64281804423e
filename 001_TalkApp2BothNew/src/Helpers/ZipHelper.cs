/*
 * Builds a fixed, process-wide table of 365 Zip records covering 21 cities and counties, held in
 * one public static list. The static constructor fills the list once, before zipList is first
 * used, so callers see every entry unless other code changes the list later. Each record is built
 * from an integer, a three-digit code string, a locality name and the name of the city or county
 * that contains it. Entries sit in one unbroken block per city or county. Codes rise within each
 * block, but the blocks are not in code order, so lookups must scan the list rather than rely on
 * position.
 */
using System.Collections.Generic;
using TalkApp2BothNew.Models;

namespace TalkApp2BothNew.Helpers
{
    /// <summary>
    /// Has no instance state. All the work happens in the type initializer, and every reader shares
    /// the same list object.
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// The field is public, not readonly, and the list can be changed. Any caller may reassign
        /// it or add, remove or reorder entries, and every other reader sees the change for the
        /// rest of the process because nothing rebuilds the list. A record's position is not its
        /// leading integer: zipList[61] holds integer 63 because 62 is never added.
        /// </summary>
        public static List<Zip> zipList;

        /// <summary>
        /// Runs once, before the first use of zipList, and cannot be called again. If a Zip
        /// construction here threw, the runtime would wrap the error in a
        /// TypeInitializationException, and every later access to the class would fail with that
        /// same exception.
        /// </summary>
        static ZipHelper()
        {

            // Starts at the default capacity. The 365 adds that follow grow the list by doubling,
            // and that cost is paid only during type initialization.
            zipList = new List<Zip>();

            // This 台北市 block holds integers 1 to 12 with codes 100 to 116. City and county names
            // use the 台 form, so an ordinal comparison against input written with 臺 will not
            // match. Up to integer 61, each integer equals its list index plus one: index 0 holds
            // 1 and index 60 holds 61.
            zipList.Add(new Zip(1, "100", "中正區", "台北市"));
            zipList.Add(new Zip(2, "103", "大同區", "台北市"));
            zipList.Add(new Zip(3, "104", "中山區", "台北市"));
            zipList.Add(new Zip(4, "105", "松山區", "台北市"));
            zipList.Add(new Zip(5, "106", "大安區", "台北市"));
            zipList.Add(new Zip(6, "108", "萬華區", "台北市"));
            zipList.Add(new Zip(7, "110", "信義區", "台北市"));
            zipList.Add(new Zip(8, "111", "士林區", "台北市"));
            zipList.Add(new Zip(9, "112", "北投區", "台北市"));
            zipList.Add(new Zip(10, "114", "內湖區", "台北市"));
            zipList.Add(new Zip(11, "115", "南港區", "台北市"));
            zipList.Add(new Zip(12, "116", "文山區", "台北市"));
            // The 新北市 block holds integers 13 to 41 with codes 207 to 253. It comes before 基隆市,
            // whose codes 200 to 206 are lower, so the list is not sorted by code and a binary
            // search on code would go wrong.
            zipList.Add(new Zip(13, "207", "萬里區", "新北市"));
            zipList.Add(new Zip(14, "208", "金山區", "新北市"));
            zipList.Add(new Zip(15, "220", "板橋區", "新北市"));
            zipList.Add(new Zip(16, "221", "汐止區", "新北市"));
            zipList.Add(new Zip(17, "222", "深坑區", "新北市"));
            zipList.Add(new Zip(18, "223", "石碇區", "新北市"));
            zipList.Add(new Zip(19, "224", "瑞芳區", "新北市"));
            zipList.Add(new Zip(20, "226", "平溪區", "新北市"));
            zipList.Add(new Zip(21, "227", "雙溪區", "新北市"));
            zipList.Add(new Zip(22, "228", "貢寮區", "新北市"));
            zipList.Add(new Zip(23, "231", "新店區", "新北市"));
            zipList.Add(new Zip(24, "232", "坪林區", "新北市"));
            zipList.Add(new Zip(25, "233", "烏來區", "新北市"));
            zipList.Add(new Zip(26, "234", "永和區", "新北市"));
            zipList.Add(new Zip(27, "235", "中和區", "新北市"));
            zipList.Add(new Zip(28, "236", "土城區", "新北市"));
            zipList.Add(new Zip(29, "237", "三峽區", "新北市"));
            zipList.Add(new Zip(30, "238", "樹林區", "新北市"));
            zipList.Add(new Zip(31, "239", "鶯歌區", "新北市"));
            zipList.Add(new Zip(32, "241", "三重區", "新北市"));
            zipList.Add(new Zip(33, "242", "新莊區", "新北市"));
            zipList.Add(new Zip(34, "243", "泰山區", "新北市"));
            zipList.Add(new Zip(35, "244", "林口區", "新北市"));
            zipList.Add(new Zip(36, "247", "蘆洲區", "新北市"));
            zipList.Add(new Zip(37, "248", "五股區", "新北市"));
            zipList.Add(new Zip(38, "249", "八里區", "新北市"));
            zipList.Add(new Zip(39, "251", "淡水區", "新北市"));
            zipList.Add(new Zip(40, "252", "三芝區", "新北市"));
            zipList.Add(new Zip(41, "253", "石門區", "新北市"));
            // 基隆市 reuses locality names already used under 台北市: 信義區, 中正區 and 中山區. A locality name
            // alone is therefore not a unique key; match it together with the city or county
            // string.
            zipList.Add(new Zip(42, "200", "仁愛區", "基隆市"));
            zipList.Add(new Zip(43, "201", "信義區", "基隆市"));
            zipList.Add(new Zip(44, "202", "中正區", "基隆市"));
            zipList.Add(new Zip(45, "203", "中山區", "基隆市"));
            zipList.Add(new Zip(46, "204", "安樂區", "基隆市"));
            zipList.Add(new Zip(47, "205", "暖暖區", "基隆市"));
            zipList.Add(new Zip(48, "206", "七堵區", "基隆市"));
            // The 桃園市 block ends at integer 61. The next entry jumps to 63, which is the first
            // point where list index and integer differ by more than one.
            zipList.Add(new Zip(49, "320", "中壢區", "桃園市"));
            zipList.Add(new Zip(50, "324", "平鎮區", "桃園市"));
            zipList.Add(new Zip(51, "325", "龍潭區", "桃園市"));
            zipList.Add(new Zip(52, "326", "楊梅區", "桃園市"));
            zipList.Add(new Zip(53, "327", "新屋區", "桃園市"));
            zipList.Add(new Zip(54, "328", "觀音區", "桃園市"));
            zipList.Add(new Zip(55, "330", "桃園區", "桃園市"));
            zipList.Add(new Zip(56, "333", "龜山區", "桃園市"));
            zipList.Add(new Zip(57, "334", "八德區", "桃園市"));
            zipList.Add(new Zip(58, "335", "大溪區", "桃園市"));
            zipList.Add(new Zip(59, "336", "復興區", "桃園市"));
            zipList.Add(new Zip(60, "337", "大園區", "桃園市"));
            zipList.Add(new Zip(61, "338", "蘆竹區", "桃園市"));
            // From here to the next gap, each index equals the integer minus two: integer 63 sits
            // at index 61 and integer 162 at index 160. 新竹縣 codes 302 to 315 are kept apart from
            // the 新竹市 code 300, which is only added at the end of the list.
            zipList.Add(new Zip(63, "302", "竹北市", "新竹縣"));
            zipList.Add(new Zip(64, "303", "湖口鄉", "新竹縣"));
            zipList.Add(new Zip(65, "304", "新豐鄉", "新竹縣"));
            zipList.Add(new Zip(66, "305", "新埔鎮", "新竹縣"));
            zipList.Add(new Zip(67, "306", "關西鎮", "新竹縣"));
            zipList.Add(new Zip(68, "307", "芎林鄉", "新竹縣"));
            zipList.Add(new Zip(69, "308", "寶山鄉", "新竹縣"));
            zipList.Add(new Zip(70, "309", "香山鄉", "新竹縣"));
            zipList.Add(new Zip(71, "310", "竹東鎮", "新竹縣"));
            zipList.Add(new Zip(72, "311", "五峰鄉", "新竹縣"));
            zipList.Add(new Zip(73, "312", "橫山鄉", "新竹縣"));
            zipList.Add(new Zip(74, "313", "尖石鄉", "新竹縣"));
            zipList.Add(new Zip(75, "314", "北埔鄉", "新竹縣"));
            zipList.Add(new Zip(76, "315", "峨嵋鄉", "新竹縣"));
            // Locality names in 苗栗縣 mix the 鎮, 鄉 and 市 suffixes, and other blocks use 區. Code that
            // strips a suffix or keys on one must accept all of them.
            zipList.Add(new Zip(77, "350", "竹南鎮", "苗栗縣"));
            zipList.Add(new Zip(78, "351", "頭份鎮", "苗栗縣"));
            zipList.Add(new Zip(79, "352", "三灣鄉", "苗栗縣"));
            zipList.Add(new Zip(80, "353", "南庄鄉", "苗栗縣"));
            zipList.Add(new Zip(81, "354", "獅潭鄉", "苗栗縣"));
            zipList.Add(new Zip(82, "356", "後龍鎮", "苗栗縣"));
            zipList.Add(new Zip(83, "357", "通霄鎮", "苗栗縣"));
            zipList.Add(new Zip(84, "358", "苑裡鎮", "苗栗縣"));
            zipList.Add(new Zip(85, "360", "苗栗市", "苗栗縣"));
            zipList.Add(new Zip(86, "361", "造橋鄉", "苗栗縣"));
            zipList.Add(new Zip(87, "362", "頭屋鄉", "苗栗縣"));
            zipList.Add(new Zip(88, "363", "公館鄉", "苗栗縣"));
            zipList.Add(new Zip(89, "364", "大湖鄉", "苗栗縣"));
            zipList.Add(new Zip(90, "365", "泰安鄉", "苗栗縣"));
            zipList.Add(new Zip(91, "366", "銅鑼鄉", "苗栗縣"));
            zipList.Add(new Zip(92, "367", "三義鄉", "苗栗縣"));
            zipList.Add(new Zip(93, "368", "西湖鄉", "苗栗縣"));
            zipList.Add(new Zip(94, "369", "卓蘭鎮", "苗栗縣"));
            // 台中市 starts with two-character names such as 中區 and 東區. 東區, 南區, 西區 and 北區 appear
            // again under 台南市, 新竹市 or 嘉義市, so again only the city string tells them apart.
            zipList.Add(new Zip(95, "400", "中區", "台中市"));
            zipList.Add(new Zip(96, "401", "東區", "台中市"));
            zipList.Add(new Zip(97, "402", "南區", "台中市"));
            zipList.Add(new Zip(98, "403", "西區", "台中市"));
            zipList.Add(new Zip(99, "404", "北區", "台中市"));
            zipList.Add(new Zip(100, "406", "北屯區", "台中市"));
            zipList.Add(new Zip(101, "407", "西屯區", "台中市"));
            zipList.Add(new Zip(102, "408", "南屯區", "台中市"));
            zipList.Add(new Zip(103, "411", "太平區", "台中市"));
            zipList.Add(new Zip(104, "412", "大里區", "台中市"));
            zipList.Add(new Zip(105, "413", "霧峰區", "台中市"));
            zipList.Add(new Zip(106, "414", "烏日區", "台中市"));
            zipList.Add(new Zip(107, "420", "豐原區", "台中市"));
            zipList.Add(new Zip(108, "421", "后里區", "台中市"));
            zipList.Add(new Zip(109, "422", "石岡區", "台中市"));
            zipList.Add(new Zip(110, "423", "東勢區", "台中市"));
            zipList.Add(new Zip(111, "424", "和平區", "台中市"));
            zipList.Add(new Zip(112, "426", "新社區", "台中市"));
            zipList.Add(new Zip(113, "427", "潭子區", "台中市"));
            zipList.Add(new Zip(114, "428", "大雅區", "台中市"));
            zipList.Add(new Zip(115, "429", "神岡區", "台中市"));
            zipList.Add(new Zip(116, "432", "大肚區", "台中市"));
            zipList.Add(new Zip(117, "433", "沙鹿區", "台中市"));
            zipList.Add(new Zip(118, "434", "龍井區", "台中市"));
            zipList.Add(new Zip(119, "435", "梧棲區", "台中市"));
            zipList.Add(new Zip(120, "436", "清水區", "台中市"));
            zipList.Add(new Zip(121, "437", "大甲區", "台中市"));
            zipList.Add(new Zip(122, "438", "外埔區", "台中市"));
            // This 大安區 shares its name with the 台北市 entry. The two carry different codes, 439 here
            // and 106 there.
            zipList.Add(new Zip(123, "439", "大安區", "台中市"));
            zipList.Add(new Zip(124, "500", "彰化市", "彰化縣"));
            zipList.Add(new Zip(125, "502", "芬園鄉", "彰化縣"));
            zipList.Add(new Zip(126, "503", "花壇鄉", "彰化縣"));
            zipList.Add(new Zip(127, "504", "秀水鄉", "彰化縣"));
            zipList.Add(new Zip(128, "505", "鹿港鎮", "彰化縣"));
            zipList.Add(new Zip(129, "506", "福興鄉", "彰化縣"));
            zipList.Add(new Zip(130, "507", "線西鄉", "彰化縣"));
            zipList.Add(new Zip(131, "508", "和美鎮", "彰化縣"));
            zipList.Add(new Zip(132, "509", "伸港鄉", "彰化縣"));
            zipList.Add(new Zip(133, "510", "員林鎮", "彰化縣"));
            zipList.Add(new Zip(134, "511", "社頭鄉", "彰化縣"));
            zipList.Add(new Zip(135, "512", "永靖鄉", "彰化縣"));
            zipList.Add(new Zip(136, "513", "埔心鄉", "彰化縣"));
            zipList.Add(new Zip(137, "514", "溪湖鎮", "彰化縣"));
            zipList.Add(new Zip(138, "515", "大村鄉", "彰化縣"));
            zipList.Add(new Zip(139, "516", "埔鹽鄉", "彰化縣"));
            zipList.Add(new Zip(140, "520", "田中鎮", "彰化縣"));
            zipList.Add(new Zip(141, "521", "北斗鎮", "彰化縣"));
            zipList.Add(new Zip(142, "522", "田尾鄉", "彰化縣"));
            zipList.Add(new Zip(143, "523", "埤頭鄉", "彰化縣"));
            zipList.Add(new Zip(144, "524", "溪州鄉", "彰化縣"));
            zipList.Add(new Zip(145, "525", "竹塘鄉", "彰化縣"));
            zipList.Add(new Zip(146, "526", "二林鎮", "彰化縣"));
            zipList.Add(new Zip(147, "527", "大城鄉", "彰化縣"));
            zipList.Add(new Zip(148, "528", "芳苑鄉", "彰化縣"));
            zipList.Add(new Zip(149, "530", "二水鄉", "彰化縣"));
            // The 南投縣 block ends at integer 162, which sits at index 160. Integers 163 to 165 are
            // never added, so the next entry is 166 at index 161.
            zipList.Add(new Zip(150, "540", "南投市", "南投縣"));
            zipList.Add(new Zip(151, "541", "中寮鄉", "南投縣"));
            zipList.Add(new Zip(152, "542", "草屯鎮", "南投縣"));
            zipList.Add(new Zip(153, "544", "國姓鄉", "南投縣"));
            zipList.Add(new Zip(154, "545", "埔里鎮", "南投縣"));
            zipList.Add(new Zip(155, "546", "仁愛鄉", "南投縣"));
            zipList.Add(new Zip(156, "551", "名間鄉", "南投縣"));
            zipList.Add(new Zip(157, "552", "集集鎮", "南投縣"));
            zipList.Add(new Zip(158, "553", "水里鄉", "南投縣"));
            zipList.Add(new Zip(159, "555", "魚池鄉", "南投縣"));
            zipList.Add(new Zip(160, "556", "信義鄉", "南投縣"));
            zipList.Add(new Zip(161, "557", "竹山鎮", "南投縣"));
            zipList.Add(new Zip(162, "558", "鹿谷鄉", "南投縣"));
            // The gap is now five. Integers 166 through 206 sit at indices 161 through 201.
            zipList.Add(new Zip(166, "602", "番路鄉", "嘉義縣"));
            zipList.Add(new Zip(167, "603", "梅山鄉", "嘉義縣"));
            zipList.Add(new Zip(168, "604", "竹崎鄉", "嘉義縣"));
            // 阿里山, like 太麻里 later on, has no 區, 鄉, 鎮 or 市 suffix, so parsing that expects a suffix
            // must also allow a bare name.
            zipList.Add(new Zip(169, "605", "阿里山", "嘉義縣"));
            zipList.Add(new Zip(170, "606", "中埔鄉", "嘉義縣"));
            zipList.Add(new Zip(171, "607", "大埔鄉", "嘉義縣"));
            zipList.Add(new Zip(172, "608", "水上鄉", "嘉義縣"));
            zipList.Add(new Zip(173, "611", "鹿草鄉", "嘉義縣"));
            zipList.Add(new Zip(174, "612", "太保鄉", "嘉義縣"));
            zipList.Add(new Zip(175, "613", "朴子鎮", "嘉義縣"));
            zipList.Add(new Zip(176, "614", "東石鄉", "嘉義縣"));
            zipList.Add(new Zip(177, "615", "六腳鄉", "嘉義縣"));
            zipList.Add(new Zip(178, "616", "新港鄉", "嘉義縣"));
            zipList.Add(new Zip(179, "621", "民雄鄉", "嘉義縣"));
            zipList.Add(new Zip(180, "622", "大林鎮", "嘉義縣"));
            zipList.Add(new Zip(181, "623", "溪口鄉", "嘉義縣"));
            zipList.Add(new Zip(182, "624", "義竹鄉", "嘉義縣"));
            zipList.Add(new Zip(183, "625", "布袋鎮", "嘉義縣"));
            // The 雲林縣 block has 20 entries with codes 630 to 655. They follow directly after the
            // 嘉義縣 block, whose codes 602 to 625 are lower.
            zipList.Add(new Zip(184, "630", "斗南鎮", "雲林縣"));
            zipList.Add(new Zip(185, "631", "大埤鄉", "雲林縣"));
            zipList.Add(new Zip(186, "632", "虎尾鎮", "雲林縣"));
            zipList.Add(new Zip(187, "633", "土庫鎮", "雲林縣"));
            zipList.Add(new Zip(188, "634", "褒忠鄉", "雲林縣"));
            // 東勢鄉 differs from the 台中市 entry 東勢區 only in its suffix, so an equality comparison
            // treats the two as different names.
            zipList.Add(new Zip(189, "635", "東勢鄉", "雲林縣"));
            zipList.Add(new Zip(190, "636", "台西鄉", "雲林縣"));
            zipList.Add(new Zip(191, "637", "崙背鄉", "雲林縣"));
            zipList.Add(new Zip(192, "638", "麥寮鄉", "雲林縣"));
            zipList.Add(new Zip(193, "640", "斗六市", "雲林縣"));
            zipList.Add(new Zip(194, "643", "林內鄉", "雲林縣"));
            zipList.Add(new Zip(195, "646", "古坑鄉", "雲林縣"));
            zipList.Add(new Zip(196, "647", "莿桐鄉", "雲林縣"));
            zipList.Add(new Zip(197, "648", "西螺鎮", "雲林縣"));
            zipList.Add(new Zip(198, "649", "二崙鄉", "雲林縣"));
            zipList.Add(new Zip(199, "651", "北港鎮", "雲林縣"));
            zipList.Add(new Zip(200, "652", "水林鄉", "雲林縣"));
            zipList.Add(new Zip(201, "653", "口湖鄉", "雲林縣"));
            zipList.Add(new Zip(202, "654", "四湖鄉", "雲林縣"));
            zipList.Add(new Zip(203, "655", "元長鄉", "雲林縣"));
            // 台南市 begins with integers 204 to 206. Integer 207 never appears, so the block resumes
            // at 208.
            zipList.Add(new Zip(204, "700", "中西區", "台南市"));
            zipList.Add(new Zip(205, "701", "東區", "台南市"));
            zipList.Add(new Zip(206, "702", "南區", "台南市"));
            // The gap becomes six here: integer 208 sits at index 202, and this holds up to
            // integer 365 at index 359.
            zipList.Add(new Zip(208, "704", "北區", "台南市"));
            zipList.Add(new Zip(209, "708", "安平區", "台南市"));
            zipList.Add(new Zip(210, "709", "安南區", "台南市"));
            zipList.Add(new Zip(211, "710", "永康區", "台南市"));
            zipList.Add(new Zip(212, "711", "歸仁區", "台南市"));
            zipList.Add(new Zip(213, "712", "新化區", "台南市"));
            zipList.Add(new Zip(214, "713", "左鎮區", "台南市"));
            zipList.Add(new Zip(215, "714", "玉井區", "台南市"));
            zipList.Add(new Zip(216, "715", "楠西區", "台南市"));
            zipList.Add(new Zip(217, "716", "南化區", "台南市"));
            zipList.Add(new Zip(218, "717", "仁德區", "台南市"));
            zipList.Add(new Zip(219, "718", "關廟區", "台南市"));
            zipList.Add(new Zip(220, "719", "龍崎區", "台南市"));
            zipList.Add(new Zip(221, "720", "官田區", "台南市"));
            zipList.Add(new Zip(222, "721", "麻豆區", "台南市"));
            zipList.Add(new Zip(223, "722", "佳里區", "台南市"));
            zipList.Add(new Zip(224, "723", "西港區", "台南市"));
            zipList.Add(new Zip(225, "724", "七股區", "台南市"));
            zipList.Add(new Zip(226, "725", "將軍區", "台南市"));
            zipList.Add(new Zip(227, "726", "學甲區", "台南市"));
            zipList.Add(new Zip(228, "727", "北門區", "台南市"));
            zipList.Add(new Zip(229, "730", "新營區", "台南市"));
            zipList.Add(new Zip(230, "731", "後壁區", "台南市"));
            zipList.Add(new Zip(231, "732", "白河區", "台南市"));
            zipList.Add(new Zip(232, "733", "東山區", "台南市"));
            zipList.Add(new Zip(233, "734", "六甲區", "台南市"));
            zipList.Add(new Zip(234, "735", "下營區", "台南市"));
            zipList.Add(new Zip(235, "736", "柳營區", "台南市"));
            zipList.Add(new Zip(236, "737", "鹽水區", "台南市"));
            zipList.Add(new Zip(237, "741", "善化區", "台南市"));
            zipList.Add(new Zip(238, "742", "大內區", "台南市"));
            zipList.Add(new Zip(239, "743", "山上區", "台南市"));
            zipList.Add(new Zip(240, "744", "新市區", "台南市"));
            zipList.Add(new Zip(241, "745", "安定區", "台南市"));
            // The 高雄市 block has 38 entries with codes 800 to 852, the most of any city or county
            // in the list.
            zipList.Add(new Zip(242, "800", "新興區", "高雄市"));
            zipList.Add(new Zip(243, "801", "前金區", "高雄市"));
            zipList.Add(new Zip(244, "802", "苓雅區", "高雄市"));
            zipList.Add(new Zip(245, "803", "鹽埕區", "高雄市"));
            zipList.Add(new Zip(246, "804", "鼓山區", "高雄市"));
            zipList.Add(new Zip(247, "805", "旗津區", "高雄市"));
            zipList.Add(new Zip(248, "806", "前鎮區", "高雄市"));
            zipList.Add(new Zip(249, "807", "三民區", "高雄市"));
            zipList.Add(new Zip(250, "811", "楠梓區", "高雄市"));
            zipList.Add(new Zip(251, "812", "小港區", "高雄市"));
            zipList.Add(new Zip(252, "813", "左營區", "高雄市"));
            zipList.Add(new Zip(253, "814", "仁武區", "高雄市"));
            zipList.Add(new Zip(254, "815", "大社區", "高雄市"));
            zipList.Add(new Zip(255, "820", "岡山區", "高雄市"));
            zipList.Add(new Zip(256, "821", "路竹區", "高雄市"));
            zipList.Add(new Zip(257, "822", "阿蓮區", "高雄市"));
            zipList.Add(new Zip(258, "823", "田寮區", "高雄市"));
            zipList.Add(new Zip(259, "824", "燕巢區", "高雄市"));
            zipList.Add(new Zip(260, "825", "橋頭區", "高雄市"));
            zipList.Add(new Zip(261, "826", "梓官區", "高雄市"));
            zipList.Add(new Zip(262, "827", "彌陀區", "高雄市"));
            zipList.Add(new Zip(263, "828", "永安區", "高雄市"));
            zipList.Add(new Zip(264, "829", "湖內區", "高雄市"));
            zipList.Add(new Zip(265, "830", "鳳山區", "高雄市"));
            zipList.Add(new Zip(266, "831", "大寮區", "高雄市"));
            zipList.Add(new Zip(267, "832", "林園區", "高雄市"));
            zipList.Add(new Zip(268, "833", "鳥松區", "高雄市"));
            zipList.Add(new Zip(269, "840", "大樹區", "高雄市"));
            zipList.Add(new Zip(270, "842", "旗山區", "高雄市"));
            zipList.Add(new Zip(271, "843", "美濃區", "高雄市"));
            zipList.Add(new Zip(272, "844", "六龜區", "高雄市"));
            zipList.Add(new Zip(273, "845", "內門區", "高雄市"));
            zipList.Add(new Zip(274, "846", "杉林區", "高雄市"));
            zipList.Add(new Zip(275, "847", "甲仙區", "高雄市"));
            zipList.Add(new Zip(276, "848", "桃源區", "高雄市"));
            // 那瑪夏區 has four characters, so locality names vary in length. Display or parsing code
            // should not assume a fixed width.
            zipList.Add(new Zip(277, "849", "那瑪夏區", "高雄市"));
            zipList.Add(new Zip(278, "851", "茂林區", "高雄市"));
            zipList.Add(new Zip(279, "852", "茄萣區", "高雄市"));
            // 屏東縣 holds codes 900 to 947. Codes 880 to 896 for 澎湖縣 and 金門縣 are only added after
            // the eastern counties, which again shows the list follows region blocks, not code
            // order.
            zipList.Add(new Zip(280, "900", "屏東市", "屏東縣"));
            zipList.Add(new Zip(281, "901", "三地鄉", "屏東縣"));
            zipList.Add(new Zip(282, "902", "霧台鄉", "屏東縣"));
            zipList.Add(new Zip(283, "903", "瑪家鄉", "屏東縣"));
            zipList.Add(new Zip(284, "904", "九如鄉", "屏東縣"));
            zipList.Add(new Zip(285, "905", "里港鄉", "屏東縣"));
            zipList.Add(new Zip(286, "906", "高樹鄉", "屏東縣"));
            zipList.Add(new Zip(287, "907", "鹽埔鄉", "屏東縣"));
            zipList.Add(new Zip(288, "908", "長治鄉", "屏東縣"));
            zipList.Add(new Zip(289, "909", "麟洛鄉", "屏東縣"));
            zipList.Add(new Zip(290, "911", "竹田鄉", "屏東縣"));
            zipList.Add(new Zip(291, "912", "內埔鄉", "屏東縣"));
            zipList.Add(new Zip(292, "913", "萬丹鄉", "屏東縣"));
            zipList.Add(new Zip(293, "920", "潮州鎮", "屏東縣"));
            zipList.Add(new Zip(294, "921", "泰武鄉", "屏東縣"));
            zipList.Add(new Zip(295, "922", "來義鄉", "屏東縣"));
            zipList.Add(new Zip(296, "923", "萬巒鄉", "屏東縣"));
            zipList.Add(new Zip(297, "924", "崁頂鄉", "屏東縣"));
            zipList.Add(new Zip(298, "925", "新埤鄉", "屏東縣"));
            zipList.Add(new Zip(299, "926", "南州鄉", "屏東縣"));
            zipList.Add(new Zip(300, "927", "林邊鄉", "屏東縣"));
            zipList.Add(new Zip(301, "928", "東港鎮", "屏東縣"));
            zipList.Add(new Zip(302, "929", "琉球鄉", "屏東縣"));
            zipList.Add(new Zip(303, "931", "佳冬鄉", "屏東縣"));
            zipList.Add(new Zip(304, "932", "新園鄉", "屏東縣"));
            zipList.Add(new Zip(305, "940", "枋寮鄉", "屏東縣"));
            zipList.Add(new Zip(306, "941", "枋山鄉", "屏東縣"));
            zipList.Add(new Zip(307, "942", "春日鄉", "屏東縣"));
            zipList.Add(new Zip(308, "943", "獅子鄉", "屏東縣"));
            zipList.Add(new Zip(309, "944", "車城鄉", "屏東縣"));
            zipList.Add(new Zip(310, "945", "牡丹鄉", "屏東縣"));
            zipList.Add(new Zip(311, "946", "恆春鎮", "屏東縣"));
            zipList.Add(new Zip(312, "947", "滿州鄉", "屏東縣"));
            // 宜蘭縣 codes 260 to 272 fall between 新北市 and 新竹縣 by number, but the block is placed
            // after 屏東縣.
            zipList.Add(new Zip(313, "260", "宜蘭市", "宜蘭縣"));
            zipList.Add(new Zip(314, "261", "頭城鎮", "宜蘭縣"));
            zipList.Add(new Zip(315, "262", "礁溪鄉", "宜蘭縣"));
            zipList.Add(new Zip(316, "263", "壯圍鄉", "宜蘭縣"));
            zipList.Add(new Zip(317, "264", "員山鄉", "宜蘭縣"));
            zipList.Add(new Zip(318, "265", "羅東鎮", "宜蘭縣"));
            zipList.Add(new Zip(319, "266", "三星鄉", "宜蘭縣"));
            zipList.Add(new Zip(320, "267", "大同鄉", "宜蘭縣"));
            zipList.Add(new Zip(321, "268", "五結鄉", "宜蘭縣"));
            zipList.Add(new Zip(322, "269", "冬山鄉", "宜蘭縣"));
            zipList.Add(new Zip(323, "270", "蘇澳鎮", "宜蘭縣"));
            zipList.Add(new Zip(324, "272", "南澳鄉", "宜蘭縣"));
            // 花蓮縣 codes 970 to 983 come before the 台東縣 codes 950 to 966 in the list, so the codes
            // fall here even within neighbouring blocks.
            zipList.Add(new Zip(325, "970", "花蓮市", "花蓮縣"));
            zipList.Add(new Zip(326, "971", "新城鄉", "花蓮縣"));
            zipList.Add(new Zip(327, "972", "秀林鄉", "花蓮縣"));
            zipList.Add(new Zip(328, "973", "吉安鄉", "花蓮縣"));
            zipList.Add(new Zip(329, "974", "壽豐鄉", "花蓮縣"));
            zipList.Add(new Zip(330, "975", "鳳林鎮", "花蓮縣"));
            zipList.Add(new Zip(331, "976", "光復鄉", "花蓮縣"));
            zipList.Add(new Zip(332, "977", "豐濱鄉", "花蓮縣"));
            zipList.Add(new Zip(333, "978", "瑞穗鄉", "花蓮縣"));
            zipList.Add(new Zip(334, "979", "萬榮鄉", "花蓮縣"));
            zipList.Add(new Zip(335, "981", "玉里鎮", "花蓮縣"));
            zipList.Add(new Zip(336, "982", "卓溪鄉", "花蓮縣"));
            zipList.Add(new Zip(337, "983", "富里鄉", "花蓮縣"));
            // The 台東縣 block has 16 entries. Codes 950 to 966 rise through the block, with 960
            // never used.
            zipList.Add(new Zip(338, "950", "台東市", "台東縣"));
            zipList.Add(new Zip(339, "951", "綠島鄉", "台東縣"));
            zipList.Add(new Zip(340, "952", "蘭嶼鄉", "台東縣"));
            zipList.Add(new Zip(341, "953", "延平鄉", "台東縣"));
            zipList.Add(new Zip(342, "954", "卑南鄉", "台東縣"));
            zipList.Add(new Zip(343, "955", "鹿野鄉", "台東縣"));
            zipList.Add(new Zip(344, "956", "關山鎮", "台東縣"));
            zipList.Add(new Zip(345, "957", "海端鄉", "台東縣"));
            zipList.Add(new Zip(346, "958", "池上鄉", "台東縣"));
            zipList.Add(new Zip(347, "959", "東河鄉", "台東縣"));
            zipList.Add(new Zip(348, "961", "成功鎮", "台東縣"));
            zipList.Add(new Zip(349, "962", "長濱鄉", "台東縣"));
            // 太麻里 is a second bare name with no administrative suffix.
            zipList.Add(new Zip(350, "963", "太麻里", "台東縣"));
            zipList.Add(new Zip(351, "964", "金峰鄉", "台東縣"));
            zipList.Add(new Zip(352, "965", "大武鄉", "台東縣"));
            zipList.Add(new Zip(353, "966", "達仁鄉", "台東縣"));
            // The 澎湖縣 block holds six entries with codes 880 to 885.
            zipList.Add(new Zip(354, "880", "馬公市", "澎湖縣"));
            zipList.Add(new Zip(355, "881", "西嶼鄉", "澎湖縣"));
            zipList.Add(new Zip(356, "882", "望安鄉", "澎湖縣"));
            zipList.Add(new Zip(357, "883", "七美鄉", "澎湖縣"));
            zipList.Add(new Zip(358, "884", "白沙鄉", "澎湖縣"));
            zipList.Add(new Zip(359, "885", "湖西鄉", "澎湖縣"));
            // 金門縣 ends at integer 365, which sits at index 359. Integers 366 to 369 are never
            // added, so the last five entries use integers 370 to 374 at indices 360 to 364, a gap
            // of ten.
            zipList.Add(new Zip(360, "890", "金沙鎮", "金門縣"));
            zipList.Add(new Zip(361, "891", "金湖鎮", "金門縣"));
            zipList.Add(new Zip(362, "892", "金寧鄉", "金門縣"));
            zipList.Add(new Zip(363, "893", "金城鎮", "金門縣"));
            zipList.Add(new Zip(364, "894", "烈嶼鄉", "金門縣"));
            zipList.Add(new Zip(365, "896", "烏坵鄉", "金門縣"));
            // Every 新竹市 entry shares the code "300". A lookup by code returns several records, and
            // a first-match lookup returns 東區 for "300" as long as the list order stays as built
            // here.
            zipList.Add(new Zip(370, "300", "東區", "新竹市"));
            zipList.Add(new Zip(371, "300", "北區", "新竹市"));
            zipList.Add(new Zip(372, "300", "香山區", "新竹市"));
            // The two 嘉義市 entries likewise share "600". These are the last entries in the list, so
            // a search for every record with "300" or "600" must scan to the very end.
            zipList.Add(new Zip(373, "600", "東區", "嘉義市"));
            zipList.Add(new Zip(374, "600", "西區", "嘉義市"));
        }
    }
}
