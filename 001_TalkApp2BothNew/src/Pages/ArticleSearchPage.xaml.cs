/*
 * Builds a search form from the talk info fetched on the first appearance: four rows of tappable
 * chips for categories, tags, years and editors, each row led by a preselected "全部" chip. A chip's
 * selected state is held only in its label colour, which IsTagSelected reads back. On search, each
 * row's selected chip positions are turned back into IDs through the same _talkInfo lists, spaces
 * split the keyword text, and an ArticlesPage receives the results, with null for any row left at
 * "全部".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Services;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleSearchPage : ContentPage
    {
        private Color tagColor = Color.FromHex("000000");
        /// <summary>
        /// IsTagSelected compares label colours with this value, so it must stay distinct from
        /// tagColor, or every chip would read as selected.
        /// </summary>
        private Color tagSelectedColor = Color.FromHex("ffffff");
        private Color tagBgColor = Color.FromHex("ededef");
        private Color tagBgSelectedColor = Color.FromHex("ef886b");
        /// <summary>
        /// Cleared in the finally block even after an early return or an error, so coming back to
        /// this page neither fetches again nor adds a second set of chips.
        /// </summary>
        private bool navigateFirst = true;
        /// <summary>
        /// The talk info the chips were built from; chip i (after "全部") is item i - 1 of its list.
        /// </summary>
        private TalkInfo _talkInfo;

        public ArticleSearchPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            try
            {
                if (navigateFirst)
                {
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                        return;
                    }
                    if (Device.RuntimePlatform == Device.iOS)
                        DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(
                            App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);

                    // Awaited before any chip is built. A null result goes to the API error page
                    // and leaves the rows empty; _talkInfo is then null, so OnSearchButtonClicked
                    // does nothing.
                    _talkInfo = await ApiService.GetTalkInfo();
                    if (_talkInfo == null)
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ApiFail), false);
                        return;
                    }

                    #region 將分類、標籤、年份、編輯資料綁到Label
                    // Chips are added in list order, which lets SelectedIndexes map a chip's
                    // position straight back to its list item.
                    BringFormTags(ArticleCatStackLayout, _talkInfo.ArticleCats.Select(x => x.CatName));
                    BringFormTags(ArticleTagStackLayout, _talkInfo.ArticleTags.Select(x => x.TagName));
                    BringFormTags(ArticleYearStackLayout, _talkInfo.ArticleYears.Select(x => x.ToString()));
                    BringFormTags(ArticleEditorStackLayout, _talkInfo.ArticleEditors.Select(x => x.Pseudonym));
                    #endregion
                }
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                navigateFirst = false;
                procUserCtrl.IsVisible = false;
            }
        }

        #region 自訂方法

        /// <summary>
        /// 動態產生一列Tag，第一個為 --全部-- 並預設選取
        /// </summary>
        private void BringFormTags(StackLayout tagStackLayout, IEnumerable<string> names)
        {
            // Index 0 of every row is "全部"; OnTagTapped and SelectedIndexes both rely on that
            // position.
            tagStackLayout.Children.Add(CreateTagGrid("全部", true));
            foreach (string name in names)
            {
                tagStackLayout.Children.Add(CreateTagGrid(name, false));
            }
        }

        private Grid CreateTagGrid(string showText, bool isSelected)
        {
            // A 38-unit row holds a rounded BoxView, 26 high, as the pill behind the label. The
            // BoxView is added first so the label draws on top of it.
            var tagGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 0, 7, 0),
            };
            tagGrid.RowDefinitions.Add(new RowDefinition { Height = 38 });

            tagGrid.Children.Add(new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 26,
                CornerRadius = 10
            });
            tagGrid.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = showText,
                FontSize = 13,
                Margin = new Thickness(15, 0, 15, 0)
            });
            SetTagSelected(tagGrid, isSelected);

            var tagTapRecognizer = new TapGestureRecognizer();
            // The lambda captures this grid, so the handler knows which chip was tapped without
            // inspecting the sender.
            tagTapRecognizer.Tapped += (s, e) => OnTagTapped(tagGrid);
            tagGrid.GestureRecognizers.Add(tagTapRecognizer);

            return tagGrid;
        }

        /// <summary>
        /// "全部" clears the other chips of its row; choosing any other chip clears "全部".
        /// </summary>
        private void OnTagTapped(Grid tagGrid)
        {
            // Chips are direct children of their row, so the parent is that row's StackLayout.
            var tagStackLayout = (StackLayout)tagGrid.Parent;
            // Tapping "全部" selects it and clears the rest, even when it is already selected, so it
            // cannot be toggled off.
            if (tagStackLayout.Children.IndexOf(tagGrid) == 0)
            {
                for (var i = 0; i < tagStackLayout.Children.Count; i++)
                {
                    SetTagSelected((Grid)tagStackLayout.Children[i], i == 0);
                }
                return;
            }

            // Other chips toggle. Unselecting the last chosen chip leaves nothing selected, not
            // even "全部"; SelectedIndexes then returns null, the same result as choosing "全部".
            bool select = !IsTagSelected(tagGrid);
            SetTagSelected(tagGrid, select);
            if (select)
            {
                SetTagSelected((Grid)tagStackLayout.Children[0], false);
            }
        }

        //選取狀態以Tag的顏色表示
        private bool IsTagSelected(Grid tagGrid)
        {
            return tagGrid.Children.OfType<Label>().First().TextColor == tagSelectedColor;
        }

        private void SetTagSelected(Grid tagGrid, bool isSelected)
        {
            tagGrid.Children.OfType<Label>().First().TextColor = isSelected ? tagSelectedColor : tagColor;
            tagGrid.Children.OfType<BoxView>().First().BackgroundColor = isSelected ? tagBgSelectedColor : tagBgColor;
        }

        /// <summary>
        /// Positions in the talk info list of the chosen chips; null when none but "全部" is chosen.
        /// </summary>
        private int[] SelectedIndexes(StackLayout tagStackLayout)
        {
            // The range starts at 1 to skip "全部", and subtracting 1 maps back to list positions.
            // In [全部, A, B, C] with B and C chosen, children 2 and 3 give indexes 1 and 2. A row
            // holding only "全部" gives an empty range.
            var indexes = Enumerable.Range(1, tagStackLayout.Children.Count - 1)
                                    .Where(i => IsTagSelected((Grid)tagStackLayout.Children[i]))
                                    .Select(i => i - 1)
                                    .ToArray();
            // An empty choice becomes null, so the articles query gets no condition for this row.
            return indexes.Length > 0 ? indexes : null;
        }

        #endregion

        #region UI事件

        void OnSearchButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Nothing to search with until the chips are built.
                if (_talkInfo == null) return;

                // Each position indexes the list the chips were built from: positions 0 and 2 give
                // the CatID of the first and the third category.
                int[] cats = SelectedIndexes(ArticleCatStackLayout)?.Select(i => _talkInfo.ArticleCats[i].CatID).ToArray();
                string[] tags = SelectedIndexes(ArticleTagStackLayout)?.Select(i => _talkInfo.ArticleTags[i].TagID).ToArray();
                int[] years = SelectedIndexes(ArticleYearStackLayout)?.Select(i => _talkInfo.ArticleYears[i]).ToArray();
                int[] editors = SelectedIndexes(ArticleEditorStackLayout)?.Select(i => _talkInfo.ArticleEditors[i].EditorID).ToArray();

                //多個關鍵字以空格隔開，連續空格產生的空字串略過
                string[] keywords = (KeywordEntry.Text ?? "").Split(' ').Where(x => x.Trim() != "").ToArray();

                // Keywords typed as " cat  dog " become cat and dog. Text of only spaces leaves an
                // empty array, which is passed on as null, like an unfiltered row.
                App.NavigateRootPage(new ArticlesPage("搜尋結果", cats, tags, years, editors,
                                                      keywords.Length > 0 ? keywords : null), true);
            }
            catch (Exception)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }

        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }

        #endregion

        /// <summary>
        /// The hardware back key is handed to App.NavigatePopPage; a true result stops the
        /// platform's own back handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return App.NavigatePopPage();
        }
    }
}
