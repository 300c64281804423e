/*
 * Display label for an auction state, pairing the label type with text and colour strings.
 */
using Xamarin.Forms;

namespace TalkApp2BothNew.Models
{
    public class TsAuctionLabel
    {
        public TsAuctionLabel(TalkApp2BothNew.Enums.TsAuctionLabelType labelType, string textColorRGB, string bgColorRGB)
        {
            LabelType = labelType;
            // The text is the enum member's name from ToString, so renaming an enum member changes
            // the displayed text.
            Text = labelType.ToString();
            TextColorRGB = textColorRGB;
            // Colours are kept as raw RGB strings and are not parsed here.
            BgColorRGB = bgColorRGB;
        }

        public TalkApp2BothNew.Enums.TsAuctionLabelType LabelType { get; set; }

        public string Text { get; set; }

        public string TextColorRGB { get; set; }

        public string BgColorRGB { get; set; }
    }
}
