/*
 * Hosts the Xamarin.Forms app on Android: initializes Forms and the plugins it uses, stores the
 * screen size in density-independent units and in pixels on static App fields, makes sure the
 * notification channel exists, then loads App. When the activity is started with the
 * NotificationPayload extra, its JSON is deserialized onto App.notificationPayload before
 * LoadApplication, so the shared code can act on it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using FFImageLoading.Forms.Platform;
using Newtonsoft.Json;
using Plugin.CurrentActivity;

namespace TalkApp2BothNew.Droid
{
    /// <summary>
    /// Not the launcher activity; listing orientation and screen size under ConfigurationChanges
    /// keeps the activity from being recreated on those changes, and the screen is locked to
    /// portrait.
    /// </summary>
    [Activity(Label = "林小華聊聊", MainLauncher = false, Icon = "@mipmap/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait )]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Layout resources must be set before base.OnCreate so the Forms activity can inflate
            // the tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            //先Pop相簿的授權詢問視窗
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            //抓width,height並存到APP內的一個自訂變數
            App.displayScreenWidth = (double)this.Resources.DisplayMetrics.WidthPixels / this.Resources.DisplayMetrics.Density;

            // As with the width, pixels are divided by density, e.g. 2340 pixels at density 3.0
            // give 780 units.
            App.displayScreenHeight = (double)this.Resources.DisplayMetrics.HeightPixels / this.Resources.DisplayMetrics.Density;

            App.displayScaleFactor = this.Resources.DisplayMetrics.Density;

            //取得裝置真實的pixel解析度
            App.physicalDisplayScreenWidth = this.Resources.DisplayMetrics.WidthPixels;
            App.physicalDisplayScreenHeight = this.Resources.DisplayMetrics.HeightPixels;

            CachedImageRenderer.Init(false);

            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();

            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            // Runs on every start; CreateNotificationChannel skips the work when the channel
            // already exists.
            CreateNotificationChannel();

            if (Intent.Extras != null)
            {
                if (Intent.Extras.ContainsKey("NotificationPayload"))
                {

                    //需要下載後才會有值
                    App.notificationPayload = JsonConvert.DeserializeObject<Models.NotificationPayload>(Intent.Extras.GetString("NotificationPayload", ""));
                }
            }

            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            //先Pop相簿的授權詢問視窗
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void CreateNotificationChannel()
        {
            // NotificationChannel does not exist below Android O, so older versions post
            // notifications without one.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            var channel = new NotificationChannel(App.AndroidNotificationChannelID, App.AndroidNotificationChannelName, NotificationImportance.Default)
            {
                Description = App.AndroidNotificationChannelDescription,
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);

            var notificationChannel = notificationManager.GetNotificationChannel(App.AndroidNotificationChannelID);

            // Registers only when the id is unknown, so a channel the system already holds keeps
            // its existing settings.
            if(notificationChannel == null)
            {
                //不存在此channel
                notificationManager.CreateNotificationChannel(channel);//register the channel with the system
            }
        }
    }
}
