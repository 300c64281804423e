/*
 * Device details read live from CrossDeviceInfo.Current on every property access; nothing is
 * cached or stored.
 */
using Plugin.DeviceInfo;

namespace TalkApp2BothNew.Models
{
    public class Device
    {
        public string DeviceID { get => CrossDeviceInfo.Current.Id; }
        public string DeviceModel { get => CrossDeviceInfo.Current.Model; }
        public string DevicePlatform { get => CrossDeviceInfo.Current.Platform.ToString(); }
        public string DeviceVersion { get => CrossDeviceInfo.Current.Version; }
    }
}
