using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.UserCtrls;
using TalkApp2BothNew.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using CarouselView.FormsPlugin.Abstractions;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage
	{
		/// <summary>
		/// Guards OnAppearing so the status bar setup, network check, API load and row building run
		/// only on the first appearance. The finally block clears it even when loading fails, so
		/// coming back to this page later does not rebuild the catalog list or add duplicate rows.
		/// </summary>
		private bool navigateFirst = true;

		public MainPage()
        {
            InitializeComponent();
        }

		/// <summary>
		/// The override is async void so it can await the home page API call. Exceptions from the
		/// load are caught here and replaced by the system error root page, and in every case the
		/// finally block hides the procUserCtrl loading overlay.
		/// </summary>
		protected override async void OnAppearing()
		{
			try
            {
				if (navigateFirst)
				{
					if (!App.StatusBarHeightIsSetting)
					{
						// The app-wide flag is set before measuring, so the status bar height is
						// computed once per app run rather than once per MainPage instance.
						App.StatusBarHeightIsSetting = true;
						if (Device.RuntimePlatform == Device.iOS)
						{
							// On iOS the top safe-area inset becomes the status bar height and
							// sizes statusBarRow. The page's own safe-area handling is then turned
							// off, so that row supplies the top spacing instead; other platforms
							// record a height of 0.
							var safeAreaInsets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
							App.StatusBarHeight = safeAreaInsets.Top;
							statusBarRow.Height = safeAreaInsets.Top;
							On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);
						}
						else
						{
							App.StatusBarHeight = 0;
						}
					}
					// This sits outside the one-time measuring block, so every new MainPage
					// re-applies the theme's status bar background and text colors on iOS.
					if (Device.RuntimePlatform == Device.iOS)
					{
						DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
					}
                    // With no network the root page is replaced by an error page and loading stops
                    // here; the finally block still runs.
                    if (!App.CheckNetworkAccess())
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected, null, null), false);
                        return;
                    }
                    HomePage homePageInfo = await ApiService.GetHomePage();
                    // A null result from the API is treated as a failed call and shows the API
                    // error page instead of an empty home page.
                    if (homePageInfo == null)
                    {
                        App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.ApiFail, null, null), false);
                        return;
                    }

                    // The cast expects the BindingContext to be a MainPageViewModel; any other
                    // type throws into the catch below.
                    var vm = (MainPageViewModel)BindingContext;

                    //画面表示
                    //トップ記事表示
                    if (homePageInfo.TopArticles.Count > 0)
                    {
                        // Ordering by a fresh random number per element shuffles the top articles,
                        // and Take(10) keeps at most ten. With 4 top articles all 4 show in random
                        // order; with 25, a random 10 are shown.
                        Random rnd = new Random();
                        vm.CarouselArticles = homePageInfo.TopArticles.OrderBy(a => rnd.Next()).Take(10).ToList();
                    }
                    else
                    {
                        // With no top articles the carousel is hidden rather than shown empty.
                        articleCarouselView.IsVisible = false;
                    }

                    //記事カタログ表示
                    if (homePageInfo.ArticleCatalogs.Count > 0)
                    {
	                    ShowArticleCatalogs(homePageInfo.ArticleCatalogs);
					}

					bannerUserCtrl.GetBannerShow();
				}
			}
            catch (Exception ex)
            {
				App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption, null, null), false);
            }
			finally
            {
                navigateFirst = false;
				// Hiding the overlay in finally covers success, both error pages and exceptions
				// alike.
				procUserCtrl.IsVisible = false;
			}
		}

        #region メソッド

        /// <summary>
        /// 記事カタログ表示
		/// </summary>
		/// <param name="articleCatalogs">記事カタログ情報リスト</param>
		private void ShowArticleCatalogs(List<HomePageArticleCat> articleCatalogs)
		{
            try
			{
                // Starts at -1 so the first increment gives 0. catCnt % 3 cycles through theme
                // colors suffixed _0, _1 and _2, so the fourth catalog (catCnt 3) reuses the _0
                // colors.
                var catCnt = -1;
                foreach (HomePageArticleCat cat in articleCatalogs)
				{
                    catCnt++;
					// The colors are read by property name through reflection on App.AppTheme. The
					// theme type must therefore expose ArticleBgColor_0 to _2 and
					// ArticleTextColor_0 to _2 as Color properties.
					var articleBgColor = (Color)App.AppTheme.GetType().GetProperty(String.Format("ArticleBgColor_{0}", catCnt % 3)).GetValue(App.AppTheme);
					var articleTextColor = (Color)App.AppTheme.GetType().GetProperty(String.Format("ArticleTextColor_{0}", catCnt % 3)).GetValue(App.AppTheme);

					//カタログタイトル作成
					var articleCatTitleGrid = new Grid()
					{
						Margin = new Thickness(0, 20, 0, 0)
					};
					// Each catalog adds sibling rows to ArticleCatStackLayout in order: a 36-high
					// title bar, one grid per article, then a footer holding the more button.
					articleCatTitleGrid.RowDefinitions.Add(new RowDefinition() { Height = 36 });

					ArticleCatStackLayout.Children.Add(articleCatTitleGrid);

					var articleCatTitleGridBoxView = new BoxView
					{
						BackgroundColor = articleBgColor,
						CornerRadius = 5,
					};
					articleCatTitleGrid.Children.Add(articleCatTitleGridBoxView, 0, 0);

					var articleCatTitleGridLabel = new Label()
					{
						Text = cat.CatName,
						TextColor = Xamarin.Forms.Color.FromHex("FFFFFF"),
						FontSize = 15,
                        FontAttributes = FontAttributes.Bold,
						VerticalOptions = LayoutOptions.Center,
						Margin = new Thickness(15, 8, 15, 8),
						LineBreakMode = LineBreakMode.TailTruncation
					};
					// The label shares cell (0,0) with the box view and is added after it, so the
					// name draws over the rounded colored bar.
					articleCatTitleGrid.Children.Add(articleCatTitleGridLabel, 0, 0);

					//記事一覧作成
					var articleCnt = -1;
					foreach (Article article in cat.Articles)
					{
						// articleCnt only marks the first article, which gets a 10-unit top margin
						// below the title. Later rows get 1 unit, leaving a thin gap between the
						// white rows.
						articleCnt++;
						var articleAreaGrid = new Grid()
						{
							Padding = new Thickness(10, 15, 10, 15),
							Margin = articleCnt == 0 ? new Thickness(0, 10, 0, 0) : new Thickness(0, 1, 0, 0),
							BackgroundColor = Color.White,
							RowSpacing = 0,
                            ColumnSpacing = 0
						};
						ArticleCatStackLayout.Children.Add(articleAreaGrid);

						TapGestureRecognizer articleTapGesture = new TapGestureRecognizer();
						// The lambda captures the foreach variable, which C# creates fresh on each
						// iteration, so every row opens its own article.
						articleTapGesture.Tapped += (s, e) =>
						{
							App.NavigatePushPage(new ArticlePage(article.ArticleID, article.ArticleSubj, true));
						};
						articleAreaGrid.GestureRecognizers.Add(articleTapGesture);

						// The layout is a 129-wide image column spanning both rows, then a 10-wide
						// spacer. A star column follows, with the subject in the 66-high top row
						// and the editor and date line in the 21-high bottom row.
						articleAreaGrid.RowDefinitions.Add(new RowDefinition() { Height = 66 });
                        articleAreaGrid.RowDefinitions.Add(new RowDefinition() { Height = 21 });
                        articleAreaGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 129 });
						articleAreaGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 10 });
						articleAreaGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

						// CachedImage shows PicLoading.png while the picture loads and
						// PicError.png if loading fails.
						CachedImage image = new CachedImage()
						{
							Source = article.ArticlePic,
							Aspect = Aspect.AspectFill,
							LoadingPlaceholder = "PicLoading.png",
							ErrorPlaceholder = "PicError.png"
						};
						articleAreaGrid.Children.Add(image, 0, 0);
						Grid.SetRowSpan(image, 2);

						var articleSubjLabel = new Label()
						{
							Text = article.ArticleSubj,
							TextColor = Color.FromHex("383838"),
							FontSize = 14,
							HorizontalOptions = LayoutOptions.StartAndExpand,
							VerticalOptions = LayoutOptions.Start,
							Margin = new Thickness(0, 0, 0, 5)
						};
						// Column 2 is used because column 1 is only the spacer.
						articleAreaGrid.Children.Add(articleSubjLabel, 2, 0);

						var articleInfoStackLayout = new StackLayout
						{
							Orientation = StackOrientation.Horizontal,
							HorizontalOptions = LayoutOptions.Fill,
							VerticalOptions = LayoutOptions.Fill,
							Margin = new Thickness(0, 0, 0, 0),
							Spacing = 0
						};
						articleAreaGrid.Children.Add(articleInfoStackLayout, 2, 1);

						var editorIconLabel = new Label()
						{
							Text = "\uf007",     // user
							FontFamily = (OnPlatform<string>)Xamarin.Forms.Application.Current.Resources["FontAwesomeSolid"],
							TextColor = Color.FromHex("9d9d9d"),
							FontSize = 12,
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Center,
							Margin = new Thickness(0, 1, 0, 0)
						};
						articleInfoStackLayout.Children.Add(editorIconLabel);

						var editorPseudonymLabel = new Label()
						{
							Text = article.EditorPseudonym,
							TextColor = Color.FromHex("000000"),
							FontSize = 12,
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Center,
							Margin = new Thickness(3, 0, 0, 0),
							LineBreakMode = LineBreakMode.TailTruncation
						};
						articleInfoStackLayout.Children.Add(editorPseudonymLabel);

						var calendarIconLabel = new Label()
						{
							Text = "\uf073",     // calendar-alt
							FontFamily = (OnPlatform<string>)Xamarin.Forms.Application.Current.Resources["FontAwesomeSolid"],
							TextColor = Color.FromHex("9d9d9d"),
							FontSize = 12,
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Center,
							Margin = new Thickness(16, 0, 0, 0)
						};
						articleInfoStackLayout.Children.Add(calendarIconLabel);

						var publicTimeLabel = new Label()
						{
							Text = article.PublicTime.ToString("yyyy/MM/dd"),
							TextColor = Color.FromHex("888888"),
							FontSize = 12,
							HorizontalOptions = LayoutOptions.Start,
							VerticalOptions = LayoutOptions.Center,
							Margin = new Thickness(3, 0, 0, 0),
							LineBreakMode = LineBreakMode.TailTruncation
						};
						articleInfoStackLayout.Children.Add(publicTimeLabel);
					}
					//フッター作成
					var articleMoreAreaGrid = new Grid()
					{
						BackgroundColor = Color.White,
						Margin = new Thickness(0, 0, 0, 0),
						RowSpacing = 0,
						ColumnSpacing = 0
					};
					articleMoreAreaGrid.RowDefinitions.Add(new RowDefinition() { Height = 64 });
					ArticleCatStackLayout.Children.Add(articleMoreAreaGrid);

					Button articleMoreButton = new Button()
					{
						WidthRequest = App.displayScreenWidth * 0.6,
						HeightRequest = 36,
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center,
						BackgroundColor = articleBgColor,
						CornerRadius = 18,
						Text = "看更多",
						TextColor = articleTextColor,
						FontSize = 13
                    };
					articleMoreButton.Clicked += (s, e) =>
					{
						// The more button replaces the root page with an ArticlesPage filtered to
						// this catalog's single CatID and titled with its name. Tapping an
						// article, by contrast, pushes a page onto the stack.
						App.NavigateRootPage(new ArticlesPage(cat.CatName, new int[] { cat.CatID }, null, null, null, null, null, null, TitleLeftIconEnum.MenuIcon), true);
					};
					articleMoreAreaGrid.Children.Add(articleMoreButton, 0, 0);
				}
			}
			catch (Exception ex)
			{
				// Any exception while building the rows replaces this page with the system error
				// page.
				App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption, null, null), false);
			}
		}

		/// <summary>
		/// トップ記事のタップ
		/// </summary>
		/// <param name="sender">v</param>
		/// <param name="e">e</param>
		private void CarouselArticleTapped(object sender, EventArgs e)
        {
			try
            {
				MainPageViewModel vm = (MainPageViewModel)BindingContext;
				// CarouselArticlePosition indexes into the shuffled CarouselArticles list, so the
				// article opened is the slide currently showing. A position outside the list
				// throws into the catch.
				var article = vm.CarouselArticles[vm.CarouselArticlePosition];
				App.NavigatePushPage(new ArticlePage(article.ArticleID, article.ArticleSubj, true));
			}
			catch (Exception ex)
			{
				App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption, null, null), false);
			}
		}
		#endregion

		#region イベントハンドラ
		private void OnMenuTapped(object sender, EventArgs e)
		{
			// Shows the menu control on this page, whereas the search tap below replaces the root
			// page with a new ArticleSearchPage.
			MenuUserControl.Show();
		}
		private void OnSearchTapped(object sender, EventArgs e)
		{
			App.NavigateRootPage(new ArticleSearchPage(), true);
		}
#endregion
	}
}
