/*
 * Registers this device's push-notification handle. It adds the talk ID, member ID and first-open
 * time to the device details inherited from Device.
 */
using System;

namespace TalkApp2BothNew.Models.Api
{
    public class DevicePnsRegistrationApiRequest : Device
    {
        public DevicePnsRegistrationApiRequest(string pnsHandle)
        {
            // The member ID is empty when no member is signed in.
            MemberID = App.Member != null ? App.Member.MemberID : "";
            PnsHandle = pnsHandle;
            // This is local time at construction.
            FirstOpenTime = DateTime.Now;
        }

        /// <summary>
        /// TalkID is read from App.talkID on every access and is never stored.
        /// </summary>
        public int TalkID { get => App.talkID; }
        public string MemberID { get; set; }
        public string PnsHandle { get; set; }

        public DateTime FirstOpenTime { get; set; }
    }
}
