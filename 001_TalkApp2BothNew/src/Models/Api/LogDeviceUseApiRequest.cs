/*
 * Builds a device-use log entry: the Device base fields plus the current talk ID, app version, the
 * given action and the local time at construction, with latitude and longitude fixed at 0.
 */
using System;
namespace TalkApp2BothNew.Models.Api
{
  public class LogDeviceUseApiRequest : Device
  {
    //コンストラクタ
    public LogDeviceUseApiRequest(string action)
    {
      this.TalkID = App.talkID;
      this.AppVersion = App.appVersion;
      this.Action = action;
      this.ActTime = DateTime.Now;
      this.GeoLocationLat = 0;
      this.GeoLocationLng = 0;
    }
    public int TalkID { get; set; }
    public string AppVersion { get; set; }
    public string Action { get; set; }
    public DateTime ActTime { get; set; }
    public double GeoLocationLat { get; set; }
    public double GeoLocationLng { get; set; }
  }
}
