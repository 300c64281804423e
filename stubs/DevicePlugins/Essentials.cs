// Stand-in for Xamarin.Essentials' Connectivity and Browser on the stand-in phone.
using System;
using System.Threading.Tasks;
using DevicePlugins;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Phone.Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public static class Browser
    {
        /// <summary>
        /// Ignores launchMode and opens nothing, only passing the address to Phone.BrowserOpened.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Phone.BrowserOpened?.Invoke(uri);
            return Task.CompletedTask;
        }
    }
}
