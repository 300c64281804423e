/*
 * Builds a page where the user names a new article subscription, picks criteria and sends it to
 * the API. Each time the page appears it checks the network, fetches TalkInfo and turns its
 * categories, tags and editors into three rows of tappable chips, each row led by a "全部" chip. A
 * chip's selected state lives only in its Label's TextColor: the chip tap handlers flip it, and
 * OnAddButtonClicked reads it back. It maps each selected chip's text to an ID through a second
 * TalkInfo fetch, adds space-separated keywords and posts the result. Exceptions or a missing
 * TalkInfo send the app to an ErrorPage, while a rejected post only shows an alert.
 */
namespace TalkApp2BothNew.Pages {
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using TalkApp2BothNew.Enums;
    using TalkApp2BothNew.Interfaces;
    using TalkApp2BothNew.Models;
    using TalkApp2BothNew.Models.Api;
    using TalkApp2BothNew.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Device = Xamarin.Forms.Device;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleSubscriptionAddPage : ContentPage {

        /// <summary>
        /// These four colors are the whole selection model. A chip is selected exactly when its
        /// Label.TextColor equals tagSelectedColor and its background BoxView is
        /// tagBgSelectedColor; otherwise it shows tagColor on tagBgColor. Changing a value changes
        /// both the look and the equality checks in the tap handlers and in OnAddButtonClicked.
        /// </summary>
        private Color tagColor = Color.FromHex("000000");
        private Color tagSelectedColor = Color.FromHex("ffffff");
        private Color tagBgColor = Color.FromHex("ededef");
        private Color tagBgSelectedColor = Color.FromHex("ef886b");
        public ArticleSubscriptionAddPage() {
            InitializeComponent();
        }

        /// <summary>
        /// This handler is async void, so exceptions must be caught here, and the try/catch sends
        /// any of them to the ErrorPage. It runs on every appearance, so rebuilding the rows also
        /// resets all chip selections.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                // 檢查網路連線狀態
                if (!App.CheckNetworkAccess())
                {
                    // Without a network the page returns early, and the finally block still hides
                    // procUserCtrl.
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }

                #region 執行 FormLoad 將狀態列設為深色

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS only, IStatusBarStyleManager restyles the status bar from the current
                    // App.AppTheme colors.
                    DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
                }

                #endregion

                #region 取得 TalkInfo

