/*
 * Dependency-service implementation that colours the Android status bar and chooses light or dark
 * status-bar content. On API 21 and later it takes the main activity's window, clears translucent
 * status and enables drawing of system bar backgrounds. It then sets the background colour parsed
 * from a string, followed by the visibility flags.
 */
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using TalkApp2BothNew.Droid.Dependencies;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
[assembly: Dependency(typeof(StatusBarStyleManagerImplementation))]

namespace TalkApp2BothNew.Droid.Dependencies
{
    public class StatusBarStyleManagerImplementation : IStatusBarStyleManager
    {
        [Obsolete]
        public void SetStatusBarStyle(string bgColorRGB, StatusBarTextEnum textColor)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var currentWindow = GetCurrentWindow();
                // ParseColor accepts strings such as "#RRGGBB" or "#AARRGGBB" and throws on
                // anything it cannot parse.
                currentWindow.SetStatusBarColor(Android.Graphics.Color.ParseColor(bgColorRGB));
                // A light status bar (API 23 on) draws dark text and icons.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M && textColor == StatusBarTextEnum.Dark)
                {
                    currentWindow.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                }
                else
                {
                    // Every other case sets plain Visible, which clears a light flag set earlier
                    // so that the status-bar content returns to its default light look.
                    currentWindow.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;
                }
            }
        }

        [Obsolete]
        private Window GetCurrentWindow()
        {
            var activity = (MainActivity)Xamarin.Forms.Forms.Context;
            var currentWindow = activity.Window;
            currentWindow.ClearFlags(WindowManagerFlags.TranslucentStatus);
            currentWindow.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            return currentWindow;
        }
    }
}
