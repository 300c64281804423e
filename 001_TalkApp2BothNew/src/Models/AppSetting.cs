/*
 * Keeps two display flags, ShowStatusBar and ShowTop, and stores them as JSON in AppSetting.dat
 * through the platform IFileSaveAndLoad service.
 */
using Newtonsoft.Json;
using TalkApp2BothNew.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalkApp2BothNew.Models
{
    public class AppSetting
    {
        public readonly string appSettingFileName = "AppSetting.dat";

        public AppSetting(bool showStatusBar = true, bool showTopBar = true)
        {
            ShowStatusBar = showStatusBar;
            ShowTop = showTopBar;
        }

        public bool ShowStatusBar { get; set; }
        public bool ShowTop { get; set; }

        public void LoadFromFile()
        {
            // Only a non-null result overwrites the two flags, so a file holding JSON null leaves
            // the values given to the constructor.
            AppSetting appSetting = JsonConvert.DeserializeObject<AppSetting>(DependencyService.Get<IFileSaveAndLoad>().LoadFile(appSettingFileName));
            if (appSetting != null)
            {
                ShowStatusBar = appSetting.ShowStatusBar;
                ShowTop = appSetting.ShowTop;
            }
        }

        public void SaveToFile()
        {
            // The whole object is serialized, and LoadFromFile later reads back only the two
            // flags.
            string appSettingJSON = JsonConvert.SerializeObject(this);
            DependencyService.Get<IFileSaveAndLoad>().SaveFile(appSettingFileName, appSettingJSON);
        }
    }
}
