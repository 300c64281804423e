using System;
using System.IO;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Text;
using AndroidHost;
using AndroidStandIn;
using TalkApp2BothNew;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalkApp2BothNew.Tests
{
    /// <summary>The app started by its Android head (SplashActivity → MainActivity → App) on the
    /// stand-in phone, with no server: every request is refused.</summary>
    public class PhoneTests
    {
        /// <summary>
        /// For string.Format, {{ and }} become literal braces and {0} takes the ActionNo; NotifyID
        /// is 5, title t, message m, with empty ArgsJsonString.
        /// </summary>
        const string Push = "push {{\"NotifyID\":\"5\",\"Title\":\"t\",\"Message\":\"m\",\"ActionNo\":\"{0}\",\"ArgsJsonString\":\"\"}}";

        [Fact]
        public void ColdStartWithoutServerShowsApiFailPage()
        {
            var phone = TestPhone.Started();

            // Every request is refused, so the start goes Splash → Main activity → MainPage and
            // then on to ErrorPage.
            Assert.Equal(new[] { "activity SplashActivity", "activity MainActivity", "page MainPage", "page ErrorPage" }, phone.History.Take(4));
            Assert.Contains("無法取得資料", phone.Screen());
        }

        [Fact]
        public void PushedMessageBecomesNotificationOnlyWithActionNoAndSettingOn()
        {
            var phone = TestPhone.Started();

            // With an ActionNo and the status-bar setting on, the push becomes a notification.
            phone.Do(string.Format(Push, 999));
            // Has no ActionNo, so no notification is made.
            phone.Do("push {\"NotifyID\":\"6\",\"Title\":\"x\",\"Message\":\"y\"}");
            App.AppSetting.ShowStatusBar = false;
            // Replace changes only NotifyID 5 to 7, the template's one "5"; with ShowStatusBar
            // off, this push is dropped too, leaving one notification.
            phone.Do(string.Format(Push.Replace("5", "7"), 999));

            var notification = Assert.Single(phone.Notifications);
            // Text and BigText both carry the message, while the summary and the channel ID are
            // fixed values.
            Assert.Equal(("t", "m", "m", "快來看看", "TalkApp-195"), (notification.Title, notification.Text, notification.BigText, notification.Summary, notification.ChannelId));
        }

        [Fact]
        public void OpenedNotificationLeadsToPageOfItsActionNo()
        {
            var phone = TestPhone.Started();

            // An unknown ActionNo such as 999 leaves the app on MainPage but keeps the payload in
            // App.notificationPayload.
            Assert.Equal("page MainPage", Opened(phone, 999).First(e => e.StartsWith("page ")));
            Assert.Equal(999, App.notificationPayload.ActionNo);
            // 861 opens OnlineMessagePage, which sends a guest on to LoginWebPage.
            Assert.Equal(new[] { "page OnlineMessagePage", "page LoginWebPage" }, Opened(phone, 861).Where(e => e.StartsWith("page ")).Take(2));
        }

        /// <summary>What the phone did after the person opened the notification of a pushed message.</summary>
        static string[] Opened(PhoneHost phone, int actionNo)
        {
            phone.Do(string.Format(Push, actionNo));
            // The history length is recorded before opening, so only what the open caused is
            // returned.
            int before = phone.History.Count;
            phone.Do("open 1");
            return phone.History.Skip(before).ToArray();
        }

        [Fact]
        public void MemberAndSettingSurviveRestart()
        {
            string home = TestPhone.NewHome();
            TestPhone.Started(home);
            // SaveMember writes the member, while the setting change persists only through the
            // explicit SaveToFile.
            App.SaveMember(new Member { MemberID = "m1", WebMemberInfo = "TalkMember=abc" });
            App.AppSetting.ShowStatusBar = false;
            App.AppSetting.SaveToFile();

            // A second start on the same home reads both files back into App.
            TestPhone.Started(home);

            Assert.Equal("m1", App.Member?.MemberID);
            Assert.False(App.AppSetting.ShowStatusBar);
        }

        [Fact]
        public void StatusBarTakesThemeColour()
        {
            var phone = TestPhone.Started(TestPhone.NewHome("AppTheme.dat", "{\"StatusBarBgColor\":\"123456\",\"StatusBarTextColor\":0}"));

            Assert.True(phone.Window.StatusBarColorShown);
            Assert.Equal("#123456", phone.Window.StatusBarColor.ToString());
            // StatusBarTextColor 0 gives dark status bar text, so LightStatusBar is off.
            Assert.False(phone.Window.LightStatusBar);
        }

        [Fact]
        public void CustomEditorRendererRunsForOnlineMessageEditor()
        {
            var phone = TestPhone.Started(TestPhone.NewHome("Member.dat", "{\"MemberID\":\"m1\",\"WebMemberInfo\":\"TalkMember=abc\"}"));
            // Opening an 861 push while signed in lands on OnlineMessagePage, where the custom
            // editor lives.
            Opened(phone, 861);

            var page = Assert.IsType<OnlineMessagePage>(phone.CurrentPage);
            // Walks the whole logical tree, because the editor is nested inside layouts.
            var editor = page.LogicalChildren.SelectMany(Descendants).OfType<CustomRenderers.CustomEditor>().Single();
            var control = Assert.IsAssignableFrom<EditorRenderer>(FormsPlatform.GetRenderer(editor)).Control;
            // The renderer replaces the background with a GradientDrawable of colour 0, makes
            // input multi-line and sets a black hint colour.
            Assert.Equal(0, Assert.IsType<GradientDrawable>(control.Background).Color);
            Assert.Equal(InputTypes.TextFlagMultiLine, control.RawInputType);
            Assert.Equal(Android.Graphics.Color.Black.ToArgb(), control.HintTextColor.DefaultColor);
        }

        /// <summary>
        /// Depth-first walk that yields the element itself before its logical children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Element> Descendants(Element e)
            => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));
    }
}
