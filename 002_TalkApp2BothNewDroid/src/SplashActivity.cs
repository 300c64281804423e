/*
 * Launcher activity drawn with the splash theme that at once starts MainActivity, copying a
 * notification payload from its own intent when one is present.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TalkApp2BothNew.Droid.Dependencies;
using Plugin.CurrentActivity;
using Firebase;
using Android.Graphics;
using FFImageLoading;

namespace TalkApp2BothNew.Droid
{
    [Activity(Label = "狄志為聊聊", Icon = "@mipmap/icon", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The payload is copied under the same key, with an empty string as the default value.
            Intent i = new Intent(this, typeof(MainActivity));
            if (Intent.Extras != null && Intent.Extras.ContainsKey("NotificationPayload"))
            {
                //當App沒啟動，推播過來以致開啟App時，要保存這次傳來的通知資訊，等待OnReceiveNotificationEvent.cs中，當User一進app時，要拿來用
                i.PutExtra("NotificationPayload", Intent.Extras.GetString("NotificationPayload", ""));
            }
            // The splash activity does no other work, and because NoHistory is set, pressing back
            // in MainActivity does not return here.
            StartActivity(i);
        }
    }
}
