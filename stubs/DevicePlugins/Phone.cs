// The seam between the plug-in stand-ins and the stand-in phone (stubs/AndroidHost): the state the
// phone sets and the browser it shows addresses in.
using System;

namespace DevicePlugins
{
    public static class Phone
    {
        public static bool Offline { get; set; }
        public static string DeviceId { get; set; } = "phone-" + Environment.MachineName.ToLowerInvariant();
        /// <summary>The picture the gallery hands over on the next pick; null when none.</summary>
        public static string GalleryPhotoPath { get; set; }
        public static Action<Uri> BrowserOpened { get; set; }
    }
}
