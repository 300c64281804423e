/*
 * Turns Firebase data messages into tappable Android status-bar notifications and reports
 * refreshed device tokens to the app's push registration API. OnMessageReceived reads fields from
 * the message data and passes a NotificationPayload to SendNotification only when the
 * ShowStatusBar setting is on and an ActionNo is present. SendNotification serializes the payload
 * into an intent for SplashActivity under the key NotificationPayload, the same key MainActivity
 * reads back. On Android O and later the notification goes to the channel that MainActivity
 * creates at startup.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;
using Newtonsoft.Json;

namespace TalkApp2BothNew.Droid
{
    /// <summary>
    /// Firebase收到訊息時start
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseNotificationService : FirebaseMessagingService
    {   
        [Obsolete]
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                // Any failure here, such as a non-numeric NotifyID or ActionNo, is swallowed by
                // the empty catch, so the message is dropped without a notification.
                if(App.AppSetting.ShowStatusBar && message.Data["ActionNo"] != null)
                {
                    SendNotification(new Models.NotificationPayload
                    {
                        NotifyID = Convert.ToInt32(message.Data["NotifyID"]),
                        Title = message.Data["Title"],
                        Message = message.Data["Message"],
                        ActionNo = Convert.ToInt16(message.Data["ActionNo"]),
                        ArgsJsonString = message.Data["ArgsJsonString"],
                    });
                }
            }
            catch (Exception)
            {

            }
        }

        [Obsolete]
        void SendNotification(Models.NotificationPayload notificationPayload)
        {
            // The id is ActionNo's digits followed by NotifyID reduced to at most six digits, e.g.
            // ActionNo 3 and NotifyID 1234567 give 1234567 % 999999 = 234568 and id 3234568; a
            // repeated id replaces the earlier notification.
            int notificationId = Convert.ToInt32(notificationPayload.ActionNo.ToString() + (notificationPayload.NotifyID % 999999).ToString());

            Intent intent = new Intent(this, typeof(SplashActivity));
            intent.PutExtra("NotificationPayload", JsonConvert.SerializeObject(notificationPayload));

            var builder = new Notification.Builder(this);
            var bigTextStyle = new Notification.BigTextStyle();
            bigTextStyle.BigText(notificationPayload.Message);
            bigTextStyle.SetSummaryText("快來看看");
            // The id doubles as the PendingIntent request code, and CancelCurrent drops any
            // earlier pending intent with that code so a tap carries this payload's extras.
            builder.SetContentIntent(PendingIntent.GetActivity(this, notificationId, intent, PendingIntentFlags.CancelCurrent))
                .SetColor(Color.ParseColor("#345aa4")
                .ToArgb())
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Mipmap.icon))
                .SetTicker(notificationPayload.Title)
                .SetContentTitle(notificationPayload.Title)
                .SetContentText(notificationPayload.Message)
                .SetStyle(bigTextStyle)
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification)) //設置通知聲音
                .SetAutoCancel(true); //設置點選了可以自動清除通知

            // From Android O a notification needs a channel, and this id must match the one
            // registered in MainActivity.CreateNotificationChannel.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                builder.SetChannelId(App.AndroidNotificationChannelID);
            }

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                builder.SetVisibility(NotificationVisibility.Public); // 锁屏时显示

                // High priority is applied only when the ShowTop setting is on; otherwise the
                // builder's default priority is kept.
                if (App.AppSetting.ShowTop)
                {
                    builder.SetPriority((int)NotificationPriority.High); // 通知在通知栏置顶；设置为NotificationPriority.MIN可以不置顶
                }
            }

            var manager = NotificationManager.FromContext(this);
            manager.Notify(notificationId, builder.Build());
        }
    }
    /// <summary>
    /// Firebase收到訊息時end
    /// </summary>




    /// <summary>
    /// Firebase註冊Service start
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    [Obsolete]
    public class FirebaseRegistrationService : Firebase.Iid.FirebaseInstanceIdService
    {
        [Obsolete]
        public async override void OnTokenRefresh()
        {
            // OnTokenRefresh is async void, so this try also catches failures of the awaited
            // registration call, and a failed registration is dropped silently.
            try
            {
                string token = Firebase.Iid.FirebaseInstanceId.Instance.Token;
                await Services.ApiService.RegisterDevicePns(token);
            }
            catch (Exception)
            {

            }
        }
    }
    /// <summary>
    /// Firebase註冊Service end
    /// </summary>
}
