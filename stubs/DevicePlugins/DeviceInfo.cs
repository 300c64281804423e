// Stand-in for Plugin.DeviceInfo: the stand-in phone's identity.
using DevicePlugins;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Android,
        iOS
    }

    public interface IDeviceInfo
    {
        string Id { get; }
        string Model { get; }
        Platform Platform { get; }
        string Version { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new PhoneDeviceInfo();

        class PhoneDeviceInfo : IDeviceInfo
        {
            public string Id => Phone.DeviceId;
            /// <summary>
            /// Fixed values here; Plugin.DeviceInfo reports the real device's model and version.
            /// </summary>
            public string Model => "Stand-in Phone";
            public Platform Platform => Platform.Android;
            public string Version => "8.0";
        }
    }
}
