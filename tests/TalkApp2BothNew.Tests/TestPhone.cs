using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;

namespace TalkApp2BothNew.Tests
{
    /// <summary>The stand-in phone, and stubs/Server in process on one address for the whole run
    /// (App reads TALKAPP_SERVER once per process); with no server started, every request is refused.</summary>
    static class TestPhone
    {
        public static readonly string ServerUrl = "http://127.0.0.1:" + FreePort();

        [ModuleInitializer]
        internal static void PointAppAtServer() => Environment.SetEnvironmentVariable("TALKAPP_SERVER", ServerUrl);

        /// <summary>The test's thread, a pool thread, is the phone's main thread and stays busy: with the pool
        /// at its minimum, timer callbacks (animation frames, Device.StartTimer) wait for it to grow, and the
        /// phone takes the app for idle too early.</summary>
        [ModuleInitializer]
        internal static void EnoughPoolThreads() => System.Threading.ThreadPool.SetMinThreads(16, 16);

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A new phone folder, optionally holding one of the app's files.</summary>
        public static string NewHome(string documentsFile = null, string content = null)
        {
            string home = Path.Combine(Path.GetTempPath(), "talkapp-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            if (documentsFile != null)
                File.WriteAllText(Path.Combine(home, "Documents", documentsFile), content);
            return home;
        }

        public static PhoneHost Started(string home = null)
        {
            var phone = new PhoneHost(home ?? NewHome());
            phone.Start();
            return phone;
        }

        /// <summary>王小明 (M7X2K9), a seeded member, as the app keeps a signed-in member in Member.dat.</summary>
        public const string Ming = "{\"MemberID\":\"M7X2K9\",\"WebMemberInfo\":\"TalkMember=9f3c2a71e5b84d06a1c7\",\"Name\":\"王小明\"}";

        /// <summary>The app started with its home banner closed (the banner shows at most once an hour).</summary>
        public static PhoneHost Home(string home = null)
        {
            var phone = Started(home);
            if (phone.Find("CloseCircle.png") > 0)
                phone.Tap("CloseCircle.png");
            return phone;
        }

        /// <summary>Opens the side menu and taps its rows in turn (a section, then a row inside it).</summary>
        public static string Menu(this PhoneHost phone, params string[] rows)
        {
            string screen = phone.Tap("{f0c9}");
            foreach (var row in rows)
                screen = phone.Tap(row);
            return screen;
        }

        /// <summary>A swipe that meets the end of the page's list twice before the page the first asks for arrives.</summary>
        public static string SwipeTwiceAtTheEnd(this PhoneHost phone)
        {
            var scroll = (IScrollViewController)phone.CurrentPage.FindByName<ScrollView>("pageScrollView");
            scroll.SetScrolledPosition(0, 100000);
            scroll.SetScrolledPosition(0, 100001);
            return phone.Do("screen");
        }

        /// <summary>Taps the first element whose screen line holds the text.</summary>
        public static string Tap(this PhoneHost phone, string text)
        {
            int n = phone.Find(text);
            if (n == 0)
                throw new InvalidOperationException($"no \"{text}\" on the screen:\n{phone.Screen()}");
            return phone.Do("tap " + n);
        }
    }

    /// <summary>A fresh stubs/Server (newly seeded) for one test; xunit disposes it after the test.</summary>
    public class WithServer : IDisposable
    {
        protected readonly WebApplication Server;
        protected readonly Server.State State;

        public WithServer()
        {
            Server = global::Server.StubServer.Create(new[] { "--urls", TestPhone.ServerUrl });
            Server.StartAsync().GetAwaiter().GetResult();
            State = Server.Services.GetRequiredService<Server.State>();
        }

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)Server).Dispose();
        }
    }
}
