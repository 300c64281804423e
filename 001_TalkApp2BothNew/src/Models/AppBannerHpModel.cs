/*
 * Plain data holder for one banner: name, image file, width and height, a short action type with
 * optional ActionID, action name and link, and a BgTime/EndTime pair.
 */
using System;

namespace TalkApp2BothNew.Models
{
    public class AppBannerHpModel
    {
        public int BannerID { get; set; }
        public string BannerName { get; set; }
        public string BannerFile { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public short ActionType { get; set; }
        public int? ActionID { get; set; }
        public string ActionName { get; set; }
        public string ActionLink { get; set; }
        public DateTime BgTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
