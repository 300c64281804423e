/*
 * Lets the user enter a keyword and pick a sort order, then opens the auctions list page with
 * those choices. The constructor stores a mode string that is passed along unchanged, and for
 * "MyBidding" or "MyFavorites" it collapses the three sort-order rows. OnAppearing refills the
 * picker each time the page shows, and the click handler maps the chosen label back to a sort key.
 * Failures in either one go to an error page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.UserCtrls;


#pragma warning disable CS4014
namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuctionSearchPage : ContentPage
    {
        /// <summary>
        /// Mode string handed to AuctionsPage as given; empty by default.
        /// </summary>
        private string _which = "";
        public AuctionSearchPage(string which = "")
        {
            InitializeComponent();
            _which = which;
            if (_which == "MyBidding" || _which == "MyFavorites")
            {
                // Zero heights hide the sort controls, but the picker is still filled and its
                // value is still sent.
                orderByRow_1.Height = 0;
                orderByRow_2.Height = 0;
                orderByRow_3.Height = 0;
            }
        }
        protected override void OnAppearing()
        {
            try
            {
                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), false);
                    return;
                }
                if (Device.RuntimePlatform == Device.iOS)
                    DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(
                        App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);

                // Clearing first keeps repeated appearances from duplicating the labels, and
                // selecting index 0 gives the click handler a non-null SelectedItem.
                orderByPicker.Items.Clear();
                orderByPicker.Items.Add("熱標商品");
                orderByPicker.Items.Add("底價，低到高");
                orderByPicker.Items.Add("底價，高到低");
                orderByPicker.Items.Add("結標時間，早到晚");
                orderByPicker.Items.Add("結標時間，晚到早");
                orderByPicker.SelectedIndex = 0;
            }
            catch (Exception)
            {
                //error
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                // Runs on every path, including the early return when offline.
                procUserCtrl.IsVisible = false;
            }
        }
        void OnSearchButtonClicked(object sender, EventArgs e)
        {
            try
            {
                string keyword = !String.IsNullOrEmpty(KeywordEntry.Text) ? KeywordEntry.Text.Trim() : "";
                // Kept if the selected label matches no case below.
                string orderBy = "BidMemberCnt";
                // Labels must match those added in OnAppearing exactly; with no selection this
                // throws and the catch shows the error page.
                switch (orderByPicker.SelectedItem.ToString())
                {
                    case "熱標商品": orderBy = "BidMemberCnt"; break;
                    case "底價，低到高": orderBy = "PriceASC"; break;
                    case "底價，高到低": orderBy = "PriceDESC"; break;
                    case "結標時間，早到晚": orderBy = "EndTimeASC"; break;
                    case "結標時間，晚到早": orderBy = "EndTimeDESC"; break;
                }
                App.NavigateRootPage(new AuctionsPage(_which, keyword, orderBy), true);
            }
            catch (Exception)
            {
                //error
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
        }
        void OnMenuTapped(object sender, EventArgs e)
        {
            MenuUserControl.Show();
        }
        protected override bool OnBackButtonPressed()
        {
            // Forms reads true as the press being handled.
            return App.NavigatePopPage();
        }
    }
}
