/*
 * Maps a notification action number to icon text and an icon color for display. Both methods
 * switch over the same cases, 101, 102, 103, 199, 701, the group 801 to 803 sharing one result,
 * and 851, and send any other number to a shared default.
 */
using System;
using Xamarin.Forms;
namespace TalkApp2BothNew.Helpers
{
  public class TalkNotificationHelper
  {
    /// <summary>
    /// 指定したActionNoに対応したアイコンのテキストを取得する
    /// </summary>
    /// <returns>The icon text.</returns>
    /// <param name="actionNo">Action number.</param>
    public static string GetActionNoIconText(short actionNo)
    {
      try
      {

        // Keep this case list in step with GetActionNoIconColor so each action's icon and color
        // stay paired. For example, 802 falls through to the 803 branch, and 500 takes the
        // default.
        switch (actionNo)
        {
          case 101: return "\uf004"; //♡
          case 102: return "\uf164"; //👍
          case 103: return "\uf075"; //💬
          case 199: return "\uf0a1"; //🔊
          case 701: return "\uf09e"; //RSS
          case 801:
          case 802:
          case 803: return "\uF07A";//標準お断り返答
          case 851: return "\uF0E3";//オークション落札
          default: return "\uf075";
        }
      }
      catch
      {
        return "\uf075";
      }
    }
    /// <summary>
    /// 指定したActionNoに対応したアイコン色を取得する
    /// </summary>
    /// <returns>The icon color.</returns>
    /// <param name="actionNo">Action number.</param>
    public static Color GetActionNoIconColor(short actionNo)
    {
      try
      {
        switch (actionNo)
        {
          case 101: return Color.FromHex("e74c3c");
          case 102: return Color.FromHex("42a5f5");
          case 103: return Color.FromHex("ff8000");
          case 199: return Color.FromHex("2bbbad");
          case 701: return Color.FromHex("7266ba");
          case 801:
          case 802:
          case 803: return Color.FromHex("ffca28");//標準お断り返答
          case 851: return Color.FromHex("ba249a");//オークション落札
          default: return Color.FromHex("646464");
        }
      }
      catch
      {
        // The catch returns the same gray as the default case, so callers get the fallback color
        // even if FromHex throws.
        return Color.FromHex("646464");
      }
    }
  }
}
