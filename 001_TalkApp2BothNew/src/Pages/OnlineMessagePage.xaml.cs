/*
 * Shows the logged-in member's online message web page in a web view, with a composer bar below it
 * and a live-stream tip row above it. The constructor sets the composer layout and runs the
 * live-stream check once, then again every three minutes through MyTimer; the details it stores
 * are what the tip row opens. OnAppearing sends the user to an error or login page when there is
 * no network or no member, and otherwise loads the site for that member. Text, camera and gallery
 * sends each build a MessageCreateViewModel and post it through SendMessage. The web page's
 * doNotShoot variable is set true while the menu is open, and false after it closes or after any
 * navigation.
 */
using Plugin.Media;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.UserCtrls;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineMessagePage : ContentPage
    {
        /// <summary>
        /// Filled by CheckLiveStream and read when the tip row is tapped; they keep their defaults
        /// until a stream is found, and keep old values after the row is hidden.
        /// </summary>
        private int _lsID;
        private string _lsVideoUri;
        /// <summary>
        /// Shared width for the menu, camera, picker and send columns; a column is hidden by
        /// setting its width to 0.
        /// </summary>
        private int _sendColumnWidth = 42;
        private string _lsName = "";

        private MyTimer _checkLiveStreamTimer;

        
        public OnlineMessagePage()
        {
            InitializeComponent();

            // Starting layout: the camera and picker buttons show, and the menu and send columns
            // stay hidden until the editor gets focus or text.
            MsgMenuColumn.Width = 0;
            CameraColumn.Width = _sendColumnWidth;
            PickPhotoColumn.Width = _sendColumnWidth;
            SendColumn.Width = 0;

            // The first check starts here without being awaited; the timer repeats it every three
            // minutes.
            CheckLiveStream();

            _checkLiveStreamTimer = new MyTimer(TimeSpan.FromMinutes(3), async () => {
                await CheckLiveStream();
            });
            _checkLiveStreamTimer.Start(true);
        }

        /// <summary>
        /// A non-null result from App.CheckLiveStream makes the tip row 42 high and stores the
        /// stream's details; null collapses the row to 0. Any exception is ignored, so the row
        /// keeps its previous height and the timer callback does not throw.
        /// </summary>
        private async Task CheckLiveStream()
        {
            try
            {
                TsLiveStreamListVM newLs = await App.CheckLiveStream();

                if (newLs != null)
                {
                    LiveStreamTipRow.Height = 42;
                    _lsID = newLs.LsID;
                    _lsName = newLs.LsName;
                    _lsVideoUri = newLs.VideoUri;
                    // The picture address is talkShoppingFileWebUrl followed directly by
                    // "TsLiveStream/" and LsPic, with nothing inserted between them.
                    LiveStreamPic.Source = ImageSource.FromUri(new Uri(string.Format("{0}TsLiveStream/{1}", App.talkShoppingFileWebUrl, newLs.LsPic)));
                    LiveStreamNameLabel.Text = newLs.LsName;
                }
                else
                {
                    LiveStreamTipRow.Height = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        private void LiveStreamGrid_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Uses whatever id, name and video address the last successful check stored.
                App.NavigateRootPage(new LiveStreamPage(_lsID, _lsName, _lsVideoUri), true);
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }

        protected override void OnAppearing()
        {
            try
            {

                // The safe-area measurement runs only while App.StatusBarHeightIsSetting is false,
                // and this block sets it true straight away.
                if (!App.StatusBarHeightIsSetting)
                {
                    App.StatusBarHeightIsSetting = true;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS the top safe-area inset becomes the status bar height, both in
                        // App and in statusBarRow; the safe area is then switched off, so that row
                        // supplies the top spacing instead.
                        Thickness thickness = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<iOS>());
                        App.StatusBarHeight = thickness.Top;
                        statusBarRow.Height = thickness.Top;

                        Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);
                    }
                    else
                    {
                        App.StatusBarHeight = 0;
                    }
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // The status bar colours come from App.AppTheme and are applied on every
                    // appearance on iOS.
                    DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                }

                // Each redirect returns at once, so the browser is not loaded and no handlers are
                // attached.
                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }
                if (App.Member == null)
                {
                    // The login page is given a new OnlineMessagePage as its argument.
                    App.NavigateRootPage(new LoginWebPage(new OnlineMessagePage()), true);
                    return;
                }

                // Now is formatted as 14 digits, year down to second, so appearances in different
                // seconds produce different addresses; the member id is URL-encoded because it is
                // put into the query string.
                Browser.Source = string.Format("{0}Member?TalkID={1}&EncryptMemberID={2}&Now={3}",
                                                       App.onlineMessageSiteUrl,
                                                       App.talkID,
                                                       System.Net.WebUtility.UrlEncode(App.Member.MemberID),
                                                       DateTime.Now.ToString("yyyyMMddHHmmss")
                                                       );

                // OnAppearing runs on every return to the page, so the handler is removed before it
                // is added and the script below fires once per navigation.
                Browser.Navigated -= Browser_Navigated;
                Browser.Navigated += Browser_Navigated;

                // Opening the page sets the member's unread online-message count to 0.
                App.MemberInfo.OnlineMessageUnreadCnt = 0;

                // Set again on each appearance and replacing any earlier callback; it undoes the
                // doNotShoot = true set in OnMenuTapped.
                MenuUserControl.AfterHide = async () => {
                    await Browser.EvaluateJavaScriptAsync("doNotShoot = false;");
                };
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                // Runs on every path, including the redirects, so the busy overlay never stays
                // visible after this method.
                procUserCtrl.IsVisible = false;
            }
        }

        /// <summary>
        /// Sets doNotShoot back to false after every page load in the browser.
        /// </summary>
        async void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            await Browser.EvaluateJavaScriptAsync("doNotShoot = false;");
        }

        /// <summary>
        /// Returns to the camera-and-picker layout; SendColumn is left as MessageEditor_TextChanged
        /// last set it.
        /// </summary>
        private void MsgMenuImageTapped(object sender, EventArgs e)
        {
            MsgMenuColumn.Width = 0;
            CameraColumn.Width = _sendColumnWidth;
            PickPhotoColumn.Width = _sendColumnWidth;
        }

        private async void CameraImageTapped(object sender, EventArgs e)
        {
            try
            {
                // The media plugin is initialised before its capability flags are read.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                Plugin.Media.Abstractions.MediaFile file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    CompressionQuality = 50
                });

                // A null file, as when the capture is cancelled, ends the method without sending
                // anything.
                if (file == null)
                    return;

                // The overlay is shown only once a file exists; the finally block hides it on
                // every exit.
                procUserCtrl.IsVisible = true;

                byte[] picBytes;
                using (file)
                using (var stream = file.GetStream())
                {
                    // The buffer is sized to the full stream length and filled in a single Read
                    // call.
                    picBytes = new byte[stream.Length];
                    stream.Read(picBytes, 0, picBytes.Length);
                }

                // The platform IResizeImage service gets a limit of 1920, and its result replaces
                // the original bytes.
                picBytes = DependencyService.Get<IResizeImage>().LimitResize(picBytes, 1920);

                // The image goes as Base64 text in MsgCont, and MsgPicExt is always "jpg".
                string picStr = Convert.ToBase64String(picBytes);

                MessageCreateViewModel createData = new MessageCreateViewModel()
                {
                    MsgFrom = MsgFrom.會員,
                    MsgType = MsgType.圖片,
                    MsgCont = picStr,
                    MsgPicExt = "jpg"
                };
                // The result of SendMessage is ignored, so a rejected picture gives no feedback;
                // an error is shown in an alert.
                await SendMessage(createData);
            }
            catch (Exception ex)
            {
                await DisplayAlert("發生錯誤", ex.Message, "OK");
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        /// <summary>
        /// The gallery version of CameraImageTapped, with the same read, resize, encode and send
        /// steps, and the same handling of null files and errors.
        /// </summary>
        private async void PickPhotoImageTapped(object sender, EventArgs e)
        {
            try
            {
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("No PickPhoto", ":( No PickPhoto available.", "OK");
                    return;
                }
                var file = await CrossMedia.Current.PickPhotoAsync();

                if (file == null)
                    return;

                procUserCtrl.IsVisible = true;

                byte[] picBytes;
                using (file)
                using (var stream = file.GetStream())
                {
                    picBytes = new byte[stream.Length];
                    stream.Read(picBytes, 0, picBytes.Length);
                }

                picBytes = DependencyService.Get<IResizeImage>().LimitResize(picBytes, 1920);

                string picStr = Convert.ToBase64String(picBytes);

                MessageCreateViewModel createData = new MessageCreateViewModel()
                {
                    MsgFrom = MsgFrom.會員,
                    MsgType = MsgType.圖片,
                    MsgCont = picStr,
                    MsgPicExt = "jpg"
                };
                await SendMessage(createData);
            }
            catch (Exception ex)
            {
                await DisplayAlert("發生錯誤", ex.Message, "OK");
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        /// <summary>
        /// Sends the editor text as a plain-text message. The editor is cleared and the layout
        /// reset only when SendMessage returns true; on false the text stays for another try.
        /// </summary>
        private async void SendImageTapped(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;

                MessageCreateViewModel createData = new MessageCreateViewModel()
                {
                    TalkID = App.talkID,
                    MsgFrom = MsgFrom.會員,
                    MsgType = MsgType.純文字,
                    MsgCont = MessageEditor.Text
                };
                if (await SendMessage(createData))
                {
                    MessageEditor.Text = "";
                    MsgMenuColumn.Width = 0;
                    CameraColumn.Width = _sendColumnWidth;
                    PickPhotoColumn.Width = _sendColumnWidth;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("發生錯誤", ex.Message, "OK");
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        /// <summary>
        /// While the editor has focus, the menu column takes the place of the camera and picker
        /// buttons.
        /// </summary>
        private void MessageEditor_Focused(object sender, FocusEventArgs e)
        {
            MsgMenuColumn.Width = _sendColumnWidth;
            CameraColumn.Width = 0;
            PickPhotoColumn.Width = 0;
        }

        private void MessageEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The send column is visible only while the editor holds text.
            SendColumn.Width = string.IsNullOrEmpty(MessageEditor.Text) ? 0 : _sendColumnWidth;
        }

        /// <summary>
        /// Posts createData as JSON to onlineMessageSiteUrl + "Message/Send", with the URL-encoded
        /// member id in the query; UploadStringTaskAsync posts by default. The result is true only
        /// when the reply, lower-cased, is "true": "True" gives true, while "1" or "OK" give false.
        /// Network and server errors are thrown to the caller's catch. App.Member must not be null.
        /// </summary>
        private async Task<bool> SendMessage(MessageCreateViewModel createData)
        {
            using (var webClient = new System.Net.WebClient())
            {
                webClient.Headers.Add(System.Net.HttpRequestHeader.ContentType, "application/json");

                string url = string.Format("{0}?EncryptMemberID={1}", App.onlineMessageSiteUrl + "Message/Send",
                                                                      System.Net.WebUtility.UrlEncode(App.Member.MemberID)
                                                                  );

                string rslt = await webClient.UploadStringTaskAsync(url, Newtonsoft.Json.JsonConvert.SerializeObject(createData));
                return rslt.ToLower() == "true";
            }
        }

        private async void OnMenuTapped(object sender, EventArgs e)
        {
            // After the menu shows, doNotShoot is set true on the page; MenuUserControl.AfterHide
            // sets it back.
            MenuUserControl.Show();
            await Browser.EvaluateJavaScriptAsync("doNotShoot = true;");
        }

        protected override bool OnBackButtonPressed()
        {
            // App.NavigatePopPage's result tells the platform whether the back press was handled.
            return App.NavigatePopPage();
        }
    }
}
