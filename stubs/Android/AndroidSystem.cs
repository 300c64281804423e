// Stands in for the Android system around the app: the activity manager that starts activities
// from Intents, the notification service, and the system's log of what happened (the phone prints it).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace AndroidStandIn
{
    public static class AndroidSystem
    {
        static readonly List<string> _events = new List<string>();

        /// <summary>The system's notification service.</summary>
        public static NotificationManager Notifications { get; private set; } = new NotificationManager();

        /// <summary>The activity shown last.</summary>
        public static Activity Foreground { get; private set; }

        /// <summary>Every event since the phone started: "activity X [extras]", "page Y", "script S", ...</summary>
        public static IReadOnlyList<string> Events => _events;

        /// <summary>A new phone: no notifications, no activity, nothing logged.</summary>
        public static void Reset()
        {
            lock (_events) _events.Clear();
            Notifications = new NotificationManager();
            Foreground = null;
            WebViewStandIn.ClearCookies();
        }

        public static void Report(string line)
        {
            lock (_events) _events.Add(line);
        }

        /// <summary>Creates the activity the Intent names and runs its OnCreate with the Intent.</summary>
        public static void StartActivity(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Report("activity " + intent.Component.Name + (intent.Extras == null ? "" : " " + intent.Extras));
            Foreground = activity;
            activity.PerformCreate();
        }
    }
}
