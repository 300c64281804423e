/*
 * One displayed chat message. It combines content fields with the Xamarin.Forms margin, alignment
 * and colours used to render its bubble.
 */
using System;
using TalkApp2BothNew.Enums;
using Xamarin.Forms;

namespace TalkApp2BothNew.Models
{
    public class MessageViewModel
    {
        public DateTime SendTime { get; set; }


        public MsgFrom MsgFrom { get; set; }


        public MsgType MsgType { get; set; }

        public string MsgCont { get; set; }

        public string ImageUri { get; set; }

        /// <summary>
        /// These layout values are stored on the item itself, so each message carries its own
        /// placement and colours.
        /// </summary>
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
    }
}
