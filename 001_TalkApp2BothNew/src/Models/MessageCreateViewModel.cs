/*
 * Message to be sent in a talk. The constructor stamps the talk ID, and the caller fills in the
 * sender, time, type, text or Base64 picture.
 */
using System;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Models
{
    public class MessageCreateViewModel
    {
        public MessageCreateViewModel()
        {
            TalkID = App.talkID;
        }

        public int TalkID { get; set; }

        /// <summary>
        /// MemberID is an int here, whereas Member.MemberID is a string.
        /// </summary>
        public int MemberID { get; set; }

        public DateTime SendTime { get; set; }


        public MsgFrom MsgFrom { get; set; }


        public MsgType MsgType { get; set; }

        public string MsgCont { get; set; }

        /// <summary>
        /// The picture travels as Base64 text, with its file extension sent separately.
        /// </summary>
        public string MsgPicBase64 { get; set; }

        public string MsgPicExt { get; set; }
    }
}
