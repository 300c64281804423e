/*
 * Shows a banner popup at most once an hour, picking one at random from a cached list of banners
 * whose time window covers the current time. GetBannerShow sizes the image and its surrounding
 * grid from the screen width and shows the close image after a delay. The banner it picks is
 * stored in _appBannerHp, which OnBannerTapped later reads to decide where to navigate. Tapping
 * the banner or the close image hides the control.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Pages;
using TalkApp2BothNew.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalkApp2BothNew.UserCtrls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BannerMaskUserCtrl : ContentView
    {
        AppBannerHpModel _appBannerHp;
        MyTimer _myTimer;

        public BannerMaskUserCtrl()
        {
            InitializeComponent();
        }

        public async void GetBannerShow()
        {
            try
            {
                // A missing, empty or unparsable saved time lets the banner show.
                string lastShowTime = DependencyService.Get<IFileSaveAndLoad>().LoadFile("appBannerHpShowTime");

                DateTime lastShowDateTime = DateTime.Now;

                if (!string.IsNullOrEmpty(lastShowTime) && DateTime.TryParse(lastShowTime, out lastShowDateTime))
                {
                    // For example, if it was last shown at 10:00, a call at 10:45 returns early,
                    // while a call at 11:05 goes on.
                    if ((DateTime.Now - lastShowDateTime).TotalMinutes < 60)
                    {
                        return;
                    }
                }

                var bannerList = await ApiService.GetCacheFile<List<AppBannerHpModel>>($"AppBannerHp_{App.talkID}.json");

                // A banner qualifies only if the current time lies between its BgTime and EndTime;
                // if none qualify, the method returns and leaves visibility as it was.
                if(bannerList == null || !bannerList.Any(b => b.BgTime <= DateTime.Now && b.EndTime >= DateTime.Now))
                {
                    return;
                }

                var random = new Random();
                // Sorting by random keys shuffles the qualifying banners, so First returns a
                // random one.
                _appBannerHp = bannerList.Where(b => b.BgTime <= DateTime.Now && b.EndTime >= DateTime.Now).OrderBy(b => random.Next()).First();

                IsVisible = true;
                bannerImage.Source = ImageSource.FromUri(new Uri(_appBannerHp.BannerFile));
                bannerImage.WidthRequest = App.displayScreenWidth * 2 / 3;
                // The height keeps the banner's aspect ratio: on a screen 360 wide the image is
                // 240 wide, and a 600 by 300 banner gets a height of 120.
                bannerImage.HeightRequest = bannerImage.WidthRequest * _appBannerHp.Height / _appBannerHp.Width;

                closeImage.WidthRequest = App.displayScreenWidth / 9;
                closeImage.HeightRequest = closeImage.WidthRequest;

                // The grid is one close-image size larger on each axis, and each spacer row and
                // column takes half of that size. With a close image of 40, a 240 by 120 image
                // gives a grid of 280 by 160.
                bannerGrid.WidthRequest = bannerImage.WidthRequest + closeImage.HeightRequest * 2;
                bannerGrid.HeightRequest = bannerImage.HeightRequest + closeImage.HeightRequest * 2;
                spaceRow.Height = closeImage.HeightRequest / 2;
                spaceRow2.Height = closeImage.HeightRequest / 2;
                spaceCol.Width = closeImage.HeightRequest / 2;
                spaceCol2.Width = closeImage.HeightRequest / 2;

                // The time is saved only after layout succeeds, so an earlier exception does not
                // start the one-hour wait.
                DependencyService.Get<IFileSaveAndLoad>().SaveFile("appBannerHpShowTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                // The callback stops the timer after showing the close image.
                _myTimer = new MyTimer(TimeSpan.FromSeconds(1.5), () =>
                {
                    closeImage.IsVisible = true;
                    _myTimer.Stop();
                });
                _myTimer.Start(false);
            }
            catch (Exception)
            {
                // Any exception in the steps above hides the control.
                IsVisible = false;
            }
        }

        async void OnBannerTapped(object sender, EventArgs e)
        {
            try
            {
                // If this runs before GetBannerShow has set _appBannerHp, or if ActionID is null
                // in cases 1 and 3, the exception is swallowed below.
                switch (_appBannerHp.ActionType)
                {
                    case 1:
                        App.NavigatePushPage(new ArticlePage(_appBannerHp.ActionID.Value, _appBannerHp.ActionName, true));
                        break;
                    case 2:
                        App.NavigateRootPage(new WebViewPage($"{App.talkUri}/{_appBannerHp.ActionLink}", "行動購物", "Shopping", TitleLeftIconEnum.MenuIcon), true);
                        break;
                    case 3:
                        var auction = new Models.TsAuctionListModel
                        {
                            AuctionID = _appBannerHp.ActionID.Value,
                            AuctionName = _appBannerHp.ActionName
                        };
                        App.NavigateRootPage(new AuctionPage("", auction, "", AuctionPage.BrowserAction.None, TitleLeftIconEnum.MenuIcon), true);
                        break;
                    case 32767:
                        await App.OpenBrowser(_appBannerHp.ActionLink);
                        break;
                    // Any other action type only hides the banner.
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // This runs on every path, so every tap hides the banner.
                IsVisible = false;
            }
        }

        void OnCloseTapped(object sender, EventArgs e)
        {
            IsVisible = false;
        }
    }
}
