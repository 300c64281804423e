// Stands in for the Android parts of the plug-ins the head starts: Firebase (messaging and instance
// id), Plugin.CurrentActivity, FFImageLoading.Forms.Platform, CarouselView.FormsPlugin.Android and
// Xamarin.Essentials.Platform.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        /// <summary>The data message's keys and values.</summary>
        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Firebase calls OnMessageReceived when a data message arrives.</summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}

namespace Firebase.Iid
{
    /// <summary>Firebase calls OnTokenRefresh when the phone's token is (re)issued.</summary>
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }

    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The token Firebase issued to this app on this phone.</summary>
        public string Token { get; } = Guid.NewGuid().ToString("N");
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivity();

        class CurrentActivity : ICurrentActivity
        {
            public Activity Activity { get; private set; }

            public void Init(Activity activity, Bundle bundle) => Activity = activity;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>The phone draws CachedImage itself (stubs/AndroidHost): nothing to register.</summary>
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace CarouselView.FormsPlugin.Android
{
    /// <summary>The phone draws CarouselViewControl itself (stubs/AndroidHost): nothing to register.</summary>
    public static class CarouselViewRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>The stand-in plug-ins (stubs/DevicePlugins) ask for no permissions.</summary>
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
