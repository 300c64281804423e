/*
 * Turns a colour into an uppercase "#RRGGBB" string by scaling each channel from 0–1 to 0–255;
 * alpha is dropped.
 */
using Xamarin.Forms;

namespace TalkApp2BothNew
{
    public static class ColorExtensions
    {
        /// <summary>
        /// "#RRGGBB"
        /// </summary>
        public static string GetHexString(this Color color)
        {
            // The int cast truncates, so a channel of 0.5 gives 127, written as 7F.
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
        }
    }
}
