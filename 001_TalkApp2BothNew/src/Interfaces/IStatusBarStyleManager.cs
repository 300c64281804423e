/*
 * Contract for setting the status bar background color and the text style.
 */
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.Interfaces
{
    public interface IStatusBarStyleManager
    {
        void SetStatusBarStyle(string bgColorRGB, StatusBarTextEnum textColor);
    }
}
