/*
 * Shows one talk notification fetched from the API: its title, end date, full message and, when
 * its JSON arguments carry a "TodayNewArticles" array, a tappable card per article plus a button
 * to the subscriptions page. The constructor picks menu or back-button chrome from
 * fromNotification. OnAppearing does all loading once, guarded by navigateFirst: status bar setup,
 * network check, fetch, labels, article cards and a member-info refresh. Any failure replaces the
 * root page with an ErrorPage. Its finally block clears navigateFirst and hides the progress
 * control whatever happens, so later appearances of the page neither refetch nor add duplicate
 * cards.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Newtonsoft.Json.Linq;

using TalkApp2BothNew.Models;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.UserCtrls;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Interfaces;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Device = Xamarin.Forms.Device;
using Application = Xamarin.Forms.Application;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalkNotification701Page : ContentPage
    {
        /// <summary>
        /// Passed with notifyKind to ApiService.GetTalkNotification to pick which notification to
        /// load.
        /// </summary>
        int notifyID;
        /// <summary>
        /// Stays true only until the first OnAppearing finishes; after that, the load block in
        /// OnAppearing is skipped when the page shows again.
        /// </summary>
        bool navigateFirst = true;
        String notifyKind = "";
        /// <summary>
        /// Chooses the page chrome in the constructor: the menu when true, the back grid when
        /// false.
        /// </summary>
        bool fromNotification = true;

        /// <summary>
        /// With fromNotification left at its default of true, the menu is shown and the back grid
        /// hidden; passing false swaps them, and a tap on the back grid then pops the navigation
        /// stack through OnBackTapped.
        /// </summary>
        public TalkNotification701Page(String notifyKind, int notifyID, bool fromNotification=true)
        {
            InitializeComponent();
            this.notifyKind = notifyKind;
            this.notifyID = notifyID;
            this.fromNotification = fromNotification;
            if (fromNotification)
            {
                MenuUserControl.IsVisible = true;
                MenuGrid.IsVisible = true;
                BackGrid.IsVisible = false;
            }
            else
            {
                MenuUserControl.IsVisible = false;
                MenuGrid.IsVisible = false;
                BackGrid.IsVisible = true;
            }
        }

        /// <summary>
        /// Declared async void, so every exception has to be caught here; nothing outside can
        /// observe it.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                if (navigateFirst)
                {
                    //介面部份； 含狀態列設定、後送
                    //Appearing 事件只作這一次
                    if (!App.StatusBarHeightIsSetting)  //狀態列部份; 設定只作一次
                    {
                        // App-wide flag, set before the insets are read, so only the first page to
                        // appear does this measuring.
                        App.StatusBarHeightIsSetting = true;
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // The top safe-area inset becomes the status bar row height, and the
                            // safe area is then turned off, so the page draws under the status bar
                            // with that row as its padding.
                            var safeAreaInsets = On<iOS>().SafeAreaInsets();
                            App.StatusBarHeight = safeAreaInsets.Top;
                            statusBarRow.Height = safeAreaInsets.Top;
                            On<iOS>().SetUseSafeArea(false);
                        }
                        else
                        {
                            // Android gets zero, and statusBarRow keeps its XAML height.
                            App.StatusBarHeight = 0;
                        }
                    }

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // Reapplied on each first appearance on iOS, so the status bar follows the
                        // current theme colours.
                        DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }

                    //沒網路
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }

                    //取資料
                    TalkNotification talkNotification = await ApiService.GetTalkNotification(notifyKind, notifyID);
                    //取資料失敗
                    if (talkNotification == null)
                    {
                        // A null result is the only sign of an API failure; the labels are never
                        // filled in that case.
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ApiFail), false);
                        return;
                    }
                    //設定Label內容
                    titleLabel.Text = talkNotification.Title;
                    // Formatted as year/month/day with slashes, the same format used for article
                    // dates below.
                    endTimeLabel.Text = talkNotification.EndTime.ToString("yyyy/MM/dd");
                    messageFullLabel.Text = talkNotification.MessageFull;

                    // A null or empty ArgsJsonString gives null and skips the article list;
                    // malformed JSON throws and ends in the SystemExecption error page through the
                    // catch below.
                    JObject argJsonObj = !String.IsNullOrEmpty(talkNotification.ArgsJsonString) ? JObject.Parse(talkNotification.ArgsJsonString) : null;
                    if (pageStackLayout!=null && argJsonObj!=null)
                    {
                        // The (JArray) cast runs here in OnAppearing's try, so a non-array value
                        // goes to this method's catch and not to BringArticleList's.
                        if(argJsonObj["TodayNewArticles"]!=null)
                            BringArticleList((JArray)argJsonObj["TodayNewArticles"]);
                    }

                    // Runs only after the notification has loaded without an early return.
                    App.RefreshMemberInfo();
                }
            }
            catch(Exception ex)
            {
                // Catches parse errors and cast errors as well as API and UI errors.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                // A finally block also runs after the early returns above, so the progress control
                // is hidden and navigateFirst cleared even on network or API failure.
                navigateFirst = false;
                //不理會成功與否，只要正常執行到這裡就關了
                procUserCtrl.IsVisible = false;
            }
        }
        /// <summary>
        /// Appends one card per article to pageStackLayout, after the content already there, and
        /// then a "view more" button. Each array element must be a JObject, or the foreach cast
        /// throws. On any exception the cards added so far stay, and the root page is replaced with
        /// an error page.
        /// </summary>
        private void BringArticleList(JArray todayNewArticles)
        {
            try
            {
                int i = -1;
                foreach (JObject articleJObj in todayNewArticles)
                {
                    // Starting at -1 and incrementing first gives the first article i == 0.
                    i++;  //最外層是i，所以索引是從-1開始

                    var outGrid = new Grid
                    {
                        Padding = new Thickness(10, 15, 10, 15),
                        BackgroundColor = Color.White,
                        RowSpacing = 0,
                        ColumnSpacing = 0
                    };
                    // The first card gets a 20-unit top gap; later cards get 1, so the white cards
                    // are split by a thin line of background.
                    if (i == 0)
                    {
                        outGrid.Margin = new Thickness(20, 20, 20, 0);
                    }
                    else
                    {
                        outGrid.Margin = new Thickness(20, 1, 20, 0);
                    }

                    // Added before it is filled; children added afterwards still show, since the
                    // grid is already in the layout.
                    pageStackLayout.Children.Add(outGrid);

                    //掛點擊事件
                    TapGestureRecognizer titleTap = new TapGestureRecognizer();
                    // The lambda captures this iteration's articleJObj, so each card opens its own
                    // article. ArticleID must convert to int, or the tap throws.
                    titleTap.Tapped += (s, e) =>
                    {
                        App.NavigatePushPage(new ArticlePage((int)articleJObj["ArticleID"],articleJObj["ArticleSubj"].ToString(),false));
                    };
                    outGrid.GestureRecognizers.Add(titleTap);

                    //兩列 Row1: 圖片及文章標題 Row2: 作者及上架日期
                    outGrid.RowDefinitions.Add(new RowDefinition { Height = 66 });
                    // Rows of 66 and 21 plus 15 padding above and below make each card 117 units
                    // tall.
                    outGrid.RowDefinitions.Add(new RowDefinition { Height = 21 });
                    //三欄 col1: 圖片 col2: 間隔 col3: 文章標題,作者及上架日期
                    outGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 129 });
                    outGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
                    // Fixed image column of 129, a 10-unit gap, and a star column that takes the
                    // remaining width for text.
                    outGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    CachedImage articlePicCachedImage = new CachedImage
                    {
                        Source = articleJObj["ArticlePic"].ToString(),
                        Aspect = Aspect.AspectFill,
                        //快取30天
                        CacheDuration = TimeSpan.FromDays(30),
                        //重試次數及延遲毫秒數
                        RetryCount = 3,
                        RetryDelay = 250,
                        //佔位符號圖
                        LoadingPlaceholder = "PicLoading.png",
                        ErrorPlaceholder = "PicError.png"
                    };
                    //加圖片
                    outGrid.Children.Add(articlePicCachedImage, 0, 0);
                    // The image fills column 0 across both rows, beside the subject and the
                    // author/date line.
                    Grid.SetRowSpan(articlePicCachedImage, 2);

                    Label articleSubjLabel = new Label
                    {
                        Text = articleJObj["ArticleSubj"].ToString(),
                        TextColor = Color.FromHex("383838"),
                        FontSize = 14,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        Margin = new Thickness(0,0,0,5)
                    };
                    outGrid.Children.Add(articleSubjLabel, 2, 0);

                    //作者及上簽日期另外層的StackLayout
                    StackLayout bottomStackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Margin = new Thickness(0, 0, 0, 0),
                        Spacing = 0
                    };
                    outGrid.Children.Add(bottomStackLayout, 2, 1);

                    //author decorate
                    Label authorDecoLabel = new Label
                    {
                        Text = "\uf007",
                        FontFamily = (OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                        TextColor = Color.FromHex("9d9d9d"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(0, 1, 0, 0)
                    };
                    bottomStackLayout.Children.Add(authorDecoLabel);

                    //author
                    Label authorLabel = new Label
                    {
                        Text = articleJObj["EditorPseudonym"].ToString(),
                        TextColor = Color.FromHex("000000"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(3, 0, 0, 0),
                        LineBreakMode = LineBreakMode.TailTruncation
                    };
                    bottomStackLayout.Children.Add(authorLabel);

                    //PublicTime decorate
                    Label publicTimeDecoLabel = new Label
                    {
                        Text = "\uf073",
                        FontFamily = (OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                        TextColor = Color.FromHex("9d9d9d"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(16, 0, 0, 0)
                    };
                    bottomStackLayout.Children.Add(publicTimeDecoLabel);

                    //publictime
                    Label publicTimeLabel = new Label
                    {
                        Text = ((DateTime)articleJObj["PublicTime"]).ToString("yyyy/MM/dd"),
                        TextColor = Color.FromHex("888888"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(3, 0, 0, 0),
                        LineBreakMode = LineBreakMode.TailTruncation
                    };
                    bottomStackLayout.Children.Add(publicTimeLabel);
                }

                //最後一個按鈕檢視更多訂閱的文章
                Color listBtnBgColor = (Color)App.AppTheme.GetType()
                                        .GetProperty("ArticleBgColor_0")
                                        .GetValue(App.AppTheme);
                Color listBtnTextColor = (Color)App.AppTheme.GetType()
                                        .GetProperty("ArticleTextColor_0")
                                        .GetValue(App.AppTheme);

                // Top margin 0 puts the button panel right under the last card; the bottom margin
                // of 20 closes the list.
                Grid bottomBtnOutGrid = new Grid
                {
                    Margin = new Thickness(20, 0, 20, 20),
                    BackgroundColor = Color.White,
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };

                pageStackLayout.Children.Add(bottomBtnOutGrid);
                //一列
                bottomBtnOutGrid.RowDefinitions.Add(new RowDefinition { Height = 64 });

                // Width is 60% of App.displayScreenWidth; CornerRadius 18 is half the 36 height,
                // giving fully rounded ends.
                Button bottomBtn = new Button {
                    WidthRequest = App.displayScreenWidth * 0.6,
                    HeightRequest = 36,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = listBtnBgColor,
                    CornerRadius = 18,
                    Text = "檢視更多訂閱文章",
                    TextColor = listBtnTextColor,
                    FontSize = 13
                };
                bottomBtn.Clicked += (s, e) =>
                {
                    // Replaces the root page, unlike an article tap, which pushes onto the current
                    // stack.
                    App.NavigateRootPage(new ArticleSubscriptionsPage(),true);
                };

                //欄,列
                bottomBtnOutGrid.Children.Add(bottomBtn, 0, 0);
            }
            catch(Exception ex)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
        }

        //開關選單按鈕
        void OnMenuTapped(object sender, EventArgs e)
        {
            // Opens the menu control, which is visible only when the page came from a
            // notification.
            MenuUserControl.Show();
        }
        async void OnBackTapped(object sender, EventArgs e)
        {
            // Back arrow shown in place of the menu when fromNotification is false.
            await Navigation.PopAsync();
        }
        //實體返回按鈕
        protected override bool OnBackButtonPressed()
        {
            // The hardware back button defers to App.NavigatePopPage, and its return value decides
            // whether the press counts as handled.
            return App.NavigatePopPage();
        }
    }
}
