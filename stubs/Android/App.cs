// Stands in for Android.App: activities and services with their attributes, notifications, the
// notification manager (keeps channels and posted notifications) and pending intents.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidStandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        internal void PerformCreate() => OnCreate(null);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }

    public class Service : Context
    {
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public enum NotificationPriority
    {
        High = 1
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            // Name and importance are dropped here. On Android the channel keeps both, and the
            // system uses them when it shows the channel's notifications.
            Id = id;
        }

        public string Id { get; }
        public string Description { get; set; }
    }

    public class Notification
    {
        public string Title { get; private set; }
        public string Text { get; private set; }
        public string Ticker { get; private set; }
        public string BigText { get; private set; }
        public string Summary { get; private set; }
        public string ChannelId { get; private set; }
        public int Priority { get; private set; }
        public int Color { get; private set; }
        public int SmallIcon { get; private set; }
        public Bitmap LargeIcon { get; private set; }
        public Android.Net.Uri Sound { get; private set; }
        public bool AutoCancel { get; private set; }
        public NotificationVisibility Visibility { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        public class Style
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text;
            internal string Summary;

            public BigTextStyle BigText(string text)
            {
                Text = text;
                return this;
            }

            public BigTextStyle SetSummaryText(string text)
            {
                Summary = text;
                return this;
            }
        }

        public class Builder
        {
            readonly Notification _n = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetColor(int argb) { _n.Color = argb; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) { _n.LargeIcon = icon; return this; }
            public Builder SetTicker(string text) { _n.Ticker = text; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetSound(Android.Net.Uri sound) { _n.Sound = sound; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetChannelId(string channelId) { _n.ChannelId = channelId; return this; }
            public Builder SetVisibility(NotificationVisibility visibility) { _n.Visibility = visibility; return this; }
            public Builder SetPriority(int priority) { _n.Priority = priority; return this; }

            public Builder SetStyle(Style style)
            {
                if (style is BigTextStyle big)
                {
                    _n.BigText = big.Text;
                    _n.Summary = big.Summary;
                }
                return this;
            }

            public Notification Build() => _n;
        }
    }

    /// <summary>The notification service: channels by id and the posted notifications by id, in
    /// the order they were posted.</summary>
    public class NotificationManager
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly List<(int id, Notification notification)> _posted = new List<(int, Notification)>();

        public static NotificationManager FromContext(Context context) => AndroidSystem.Notifications;

        public IReadOnlyList<Notification> Posted => _posted.Select(p => p.notification).ToList();

        public NotificationChannel GetNotificationChannel(string id) => _channels.TryGetValue(id, out var c) ? c : null;

        public void CreateNotificationChannel(NotificationChannel channel) => _channels[channel.Id] = channel;

        /// <summary>From API 26 a notification whose channel does not exist is not shown.</summary>
        public void Notify(int id, Notification notification)
        {
            if (notification.ChannelId == null || !_channels.ContainsKey(notification.ChannelId))
            {
                AndroidSystem.Report("notification dropped: no channel " + notification.ChannelId);
                return;
            }
            _posted.RemoveAll(p => p.id == id);
            _posted.Add((id, notification));
        }

        /// <summary>The person taps a posted notification: its intent is sent, and an auto-cancel
        /// notification goes away.</summary>
        public void Tap(Notification notification)
        {
            if (notification.AutoCancel)
            {
                _posted.RemoveAll(p => p.notification == notification);
            }
            notification.ContentIntent?.Send();
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        CancelCurrent = 0x10000000
    }

    public class PendingIntent
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// requestCode and flags are ignored, and each call wraps the given Intent in a new object.
        /// Android instead matches an existing pending intent by request code and intent, and
        /// CancelCurrent cancels that one before a new one is made.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent(intent);

        public void Send() => AndroidSystem.StartActivity(Intent);
    }
}
