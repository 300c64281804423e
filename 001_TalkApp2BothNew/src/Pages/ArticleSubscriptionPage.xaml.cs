/*
 * Shows one article subscription and lets the user open its new articles, see more of them, or
 * delete it. On the first appearance the page checks the network, loads the subscription through
 * ApiService and fills the header labels. It then appends one card per new article to
 * PageStackLayout, adding a "see more" button when the total count exceeds the returned list. If
 * there are no new articles it shows an empty-state icon and text instead. When the count is above
 * zero it marks the subscription viewed; the delete handler removes the subscription and returns
 * to the subscription list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FFImageLoading.Forms;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.UserCtrls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleSubscriptionPage : ContentPage
    {
        /// <summary>
        /// Set once by the constructor and used by the load, the mark-viewed call and the delete
        /// call.
        /// </summary>
        private int subscribeID;
        /// <summary>
        /// OnAppearing fires again whenever the page reappears, for example after popping back from
        /// an article. This flag limits loading to the first time so cards are not appended twice.
        /// The finally block clears it even after an early return or an exception, so a failed load
        /// is not retried.
        /// </summary>
        private bool navigateFirst = true;

        public ArticleSubscriptionPage(int subscribeID)
        {
            InitializeComponent();
            this.subscribeID = subscribeID;
        }

        /// <summary>
        /// This is async void, so nothing awaits it and no caller sees its exceptions; the catch
        /// below turns any failure into the error page.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                if (navigateFirst)
                {
                    // Returning here still runs the finally block, which clears navigateFirst and
                    // hides procUserCtrl.
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected));
                        return;
                    }


                    //修正iOS狀態列文字和背景顏色
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<Interfaces.IStatusBarStyleManager>()
                            .SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                    }

                    // A null result counts as an API failure and replaces the root with the error
                    // page.
                    ArticleSubscription articleSub = await ApiService.GetArticleSubscription(subscribeID);


                    if (articleSub == null)
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ApiFail), true);
                        return;
                    }

                    // This label must be set before BringArticleList runs, because that method
                    // reads the count back from the label's text to pick the last card's bottom
                    // margin.
                    FindArticleCntLabel.Text = articleSub.FindArticleCnt.ToString();
                    SubscribeTitleLabel.Text = articleSub.SubscribeTitle.ToString();
                    SubscribeDescLabel.Text = articleSub.SubscribeDesc.ToString();
                    CheckBgTimeLabel.Text = articleSub.CheckBgTime.ToString("yyyy/MM/dd");

                    //新文章如果null的話表無新文章，不為null才處理
                    if (articleSub.FindArticles != null && articleSub.FindArticles.Count > 0)
                    {
                        //顯示文章清單
                        BringArticleList(articleSub.FindArticles);

                        //如果新文章數量超過已顯示的篇數，顯示看更多文章按鈕。

                        if (articleSub.FindArticleCnt > articleSub.FindArticles.Count)
                        {
                            // The theme colors are read by reflection using the property name. If
                            // the theme has no such property, GetProperty returns null, the
                            // GetValue call throws, and the outer catch shows the error page.
                            Color ArticleBgColor_0 = (Color)App.AppTheme.GetType().GetProperty("ArticleBgColor_0").GetValue(App.AppTheme);
                            Color ArticleTextColor_0 = (Color)App.AppTheme.GetType().GetProperty("ArticleTextColor_0").GetValue(App.AppTheme);

                            // The side margins of 20 line this grid up with the article cards. Its
                            // bottom margin of 20 closes the list, because in this case the last
                            // card was given a bottom margin of 0.
                            var grid = new Grid()
                            {
                                Margin = new Thickness(20, 0, 20, 20),
                                BackgroundColor = Color.White,
                                RowSpacing = 0,
                                ColumnSpacing = 0
                            };

                            PageStackLayout.Children.Add(grid);
                            grid.RowDefinitions.Add(new RowDefinition { Height = 64 });

                            // Example: a screen width of 360 gives (360 - 40) * 6 / 10 = 192 for
                            // the button width.
                            var seeMoreButton = new Button()
                            {
                                // The grid is not laid out yet; its width is the screen's less
                                // its margins.
                                WidthRequest = (App.displayScreenWidth - 40) * 6 / 10,
                                HeightRequest = 36,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                BackgroundColor = ArticleBgColor_0,
                                CornerRadius = 16,
                                Text = "看更多文章",
                                TextColor = ArticleTextColor_0,
                                FontSize = 13
                            };

                            grid.Children.Add(seeMoreButton, 0, 0);
                            // The handler captures articleSub and passes its category, tag and
                            // editor IDs, its keywords and its two times to ArticlesPage, so the
                            // full result list uses the same filters.
                            seeMoreButton.Clicked += (s, e) =>
                            {
                                App.NavigatePushPage(new ArticlesPage(articleSub.SubscribeTitle,
                                    articleSub.ArticleCats.Select(c => c.CatID).ToArray(),
                                    articleSub.ArticleTags.Select(t => t.TagID).ToArray(),
                                    null,
                                    articleSub.ArticleEditors.Select(ed => ed.EditorID).ToArray(),
                                    articleSub.ArticleKeywords.ToArray(),
                                    articleSub.CheckBgTime,
                                    articleSub.FindArticleTime,
                                    TitleLeftIconEnum.BackIcon
                                ));
                            };
                        }
                    }
                    else
                    {
                        //無新文章資訊
                        PageStackLayout.Children.Add(new Label
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Start,
                            Margin = new Thickness(0, 60, 0, 0),
                            Text = "\uF09E",
                            FontFamily = (OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                            TextColor = Color.FromHex("dadadb"),
                            FontSize = 112,
                        });

                        // The empty-state text sits 16 units below the large icon label added just
                        // before it.
                        PageStackLayout.Children.Add(new Label
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Start,
                            Margin = new Thickness(0, 16, 0, 0),
                            Text = "無未檢視新文章",
                            TextColor = Color.FromHex("aaaaaa"),
                            FontSize = 18,
                        });
                    }

                    // ArticleSubscribeViewed is async void and is not awaited, so the
                    // RefreshMemberInfo call below runs before the server has recorded the view.
                    // The method then refreshes again once that call finishes.
                    if (articleSub.FindArticleCnt > 0)
                    {
                        ArticleSubscribeViewed(subscribeID);
                    }

                    //更新訂閱清單
                    App.RefreshMemberInfo();
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or building the page replaces the root with the
                // system error page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }


        /// <summary>
        /// Sends the viewed mark to the server and refreshes member info afterwards, so the
        /// already-viewed articles stop counting as new. Because the caller does not await it, it
        /// handles its own exceptions.
        /// </summary>
        private async void ArticleSubscribeViewed(int subscribeID)
        {
            try
            {
                await ApiService.SetArticleSubscribeViewed(subscribeID);
                //更新訂閱清單（已檢視的新文章不再計入）
                App.RefreshMemberInfo();
            }
            catch (Exception ex)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
        }



        /// <summary>
        /// Builds one tappable card per article and appends it to PageStackLayout in list order.
        /// Each card has a fixed-size image on the left, the subject at the top right and an
        /// author/date line below it.
        /// </summary>
        private void BringArticleList(ObservableCollection<Article> findArticles)
        {
            try
            {
                // Starting at -1 and incrementing at the top of the loop gives the first article
                // index 0.
                int index = -1;
                foreach (var article in findArticles)
                {
                    index++;

                    var grid = new Grid()
                    {
                        Padding = new Thickness(10, 15, 10, 15),
                        BackgroundColor = Color.White,
                        RowSpacing = 0,
                        ColumnSpacing = 0
                    };

                    // Example with 3 articles: the first card gets (20,20,20,0) and the middle one
                    // (20,1,20,0). The last gets (20,1,20,0) if FindArticleCnt is above 3, so it
                    // joins the see-more grid, and (20,1,20,20) otherwise. A single article always
                    // gets (20,20,20,20). The top margin of 1 leaves a thin gap between stacked
                    // cards.
                    if (index == 0 && index != (findArticles.Count - 1))
                    {
                        grid.Margin = new Thickness(20, 20, 20, 0);
                    }
                    else if (index == 0 && index == (findArticles.Count - 1))
                    {
                        grid.Margin = new Thickness(20, 20, 20, 20);
                    }
                    else if (index > 0 && index != (findArticles.Count - 1))
                    {
                        grid.Margin = new Thickness(20, 1, 20, 0);
                    }
                    else if (index > 0 && index == (findArticles.Count - 1) && Convert.ToInt32(FindArticleCntLabel.Text) > findArticles.Count)
                    {
                        grid.Margin = new Thickness(20, 1, 20, 0);
                    }
                    else
                    {
                        grid.Margin = new Thickness(20, 1, 20, 20);
                    }

                    PageStackLayout.Children.Add(grid);

                    TapGestureRecognizer articleTapRecognizer = new TapGestureRecognizer();
                    // Since C# 5 each foreach iteration has its own article variable, so each
                    // card's handler opens its own article and not the last one.
                    articleTapRecognizer.Tapped += (s, e) =>
                    {
                        try
                        {
                            App.NavigatePushPage(new ArticlePage(article.ArticleID, article.ArticleSubj, false));
                        }
                        catch
                        {
                            App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                        }
                    };

                    grid.GestureRecognizers.Add(articleTapRecognizer);

                    // Two rows of 66 and 21 give a card content height of 87. The columns are a
                    // 129-wide image, a 10-wide spacer and the remaining width for the text.
                    grid.RowDefinitions.Add(new RowDefinition { Height = 66 });
                    grid.RowDefinitions.Add(new RowDefinition { Height = 21 });

                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 129 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 10 });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // The image is cached for 30 days and retried up to 3 times, 250 ms apart.
                    // Local placeholder files are shown while it loads and if it fails.
                    CachedImage cimg = new CachedImage()
                    {
                        Source = article.ArticlePic,
                        Aspect = Aspect.AspectFill,
                        CacheDuration = TimeSpan.FromDays(30),
                        RetryCount = 3,
                        RetryDelay = 250,
                        LoadingPlaceholder = "PicLoading.png",
                        ErrorPlaceholder = "PicError.png"
                    };
                    grid.Children.Add(cimg, 0, 0);
                    // Spanning both rows lets the image fill the full 87-unit height beside the
                    // subject and the author/date line.
                    Grid.SetRowSpan(cimg, 2);

                    Label subjLabel = new Label()
                    {
                        Text = article.ArticleSubj,
                        TextColor = Color.FromHex("383838"),
                        FontSize = 14,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        Margin = new Thickness(0, 0, 0, 5)
                    };
                    // The subject goes in the star-width column 2, row 0; the author/date line
                    // goes in column 2, row 1.
                    grid.Children.Add(subjLabel, 2, 0);



                    StackLayout authorDateStackLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        Margin = new Thickness(0, 0, 0, 0),
                        Spacing = 0
                    };
                    grid.Children.Add(authorDateStackLayout, 2, 1);


                    // Icon glyphs use the FontAwesomeSolid font resource, which is stored per
                    // platform and cast to OnPlatform<string>.
                    Label editorIconLabel = new Label()
                    {
                        Text = "\uF007",
                        FontFamily = (OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                        TextColor = Color.FromHex("9d9d9d"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(0, 1, 0, 0),
                    };
                    authorDateStackLayout.Children.Add(editorIconLabel);

                    // The editor name and the date truncate at the tail, so a long name cannot
                    // push the date past the card's width.
                    Label editorLabel = new Label()
                    {
                        Text = article.EditorPseudonym,
                        TextColor = Color.FromHex("000000"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(3, 0, 0, 0),
                        LineBreakMode = LineBreakMode.TailTruncation
                    };
                    authorDateStackLayout.Children.Add(editorLabel);

                    Label dateIconLabel = new Label()
                    {
                        Text = "\uF073",
                        FontFamily = (OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                        TextColor = Color.FromHex("9d9d9d"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(16, 0, 0, 0),
                    };
                    authorDateStackLayout.Children.Add(dateIconLabel);

                    Label dateLabel = new Label()
                    {
                        Text = article.PublicTime.ToString("yyyy/MM/dd"),
                        TextColor = Color.FromHex("888888"),
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(3, 0, 0, 0),
                        LineBreakMode = LineBreakMode.TailTruncation
                    };
                    authorDateStackLayout.Children.Add(dateLabel);
                }
            }
            catch (Exception ex)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
        }

        /// <summary>
        /// Shows the processing overlay, checks the network, then asks the API to delete this
        /// subscription. On failure it shows the server's message and stays on the page. On success
        /// it confirms and replaces the root with the subscription list. The finally block hides
        /// the overlay on every path.
        /// </summary>
        private async void OnDeleteTapped(object sender, EventArgs e)
        {
            try
            {
                //顯示處理中畫面
                procUserCtrl.IsVisible = true;

                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected));
                    return;
                }

                ApiResponse result = await ApiService.DeleteArticleSubscription(subscribeID);
                // A false Result with no exception is a business failure; CustErrMsg carries the
                // message shown to the user.
                if (!result.Result)
                {
                    await DisplayAlert("刪除失敗", result.CustErrMsg, "我知道了");
                    return;
                }
                else
                {
                    await DisplayAlert("刪除成功", "", "我知道了");
                }

                // Replacing the root rather than popping keeps the deleted subscription's page out
                // of the navigation stack.
                App.NavigateRootPage(new ArticleSubscriptionsPage(), true);
            }
            catch (Exception ex)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        //開啟文章訂閱清單
        private void OnArticleSubscriptionsPageTapped(object sender, EventArgs e)
        {
            // Opens the subscription list as the new root page.
            App.NavigateRootPage(new ArticleSubscriptionsPage(), true);
        }

        //開啟新增文章定義頁面
        private void OnArticleSubscriptionAddPageTapped(object sender, EventArgs e)
        {
            // Opens the add-subscription page as the new root page.
            App.NavigateRootPage(new ArticleSubscriptionAddPage(), true);
        }


        /// <summary>
        /// The on-screen back icon pops through this page's Navigation, while the hardware back
        /// button below goes through App.NavigatePopPage.
        /// </summary>
        private async void OnBackTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }


        //手機的返回鍵事件
        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the press was handled, which stops the default
            // back behavior; the value comes from App.NavigatePopPage.
            return App.NavigatePopPage();
        }

    }
}
