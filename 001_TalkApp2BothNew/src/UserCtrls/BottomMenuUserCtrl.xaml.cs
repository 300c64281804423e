/*
 * Runs a four-tab bottom menu. SetCurrentItem paints the tab named by CurrentItem in the theme's
 * status-bar color and the others grey. SetMenu asks ApiService for talk info and hides the
 * auction and shopping tabs that it turns off. Each tap handler hands App.NavigateRootPage a new
 * page for its section. A later change to CurrentItem repaints the tabs through the bindable
 * property's callback.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.Pages;
using TalkApp2BothNew.Enums;

namespace TalkApp2BothNew.UserCtrls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomMenuUserCtrl : ContentView
    {
        /// <summary>
        /// "Article", "Auction", "Shopping" or "Message"; any other value highlights no tab.
        /// </summary>
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(
            nameof(CurrentItem), typeof(string), typeof(BottomMenuUserCtrl), "",
            propertyChanged: (bindable, oldValue, newValue) => ((BottomMenuUserCtrl)bindable).SetCurrentItem());

        public string CurrentItem
        {
            get { return (string)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public BottomMenuUserCtrl()
        {
            InitializeComponent();
            // The default "" raises no property-changed callback, so this first call is what greys
            // all four tabs. A CurrentItem set later by XAML or a binding repaints them.
            SetCurrentItem();
            // SetMenu is async void, so construction does not wait for it. The tabs stay as the
            // XAML declares them until the talk info arrives, and a failure never reaches the
            // constructor.
            SetMenu();
        }

        //目前所在的項目以主題色標示
        void SetCurrentItem()
        {
            Color onColor = App.AppTheme.StatusBarBgColor;
            Color offColor = Color.FromHex("9d9d9d");

            ArticleIconLabel.TextColor = ArticleLabel.TextColor = CurrentItem == "Article" ? onColor : offColor;
            AuctionIconLabel.TextColor = AuctionLabel.TextColor = CurrentItem == "Auction" ? onColor : offColor;
            ShoppingIconLabel.TextColor = ShoppingLabel.TextColor = CurrentItem == "Shopping" ? onColor : offColor;
            MessageIconLabel.TextColor = MessageLabel.TextColor = CurrentItem == "Message" ? onColor : offColor;
        }

        /// <summary>
        /// Hides the shopping and auction tabs as the side menu hides those sections. Without talk
        /// info all four tabs stay.
        /// </summary>
        async void SetMenu()
        {
            try
            {
                TalkInfo talkInfo = await ApiService.GetTalkInfo();
                if (talkInfo == null) return;

                AuctionTabGrid.IsVisible = talkInfo.MenuHasAuction;
                // The column width is zeroed as well as the grid hidden, so the missing tab takes
                // no room and the remaining star-sized columns share the width. For example, with
                // auction off and the other three columns star-sized, each gets a third.
                AuctionColumn.Width = talkInfo.MenuHasAuction ? GridLength.Star : new GridLength(0);
                ShoppingTabGrid.IsVisible = talkInfo.MenuHasShopping;
                ShoppingColumn.Width = talkInfo.MenuHasShopping ? GridLength.Star : new GridLength(0);
            }
            catch (Exception)
            {
            }
        }

        void OnArticleTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new MainPage(), true);
        }

        void OnAuctionTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new AuctionsPage("", "", ""), true);
        }

        void OnShoppingTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new WebViewPage(App.talkUri + "/tsindex.aspx", "行動購物", "Shopping", TitleLeftIconEnum.MenuIcon), false);
        }

        void OnMessageTapped(object sender, EventArgs e)
        {
            App.NavigateRootPage(new TalkNotificationsPage(), true);
        }
    }
}