                // A null TalkInfo is handled like an exception: the page is replaced by the
                // system-error page and no rows are built.
                TalkInfo talkInfoRet = await ApiService.GetTalkInfo();
                if (talkInfoRet == null)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
                    return;
                }
                #endregion

                #region 將文章分類資料綁到Label

                // The three rows are built independently. Each builder swallows its own
                // exceptions, so one failing row leaves the other two intact.
                BringFormArticleCatalogs(talkInfoRet.ArticleCats);
                #endregion

                #region 將文章標籤資料綁到Label

                BringFormArticleTags(talkInfoRet.ArticleTags);
                #endregion

                #region 將文章編輯資料綁到Label

                BringFormArticleEditors(talkInfoRet.ArticleEditors);
                #endregion
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
                return;
            }
            finally
            {
                // This runs on success, on early return and on exception alike, so procUserCtrl is
                // hidden however loading ends.
                procUserCtrl.IsVisible = false;
            }

        }
        #region 自訂方法

        /// <summary>
        /// 將文章分類資料綁到Label
        /// </summary>
        /// <param name="articleCats"></param>
        private void BringFormArticleCatalogs(ObservableCollection<ArticleCatalog> articleCats)
        {
            // Builds the category chip row. Child 0 is always "全部", and the submit loop skips
            // index 0 for that reason. The row is emptied first, so a later appearance builds it
            // anew.
            try
            {
                ArticleCatStackLayout.Children.Clear();
                #region 動態產生 --全部--

                // The chip is built with buildTap false, so "全部" gets no per-chip toggle. Its own
                // recognizer below replaces that, and the chip starts selected.
                var tagAll = CreateTagGrid("全部", true, false, null);
                ArticleCatStackLayout.Children.Add(tagAll);
                var tagAllTapRecognizer = new TapGestureRecognizer();
                // Selecting "全部" walks the live Children list at tap time, so it also covers chips
                // added after this handler is attached. Index 0 becomes selected and every other
                // chip is cleared. Tapping it again keeps it selected.
                tagAllTapRecognizer.Tapped += (sender, e) =>
                {
                    for (var i = 0; i < ArticleCatStackLayout.Children.Count; i++)
                    {
                        var childGrid = (Grid)ArticleCatStackLayout.Children[i];
                        // Children are found by runtime type name. A chip Grid from CreateTagGrid
                        // holds one BoxView and one Label, so each lookup yields that child.
                        var childLabel = (Label)childGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();
                        var childBoxView = (BoxView)childGrid.Children.Where(x => x.GetType().Name == "BoxView").FirstOrDefault();
                        if (i == 0)
                        {
                            childLabel.TextColor = tagSelectedColor;
                            childBoxView.BackgroundColor = tagBgSelectedColor;
                        }
                        else
                        {
                            childLabel.TextColor = tagColor;
                            childBoxView.BackgroundColor = tagBgColor;
                        }
                    }
                };
                tagAll.GestureRecognizers.Add(tagAllTapRecognizer);

                #endregion

                #region 動態產生分類

                // Each category chip receives tagAll so its handler can clear "全部" when the chip
                // is selected. An empty collection leaves the row with only "全部".
                foreach (ArticleCatalog item in articleCats)
                {
                    ArticleCatStackLayout.Children.Add(CreateTagGrid(item.CatName, false, true, tagAll));
                }
                #endregion
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// 將文章標證資料綁到Label
        /// </summary>
        /// <param name="articleTags"></param>
        private void BringFormArticleTags(ObservableCollection<ArticleTag> articleTags)
        {
            try
            {
                // This follows the category row's pattern. Clearing first keeps repeated
                // appearances from stacking duplicate chips, and index 0 is reserved for "全部",
                // which OnAddButtonClicked skips.
                ArticleTagStackLayout.Children.Clear();
                #region 動態產生 --全部--

                var tagAll = CreateTagGrid("全部", true, false, null);
                ArticleTagStackLayout.Children.Add(tagAll);
                var tagAllTapRecognizer = new TapGestureRecognizer();
                tagAllTapRecognizer.Tapped += (sender, e) =>
                {
                    for (var i = 0; i < ArticleTagStackLayout.Children.Count; i++)
                    {
                        var childGrid = (Grid)ArticleTagStackLayout.Children[i];
                        var childLabel = (Label)childGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();
                        var childBoxView = (BoxView)childGrid.Children.Where(x => x.GetType().Name == "BoxView").FirstOrDefault();
                        if (i == 0)
                        {
                            childLabel.TextColor = tagSelectedColor;
                            childBoxView.BackgroundColor = tagBgSelectedColor;
                        }
                        else
                        {
                            childLabel.TextColor = tagColor;
                            childBoxView.BackgroundColor = tagBgColor;
                        }
                    }
                };
                tagAll.GestureRecognizers.Add(tagAllTapRecognizer);

                #endregion

                #region 動態產生標籤

                // Chips show TagName, and the submit step matches on that same text, so the label
                // text is the only link back to a TagID.
                foreach (ArticleTag item in articleTags)
                {
                    ArticleTagStackLayout.Children.Add(CreateTagGrid(item.TagName, false, true, tagAll));
                }
                #endregion
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// 將文章編輯資料綁到Label
        /// </summary>
        /// <param name="articleEditors"></param>
        private void BringFormArticleEditors(ObservableCollection<Models.Editor> articleEditors)
        {
            try
            {
                // This is the same three-step build for editors. Chips show Pseudonym, which is
                // also the key OnAddButtonClicked uses to find EditorID.
                ArticleEditorStackLayout.Children.Clear();
                #region 動態產生 --全部--

                var tagAll = CreateTagGrid("全部", true, false, null);
                ArticleEditorStackLayout.Children.Add(tagAll);
                var tagAllTapRecognizer = new TapGestureRecognizer();
                tagAllTapRecognizer.Tapped += (sender, e) =>
                {
                    for (var i = 0; i < ArticleEditorStackLayout.Children.Count; i++)
                    {
                        var childGrid = (Grid)ArticleEditorStackLayout.Children[i];
                        var childLabel = (Label)childGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();
                        var childBoxView = (BoxView)childGrid.Children.Where(x => x.GetType().Name == "BoxView").FirstOrDefault();
                        if (i == 0)
                        {
                            childLabel.TextColor = tagSelectedColor;
                            childBoxView.BackgroundColor = tagBgSelectedColor;
                        }
                        else
                        {
                            childLabel.TextColor = tagColor;
                            childBoxView.BackgroundColor = tagBgColor;
                        }
                    }
                };
                tagAll.GestureRecognizers.Add(tagAllTapRecognizer);

                #endregion

                #region 動態產生編輯

                foreach (Models.Editor item in articleEditors)
                {
                    ArticleEditorStackLayout.Children.Add(CreateTagGrid(item.Pseudonym, false, true, tagAll));
                }
                #endregion
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// 動態產生Tag
        /// </summary>
        /// <param name="showText"></param>
        /// <param name="isSelected"></param>
        /// <param name="buildTap"></param>
        /// <param name="allTagGrid"></param>
        /// <returns></returns>
        private Grid CreateTagGrid(string showText, bool isSelected, bool buildTap, Grid allTagGrid)
        {
            // Any exception while building makes this method return null instead of a Grid.
            try
            {
                var tagGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Margin = new Thickness(0, 0, 7, 0),
                };
                // The grid has a single row of height 38. The BoxView and Label both sit in row 0,
                // column 0 and overlap, so the 26-high rounded box acts as the chip background
                // centered in that row. The right margin of 7 spaces the chips apart.
                tagGrid.RowDefinitions.Add(new RowDefinition { Height = 38 });

                var tagBoxView = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 26,
                    CornerRadius = 10,
                    BackgroundColor = Color.White,
                };
                // Toggle handlers go on both the BoxView and the Label, since either may receive
                // the tap. The two handlers do the same thing, starting from a different child.
                if (buildTap)
                {
                    var tagBoxViewTapRecognizer = new TapGestureRecognizer();
                    tagBoxViewTapRecognizer.Tapped += (s, e) =>
                    {
                        // The sender is the BoxView itself. Its Parent is the chip Grid, where the
                        // sibling Label is found.
                        var tagSelectedBoxView = (BoxView)s;
                        var tagSelectedLabel = (Label)((Grid)tagSelectedBoxView.Parent).Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();


                        // The Label's text color decides the state. tagColor means unselected, so
                        // the tap selects the chip and clears "全部" through the captured
                        // allTagGrid; any other color deselects it. Deselecting does not reselect
                        // "全部", so a row can end with nothing highlighted.
                        if (tagSelectedLabel.TextColor == tagColor)
                        {
                            tagSelectedLabel.TextColor = tagSelectedColor;
                            tagSelectedBoxView.BackgroundColor = tagBgSelectedColor;

                            var allTagLabel = (Label)allTagGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();
                            var allTagBoxView = (BoxView)allTagGrid.Children.Where(x => x.GetType().Name == "BoxView").FirstOrDefault();

                            allTagLabel.TextColor = tagColor;
                            allTagBoxView.BackgroundColor = tagBgColor;
                        }
                        else
                        {
                            tagSelectedLabel.TextColor = tagColor;
                            tagSelectedBoxView.BackgroundColor = tagBgColor;
                        }
                    };
                    tagBoxView.GestureRecognizers.Add(tagBoxViewTapRecognizer);
                }

                // The box is added before the Label so the Label is drawn on top of the background
                // box.
                tagGrid.Children.Add(tagBoxView);

                // The chip's width comes from the Label: its text plus 15-unit left and right
                // margins, with the BoxView filling that width. This TextColor is overwritten
                // below by the isSelected branch.
                var tagLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Text = showText,
                    TextColor = tagColor,
                    FontSize = 13,
                    Margin = new Thickness(15, 0, 15, 0)
                };
                tagGrid.Children.Add(tagLabel);

                if (buildTap)
                {
                    var tagLabelTapRecognizer = new TapGestureRecognizer();
                    tagLabelTapRecognizer.Tapped += (s, e) =>
                    {
                        var tagSelectedLabel = (Label)s;
                        var tagSelectedBoxView = (BoxView)((Grid)tagSelectedLabel.Parent).Children.Where(x => x.GetType().Name == "BoxView").FirstOrDefault();
                        if (tagSelectedLabel.TextColor == tagColor)
                        {
                            tagSelectedLabel.TextColor = tagSelectedColor;
                            tagSelectedBoxView.BackgroundColor = tagBgSelectedColor;

                            var allTagLabel = (Label)allTagGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();
                            var allTagBoxView = (BoxView)allTagGrid.Children.Where(x => x.GetType().Name == "BoxView").FirstOrDefault();

                            allTagLabel.TextColor = tagColor;
                            allTagBoxView.BackgroundColor = tagBgColor;
                        }
                        else
                        {
                            tagSelectedLabel.TextColor = tagColor;
                            tagSelectedBoxView.BackgroundColor = tagBgColor;
                        }
                    };
                    tagLabel.GestureRecognizers.Add(tagLabelTapRecognizer);
                }

                // The initial state is applied last, after the handlers exist. Only "全部" chips are
                // created selected.
                if (isSelected)
                {
                    tagLabel.TextColor = tagSelectedColor;
                    tagBoxView.BackgroundColor = tagBgSelectedColor;
                }
                else
                {
                    tagLabel.TextColor = tagColor;
                    tagBoxView.BackgroundColor = tagBgColor;
                }

                return tagGrid;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region UI事件
        /// <summary>
        /// 標題Tapped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnArticleSubscriptionsPageTapped(object sender, EventArgs e)
        {
            // Navigates to ArticleSubscriptionsPage without saving anything.
            App.NavigateRootPage(new ArticleSubscriptionsPage(), true);
        }

        /// <summary>
        /// 新增訂閱之功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnAddButtonClicked(object sender, EventArgs e)
        {
            // This handler is async void too. The catch turns every exception into the
            // system-error page, including a failed ID lookup below, and finally hides
            // procUserCtrl on every path, alerts included.
            try
            {
                #region 取得 TalkInfo

                procUserCtrl.IsVisible = true;
                // TalkInfo is fetched again rather than kept from OnAppearing. The selected chip
                // texts are matched against this fresh copy to recover IDs.
                TalkInfo talkInfoRet = await ApiService.GetTalkInfo();
                if (talkInfoRet == null)
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
                    return;
                }
                #endregion

                #region 預設資料集
                var articleSubscription = new ArticleSubscription
                {
                    SubscribeTitle = "",
                    SubscribeDesc = ""
                };

                // A null Entry text becomes "", so an untouched title fails the check below.
                articleSubscription.SubscribeTitle = SubscribeTitleEntry.Text == null ? "" : SubscribeTitleEntry.Text.Trim();
                #endregion

                #region 取得選取之訂閱條件 --文章分類--
                // The same scan runs for all three rows. Index 0 ("全部") is skipped, and each chip
                // whose Label has tagSelectedColor adds its text to SubscribeDesc and an ID object
                // to the matching list. Selecting only "全部" in every row therefore adds nothing.
                for (var i = 0; i < ArticleCatStackLayout.Children.Count; i++)
                {
                    var childGrid = (Grid)ArticleCatStackLayout.Children[i];
                    var childLabel = (Label)childGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();

                    if (i > 0 && childLabel.TextColor == tagSelectedColor)
                    {
                        // A comma is added only once SubscribeDesc already holds text, so the
                        // string stays comma-separated across all rows and keywords. Example:
                        // category A, tag B and keywords "x y" give "A,B,x,y".
                        if (articleSubscription.SubscribeDesc != "" && articleSubscription.SubscribeDesc != null)
                        {
                            articleSubscription.SubscribeDesc += ",";
                        }
                        articleSubscription.SubscribeDesc += childLabel.Text;

                        // Lookup is by display text with FirstOrDefault. With duplicate names, the
                        // first match's ID is used. A name missing from the fresh TalkInfo gives
                        // null, and reading its CatID throws into the catch.
                        var searchObj = talkInfoRet.ArticleCats.Where(x => x.CatName == childLabel.Text).FirstOrDefault();

                        articleSubscription.ArticleCats.Add(new ArticleCatalog
                        {
                            CatID = searchObj.CatID,
                            CatName = searchObj.CatName
                        });
                    }
                }
                #endregion

                #region 取得選取之訂閱條件 --文章標證--
                for (var i = 0; i < ArticleTagStackLayout.Children.Count; i++)
                {
                    var childGrid = (Grid)ArticleTagStackLayout.Children[i];
                    var childLabel = (Label)childGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();

                    if (i > 0 && childLabel.TextColor == tagSelectedColor)
                    {
                        if (articleSubscription.SubscribeDesc != "" && articleSubscription.SubscribeDesc != null)
                        {
                            articleSubscription.SubscribeDesc += ",";
                        }
                        articleSubscription.SubscribeDesc += childLabel.Text;

                        // This is the same text-to-ID lookup for tags, keyed on TagName.
                        var searchObj = talkInfoRet.ArticleTags.Where(x => x.TagName == childLabel.Text).FirstOrDefault();

                        articleSubscription.ArticleTags.Add(new ArticleTag
                        {
                            TagID = searchObj.TagID,
                            TagName = searchObj.TagName
                        });
                    }
                }
                #endregion

                #region 取得選取之訂閱條件 --文章編輯--
                for (var i = 0; i < ArticleEditorStackLayout.Children.Count; i++)
                {
                    var childGrid = (Grid)ArticleEditorStackLayout.Children[i];
                    var childLabel = (Label)childGrid.Children.Where(x => x.GetType().Name == "Label").FirstOrDefault();

                    if (i > 0 && childLabel.TextColor == tagSelectedColor)
                    {
                        if (articleSubscription.SubscribeDesc != "" && articleSubscription.SubscribeDesc != null)
                        {
                            articleSubscription.SubscribeDesc += ",";
                        }
                        articleSubscription.SubscribeDesc += childLabel.Text;

                        // This is the same lookup for editors, keyed on Pseudonym.
                        var searchObj = talkInfoRet.ArticleEditors.Where(x => x.Pseudonym == childLabel.Text).FirstOrDefault();

                        articleSubscription.ArticleEditors.Add(new Models.Editor
                        {
                            EditorID = searchObj.EditorID,
                            Pseudonym = searchObj.Pseudonym
                        });
                    }
                }
                #endregion

                #region 取得選取之訂閱條件 --關鍵字--

                // The trimmed text is written back into the Entry, so the user sees the cleaned
                // value.
                KeywordEntry.Text = KeywordEntry.Text == null ? "" : KeywordEntry.Text.Trim();
                if (KeywordEntry.Text != "")
                {
                    // Splitting on single spaces yields empty items for runs of spaces. For
                    // example, "x  y" splits to "x", "", "y", and the check below drops the empty
                    // one. Other whitespace, such as tabs, is not a separator.
                    foreach (string item in KeywordEntry.Text.Split(' '))
                    {
                        if (item.Trim() != "")
                        {
                            if (articleSubscription.SubscribeDesc != "" && articleSubscription.SubscribeDesc != null)
                            {
                                articleSubscription.SubscribeDesc += ",";
                            }
                            articleSubscription.SubscribeDesc += item;
                            articleSubscription.ArticleKeywords.Add(item);
                        }
                    }
                }
                #endregion

                #region 檢查是否有填訂閱標題，及選取任一際訂閱條件

                // SubscribeDesc doubles as the test for whether any criterion was chosen. It is
                // empty only if no chip past index 0 was selected and no keyword was given.
                if (string.IsNullOrEmpty(articleSubscription.SubscribeTitle) || string.IsNullOrEmpty(articleSubscription.SubscribeDesc))
                {
                    await DisplayAlert("資料未填寫或選取", "未填寫訂閱標題或未選取任何搜尋條件。", "我知道了");
                    return;
                }
                #endregion

                #region 執行 AddArticleSubscription
                // If Result is false, the page shows the returned CustErrMsg and stays open so the
                // user can try again.
                AddArticleSubscriptionApiResponse retVal = await ApiService.AddArticleSubscription(articleSubscription);
                if (!retVal.Result)
                {
                    await DisplayAlert("新增失敗", retVal.CustErrMsg, "我知道了");
                    return;
                }

                // The success alert is awaited first, so navigation happens only after it is
                // dismissed.
                await DisplayAlert("新增成功", "", "我知道了");

                App.NavigateRootPage(new ArticleSubscriptionsPage(), true);
                #endregion
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), true);
                return;
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        /// <summary>
        /// 開啟訂閱選單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMenuTapped(object sender, EventArgs e)
        {
            // Shows MenuUserControl over this page.
            MenuUserControl.Show();
        }

        #endregion

        #region 覆寫 OnBackButtonPressed, 防止按硬體返回鍵, 一出 App
        /// <summary>
        /// 覆寫 OnBackButtonPressed, 防止按硬體返回鍵, 一出 App
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Passes the hardware back press to App.NavigatePopPage. In Xamarin.Forms, a true
            // return marks the press as handled, so the platform skips its default back action.
            return App.NavigatePopPage();
        }

        #endregion
    }
}
