/*
 * Live stream list item: ID, supplier ordering value, name, picture, video URI, and start and end
 * times.
 */
using System;

namespace TalkApp2BothNew.Models
{
    public class TsLiveStreamListVM
    {
        public int LsID { get; set; }

        /// <summary>
        /// 自訂供應商排序。
        /// </summary>
        public short OrderSupplier { get; set; }

        public string LsName { get; set; }


        public string LsPic { get; set; }

        public string VideoUri { get; set; }

        public DateTime BgTime { get; set; }

        public DateTime EndTime { get; set; }

    }
}
