// Stands in for Android.Content (Context, Intent), Android.Content.PM (the activity attribute
// enums, Permission) and Android.Content.Res (Resources with the phone's screen, ColorStateList).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.OS;
using Android.Util;
using AndroidStandIn;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        Android.Content.Res.Resources _resources;

        public Android.Content.Res.Resources Resources => _resources ??= new Android.Content.Res.Resources(GetType().Assembly);

        /// <summary>
        /// Only the notification service is known here, and any other name gives null. Android
        /// returns a service for other names as well, such as alarm, connectivity or location.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? AndroidSystem.Notifications : null;

        public void StartActivity(Intent intent) => AndroidSystem.StartActivity(intent);
    }

    public class Intent
    {
        public Intent(Context context, Type type)
        {
            Component = type;
        }

        /// <summary>The activity class the intent starts.</summary>
        public Type Component { get; }

        /// <summary>Null until an extra is put.</summary>
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        readonly Assembly _app;
        Dictionary<int, string> _names;

        internal Resources(Assembly app)
        {
            _app = app;
        }

        /// <summary>One phone: 1080 x 1920 pixels at density 2.625.</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 2.625f };

        /// <summary>The file of a resource id, from the app's Resource class (e.g. mipmap/icon →
        /// Resources/mipmap/icon.png beside the app).</summary>
        internal string PathOf(int id)
        {
            _names ??= _app.GetTypes().Where(t => t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(f => f.FieldType == typeof(int))
                    .Select(f => (id: (int)f.GetValue(null), name: t.Name.ToLowerInvariant() + "/" + f.Name)))
                .GroupBy(r => r.id).ToDictionary(g => g.Key, g => g.First().name);
            if (!_names.TryGetValue(id, out var name))
            {
                return null;
            }
            string folder = Path.Combine(Path.GetDirectoryName(_app.Location), "Resources", Path.GetDirectoryName(name));
            return Directory.GetFiles(folder, Path.GetFileName(name) + ".*").FirstOrDefault();
        }
    }

    public class ColorStateList
    {
        ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);
    }
}
