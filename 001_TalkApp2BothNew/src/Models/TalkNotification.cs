/*
 * Bindable notification item carrying its kind, text, action details and active time window. Only
 * ReadTime raises change notifications.
 */
using System;
using TalkApp2BothNew.ViewModels;

namespace TalkApp2BothNew.Models
{
    public class TalkNotification : ViewModelBase
    {
        public string NotifyKind { get; set; }

        public int NotifyID { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string MessageFull { get; set; }

        public short ActionNo { get; set; }

        public string ActionNoDesc { get; set; }

        public string ArgsJsonString { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }


        /// <summary>
        /// ReadTime is null while the notification is unread; setting it goes through SetProperty,
        /// so bound views update.
        /// </summary>
        private DateTime? _readTime;
        public DateTime? ReadTime { 
            get { return _readTime; }
            set { SetProperty(ref _readTime, value); }
        }


    }
}
