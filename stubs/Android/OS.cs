// Stands in for the small Android namespaces the head uses: Android.OS (Bundle, Build), Android.Util
// (DisplayMetrics), Android.Runtime, Android.Text (InputTypes), Android.Media (RingtoneManager),
// Android.Net (Uri), Android.Support.V4.App (imported only) and Java.Lang (Object).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutString(string key, string value) => _values[key] = value;

        /// <summary>The default when the key is missing or its value is null or not a string.</summary>
        public string GetString(string key, string defaultValue) => _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public override string ToString() => string.Join(" ", _values.Select(kv => kv.Key + "=" + kv.Value));
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        O = 26
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>The ids of an app are final here: there are no library ids to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        TextFlagMultiLine = 0x20000
    }
}

namespace Android.Net
{
    public class Uri
    {
        internal Uri(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => new Android.Net.Uri("content://settings/system/notification_sound");
    }
}

namespace Android.Support.V4.App
{
    /// <summary>The head imports this namespace and uses nothing from it.</summary>
    internal static class NamespaceOnly
    {
    }
}
