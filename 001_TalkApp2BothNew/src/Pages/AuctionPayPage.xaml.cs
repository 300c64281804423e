/*
 * Shows and submits the order and payment form for one auction. OnAppearing sends a visitor who is
 * not logged in to LoginWebPage. Otherwise it fetches the form data from ApiService, returns to
 * AuctionPage when the call fails or the form status is not 正常, and then fills the labels, pickers
 * and default buyer details. The city and area pickers are kept in step through ZipHelper.zipList,
 * and choosing an area rewrites the address editor with a city-plus-area prefix that
 * OnSubmitClicked later requires. OnSubmitClicked reads _formData and the controls, validates the
 * e-mail and address, posts the order and opens AuctionPage on the new order.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using System;
using System.Linq;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Helpers;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;
using TalkApp2BothNew.UserCtrls;
using TalkApp2BothNew.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuctionPayPage : ContentPage
    {
        /// <summary>
        /// The auction given by the caller. Its AuctionID keys both the form-data request and the
        /// order, and the auction is handed back to every AuctionPage this page opens.
        /// </summary>
        private TsAuctionListModel _auction = null;
        /// <summary>
        /// Filled in OnAppearing; OnSubmitClicked maps the chosen payment name back to its code
        /// through it.
        /// </summary>
        private TsBidMemberOrderFormData _formData = null;
        /// <summary>
        /// Passed through unchanged to each AuctionPage built here.
        /// </summary>
        private string _which = "";

        public AuctionPayPage(string which, TsAuctionListModel auction)
        {
            InitializeComponent();
            _which = which;
            _auction = auction;
        }

        protected override async void OnAppearing()
        {
            try
            {
                if (App.Member == null) // 會員尚未登入
                {
                    // The AuctionPage handed to LoginWebPage carries the same which and auction
                    // values, an empty order ID and no browser action.
                    App.NavigateRootPage(new LoginWebPage(
                        new AuctionPage(_which, _auction, "", AuctionPage.BrowserAction.None, TitleLeftIconEnum.BackIcon)), true);
                    return;
                }


                TsBidMemberOrderFormDataApiResponse response = await ApiService.GetTsBidMemberOrderFormData(_auction.AuctionID);
                if (response.Result == false) // API 執行有問題
                {
                    await DisplayAlert(response.CustErrMsg, "", "OK");
                    App.NavigateRootPage(new AuctionPage(_which, _auction, "", AuctionPage.BrowserAction.None, TitleLeftIconEnum.BackIcon), true);
                    return;
                }

                _formData = response.FormData;
                if (_formData.Status != TsBidMemberOrderFormData.FormStatus.正常) // 競標標的無法下單
                {
                    await DisplayAlert(_formData.CustMsg, "", "OK");
                    App.NavigateRootPage(new AuctionPage(_which, _auction, "", AuctionPage.BrowserAction.None, TitleLeftIconEnum.BackIcon), true);
                    return;
                }

                #region 競標標的

                // 設定欄位高度
                double rowHeight = App.displayScreenWidth / 3;
                // Sizes scale with screen width: a width of 360 gives rowHeight 120, a name font
                // of about 17.6, price and freight fonts of 15, a note font of 12 and an amount
                // grid height of 80.
                auctionGrid.HeightRequest = rowHeight;

                // 設定靜態欄位值
                auctionPicImage.Source = _formData.AuctionPic;
                auctionNameLabel.Text = _formData.AuctionName;
                auctionNameLabel.FontSize = rowHeight / 6.8;

                // The "#,##0" format groups thousands with no decimals, so 12345 shows as 12,345.
                reservePriceLabel.Text = "底標價 $" + _formData.ReservePrice.ToString("#,##0");
                freightLabel.Text = "運費 $" + _formData.Freight.ToString("#,##0");
                noteTipLabel.Text = "請在 " + _formData.PayEndTime.ToString("yyyy/MM/dd HH:mm") + " 前完成付款";

                // 設定欄位文字大小
                reservePriceLabel.FontSize = rowHeight / 8;
                freightLabel.FontSize = rowHeight / 8;
                noteTipLabel.FontSize = rowHeight / 10;

                #endregion

                #region 金額

                amountGrid.HeightRequest = rowHeight / 1.5;

                amountLastBidPriceLabel.Text = _formData.LastBidPrice.ToString("#,##0");
                amountFreightLabel.Text = _formData.Freight.ToString("#,##0");
                amountTotalLabel.Text = _formData.Total.ToString("#,##0");

                #endregion

                #region 付款方式

                // 設定選項
                foreach (var m in _formData.AvailablePaymentMethods)
                {
                    // Only names go into the picker, and OnSubmitClicked maps the chosen name back
                    // to its PaymentMethod code; with duplicate names the first match wins.
                    paymentMethodPicker.Items.Add(m.PaymentMethodName);
                }
                paymentMethodPicker.SelectedIndex = 0;
                #endregion


                #region 預設資料
                buyerNameEntry.Text = _formData.DefaultBuyerName;
                buyerPhoneEntry.Text = _formData.DefaultBuyerPhone;
                buyerEMailEntry.Text = _formData.DefaultBuyerEMail;

                // When submitting, the first option is sent as "M" and any other as "F".
                buyerSexPicker.Items.Add("先生");
                buyerSexPicker.Items.Add("女士");
                buyerSexPicker.SelectedIndex = 0;

                // Grouping by City yields each city once, in the order it first appears in
                // zipList.
                var cities = from x in ZipHelper.zipList
                             group x by x.City into d
                             select new { CityName = d.Key };

                foreach (var item in cities)
                {
                    buyerAddrCityPicker.Items.Add(item.CityName);
                }
                buyerAddrCityPicker.SelectedIndex = 0;

                // The stored address is applied only when city, area and address are all present;
                // if the stored city is not found, the first city stays selected.
                if (!string.IsNullOrEmpty(_formData.DefaultBuyerAddrCity) &&
                    !string.IsNullOrEmpty(_formData.DefaultBuyerAddrCityArea) &&
                    !string.IsNullOrEmpty(_formData.DefaultBuyerAddr))
                {
                    for (int i = 0; i < buyerAddrCityPicker.Items.Count; i++)
                    {
                        if (buyerAddrCityPicker.Items[i].ToString() == _formData.DefaultBuyerAddrCity)
                        {
                            buyerAddrCityPicker.SelectedIndex = i;
                            // Called directly so the area loop below searches this city's areas.
                            SetBuyerAddrCityAreaPickerItem(buyerAddrCityPicker.SelectedItem.ToString());
                            break;
                        }
                    }

                    for (int i = 0; i < buyerAddrCityAreaPicker.Items.Count; i++)
                    {
                        if (buyerAddrCityAreaPicker.Items[i].ToString() == _formData.DefaultBuyerAddrCityArea)
                        {
                            buyerAddrCityAreaPicker.SelectedIndex = i;
                            break;
                        }
                    }

                    // Written after the area selection so the area handler, which rewrites the
                    // editor to city plus area, cannot replace the stored address.
                    buyerAddrEditor.Text = _formData.DefaultBuyerAddr;
                }

                invoiceKindPicker.Items.Add("二聯式");
                invoiceKindPicker.Items.Add("三聯式");
                invoiceKindPicker.SelectedIndex = 0;

                #endregion
            }
            catch (Exception ex)
            {
                // The exception is dropped; any failure while loading ends on the error page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                // Runs on every path, including the early returns that navigate away, so the
                // progress control is hidden each time.
                procUserCtrl.IsVisible = false;
            }
        }

        private void BuyerAddrCityPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refills the areas for the newly chosen city and selects the first one.
            SetBuyerAddrCityAreaPickerItem(buyerAddrCityPicker.SelectedItem.ToString());
        }

        private void BuyerAddrCityAreaPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The guard skips calls made while the list is empty or nothing is selected, such as
            // during a refill. With city "A" and area "B", the editor becomes "AB".
            if (buyerAddrCityAreaPicker.Items.Count > 0 && buyerAddrCityAreaPicker.SelectedIndex >= 0)
            {
                buyerAddrEditor.Text = buyerAddrCityPicker.SelectedItem.ToString() + buyerAddrCityAreaPicker.SelectedItem.ToString();
            }
        }

        private void SetBuyerAddrCityAreaPickerItem(string city)
        {
            // Areas are listed in zipList order. A city with no entries leaves the picker empty
            // and unselected.
            buyerAddrCityAreaPicker.Items.Clear();
            var query = from x in ZipHelper.zipList
                        where x.City == city
                        select x;
            foreach (var item in query)
            {
                buyerAddrCityAreaPicker.Items.Add(item.AreaName);
            }
            buyerAddrCityAreaPicker.SelectedIndex = 0;
        }

        private void InvoiceKindPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only "二聯式" hides the title and VAT-number fields; any other kind shows them.
            if (invoiceKindPicker.SelectedItem.ToString() == "二聯式")
            {
                invoiceTitleLabel.IsVisible = false;
                invoiceTitleEntry.IsVisible = false;
                invoiceVatNumberLabel.IsVisible = false;
                invoiceVatNumberEntry.IsVisible = false;
            }
            else
            {
                invoiceTitleLabel.IsVisible = true;
                invoiceTitleEntry.IsVisible = true;
                invoiceVatNumberLabel.IsVisible = true;
                invoiceVatNumberEntry.IsVisible = true;
            }
        }

        private async void OnSubmitClicked(object sender, EventArgs e)
        {
            try
            {
                #region 顯現圈圈
                procUserCtrl.IsVisible = true;
                #endregion

                #region 讀取輸入值
                int auctionId = _auction.AuctionID;

                // First throws when no method carries the selected name, and the exception lands
                // in the catch.
                var selected_paymentMethod = _formData.AvailablePaymentMethods.First
                    (p => p.PaymentMethodName == paymentMethodPicker.SelectedItem.ToString());
                string paymentMethod = selected_paymentMethod.PaymentMethod;

                // Text is null on an Entry never typed into and never filled with a default; it is
                // sent as "", so the server answers with that field's message.
                string buyerName = buyerNameEntry.Text?.Trim() ?? "";
                string buyerSex = buyerSexPicker.SelectedItem.ToString() == "先生" ? "M" : "F";

                string buyerPhone = buyerPhoneEntry.Text?.Trim() ?? "";
                string buyerEMail = buyerEMailEntry.Text?.Trim() ?? "";

                // The zip code is the ZipID of the first zipList entry matching both the selected
                // city and area.
                int? buyerAddrZipCode = ZipHelper.zipList.First<Models.Zip>
                    (z => z.City == buyerAddrCityPicker.SelectedItem.ToString() && z.AreaName == buyerAddrCityAreaPicker.SelectedItem.ToString()).ZipID;
                string buyerAddr = buyerAddrEditor.Text.Trim();

                // "二聯式" is sent as invoice kind 2 and anything else as 3. For kind 2, the title
                // and VAT number are sent empty even if the user typed them.
                int invoiceKind = invoiceKindPicker.SelectedItem.ToString() == "二聯式" ? 2 : 3;
                string invoiceTitle = invoiceKind == 3 ? invoiceTitleEntry.Text?.Trim() ?? "" : "";
                string invoiceVatNumber = invoiceKind == 3 ? invoiceVatNumberEntry.Text?.Trim() ?? "" : "";

                // Checks run in this order: e-mail, address prefix, then address body. Each
                // failure shows its message and returns before any request is made.
                if (RegexUtilities.IsValidEmail(buyerEMail) == false)
                {
                    await DisplayAlert("請輸入正確的購買人 EMail！", "", "OK");
                    return;
                }

                string addrCityAreaName = buyerAddrCityPicker.SelectedItem.ToString() + buyerAddrCityAreaPicker.SelectedItem.ToString();
                // The address must begin with the exact selected city and area, compared
                // ordinally. With city "A" and area "B", "AB road 5" passes while "XB road 5"
                // fails.
                if (!buyerAddr.StartsWith(addrCityAreaName, StringComparison.Ordinal))
                {
                    await DisplayAlert("完整聯絡地址的縣市行政區應與選取的相同！", "", "OK");
                    return;
                }

                // An address equal to the prefix alone, such as "AB", has no street part and is
                // rejected.
                if (buyerAddr == addrCityAreaName)
                {
                    await DisplayAlert("請輸入完整聯絡地址！", "", "OK");
                    return;
                }
                #endregion

                TsAddBidMemberOrderApiResponse response = await ApiService.AddTsAddBidMemberOrder(auctionId, paymentMethod,
                    buyerName, buyerSex, buyerEMail, buyerPhone, "", buyerAddrZipCode, buyerAddr,
                    invoiceKind, invoiceTitle, invoiceVatNumber);

                if (response.Result == false) // API 執行有問題
                {
                    // The form keeps its inputs, so the user can correct them and submit again.
                    await DisplayAlert(response.CustErrMsg, "", "OK");
                    return;
                }

                // A payment code of "Credit Card" opens AuctionPage on the credit-card
                // authorisation action, and any other code opens the order detail. Both carry the
                // new encrypted order ID.
                App.NavigateRootPage(new AuctionPage(this._which, _auction, response.NewEncryptedOrderID,
                    paymentMethod == "Credit Card" ? AuctionPage.BrowserAction.CreditCardAuth :
                                                  AuctionPage.BrowserAction.OrderDetail,
                    TitleLeftIconEnum.BackIcon),
                    true);
            }
            catch (Exception ex)
            {
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        private async void OnCancelClicked(object sender, EventArgs e)
        {
            // Cancel and the title back icon both pop this page.
            await Navigation.PopAsync();
        }

        #region TitleLeft
        private async void OnBackTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        #endregion

        protected override bool OnBackButtonPressed()
        {
            // The hardware back press is delegated to App.NavigatePopPage, whose result tells the
            // platform whether the press was handled.
            return App.NavigatePopPage();
        }
    }
}
