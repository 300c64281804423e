/*
 * Collects a new member's registration details and submits them. When the page appears it fills
 * the city picker from ZipHelper.zipList, and picking a city refills the area picker with that
 * city's areas. The gender choice is kept only as the background colours of two box views, which
 * the submit handler reads back. On submit, the input is trimmed and checked in a fixed order, the
 * network is checked, and ApiService.Registration is called; on success the member is saved and
 * the root page is replaced.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalkApp2BothNew.Helpers;
using TalkApp2BothNew.Enums;
using TalkApp2BothNew.Interfaces;
using TalkApp2BothNew.Models;
using TalkApp2BothNew.Models.Api;
using TalkApp2BothNew.Services;
using Device = Xamarin.Forms.Device;

namespace TalkApp2BothNew.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        /// <summary>
        /// Page to return to after a successful registration; when null, the new root page is a
        /// MainPage.
        /// </summary>
        private ContentPage _backPage;
        /// <summary>
        /// The selected gender colours are compared by value in OnSubmitClicked, so changing them
        /// only changes the look, not the result.
        /// </summary>
        Color maleColor = Color.FromHex("#72b8eb");
        Color femaleColor = Color.FromHex("#ed6695");
        Color unselectedColor = Color.FromHex("#c0c0c0");

        public RegistrationPage(ContentPage backPage = null)
		{
			InitializeComponent ();
            _backPage = backPage;
        }

		protected override void OnAppearing()
		{
			try
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					DependencyService.Get<IStatusBarStyleManager>().SetStatusBarStyle(App.AppTheme.StatusBarBgColor.GetHexString(), App.AppTheme.StatusBarTextColor);
				}

                // Each city is added once, in the order it first appears in zipList, on the first
                // appearance only.
                var zipGrouped = ZipHelper.zipList.GroupBy(x => x.City)
                                                  .Select(x => new { CityName = x.Key }).ToList();
                // OnAppearing can run again when the page is shown again, so the list is filled
                // only while the picker is empty, which stops cities being added twice.
                if (CityPicker.Items.Count == 0)
                {
                    foreach (var city in zipGrouped)
                    {
                        CityPicker.Items.Add(city.CityName);
                    }
                }

            }
			catch (Exception ex)
			{
				App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), useNaviPage: false);
			}
			finally
			{
                // The busy indicator is hidden whether loading succeeds or fails.
                procUserCtrl.IsVisible = false;
            }
		}

        private void OnMaleTapped(object sender, EventArgs e)
        {
            MaleBoxView.BackgroundColor = maleColor;
            FemaleBoxView.BackgroundColor = unselectedColor;
        }

        private void OnFemaleTapped(object sender, EventArgs e)
        {
            MaleBoxView.BackgroundColor = unselectedColor;
            FemaleBoxView.BackgroundColor = femaleColor;
        }

        private void CityPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The area list is rebuilt on every city change, so an area from the earlier city
            // can't stay selected.
            var picker = (Picker)sender;
            CityAreaPicker.Items.Clear();
            foreach (var zip in ZipHelper.zipList.Where(x => x.City == picker.SelectedItem.ToString()))
            {
                CityAreaPicker.Items.Add(zip.AreaName);
            }
        }

        private async void OnSubmitClicked(object sender, EventArgs e)
        {
            try
            {
                procUserCtrl.IsVisible = true;

                #region 輸入格式檢查

                var name = NameEntry.Text != null ? NameEntry.Text.Trim() : "";
                // If neither box was tapped, the male box is not the male colour, so sex is "F".
                var sex = MaleBoxView.BackgroundColor == maleColor ? "M" : "F";
                var email = EMailEntry.Text != null ? EMailEntry.Text.Trim() : "";
                var password = PasswordEntry.Text != null ? PasswordEntry.Text.Trim() : "";
                var checkPassword = CheckPasswordEntry.Text != null ? CheckPasswordEntry.Text.Trim() : "";
                var phone = PhoneEntry.Text != null ? PhoneEntry.Text.Trim() : "";
                // The zip stays 0 unless both a city and an area are picked.
                var zip = 0;
                var contactAddr = AddrEntry.Text != null ? AddrEntry.Text.Trim() : "";
                if (CityPicker.SelectedIndex >= 0 && CityAreaPicker.SelectedIndex >= 0)
                {
                    // First throws if no entry matches both names, and the catch below then shows
                    // the system error page.
                    var findZipModel = ZipHelper.zipList.First(z => z.City == CityPicker.SelectedItem.ToString() && z.AreaName == CityAreaPicker.SelectedItem.ToString());
                    zip = findZipModel.ZipID;

                    var cityAreaPickerStr = CityPicker.SelectedItem.ToString() + CityAreaPicker.SelectedItem.ToString();
                    // The city and area names are put before the address only if that text isn't
                    // already in it. For example, city "A", area "B" and address "12 Road" become
                    // "AB12 Road".
                    if (contactAddr.IndexOf(cityAreaPickerStr) < 0)
                    {
                        contactAddr = cityAreaPickerStr + contactAddr;
                    }
                }

                // The checks stop at the first failure, in this order: name, email, password,
                // password match, phone, address. Returning inside try still runs the finally, so
                // the busy indicator is hidden again.
                if (name == "" || name.Length > 50)
                {
                    ErrorLabel.Text = "姓名未輸入或過長";
                    await DisplayAlert("姓名未輸入或過長", "請輸入姓名並不能超過 50 個字。", "我知道了");
                    return;
                }
                if (email == "" || email.Length > 80 || !ValidHelper.IsValidEmail(email))
                {
                    ErrorLabel.Text = "EMail 未輸入或格式錯誤";
                    await DisplayAlert("EMail 未輸入或格式錯誤", "EMail 必須包含 @ ，另外不能超過 80 個字。", "我知道了");
                    return;
                }
                if (password == "" || !ValidHelper.IsValidPassword(password))
                {
                    ErrorLabel.Text = "密碼未輸入或格式錯誤";
                    await DisplayAlert("密碼未輸入或格式錯誤", "小寫英文、數字組合，並 6 ~ 15 碼", "我知道了");
                    return;
                }
                if (password != checkPassword)
                {
                    ErrorLabel.Text = "密碼與確認密碼不相同";
                    await DisplayAlert("密碼與確認密碼不相同", "", "我知道了");
                    return;
                }
                // The phone number is optional: an empty value passes, and only its length is
                // checked.
                if (phone.Length > 20)
                {
                    ErrorLabel.Text = "手機或聯絡電話過長";
                    await DisplayAlert("手機或聯絡電話過長", "手機或聯絡電話不能超過 20 個字。", "我知道了");
                    return;
                }
                // The length is checked after the city and area prefix is added, so the prefix
                // counts toward the 150-character limit.
                if (contactAddr.Length > 150)
                {
                    ErrorLabel.Text = "地址過長";
                    await DisplayAlert("地址過長", "地址不能超過 150 個字。", "我知道了");
                    return;
                }

                #endregion

                #region 前端網路檢查

                if (!App.CheckNetworkAccess())
                {
                    App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.NetworkNotConnected), useNaviPage: false);
                    return;
                }

                #endregion

                RegistrationApiResponse response = await ApiService.Registration(name, sex, email, password, phone, zip, contactAddr);
                // On failure the server's message is shown and the user stays on the form to
                // retry.
                if (!response.Result)
                {
                    await DisplayAlert("註冊失敗", response.CustErrMsg, "我知道了");
                    return;
                }

                // The member is saved before RefreshMemberInfo is called, so the refresh sees the
                // new account.
                App.SaveMember(response.Member);
                App.RefreshMemberInfo();

                await DisplayAlert("註冊成功", "", "我知道了");
                if (_backPage != null)
                {
                    App.NavigateRootPage(_backPage);
                }
                else
                {
                    App.NavigateRootPage(new MainPage());
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed API call, replaces the root page with the
                // error page without a navigation page.
                App.NavigateRootPage(new ErrorPage(ErrorPageKindEnum.SystemExecption), useNaviPage: false);
            }
            finally
            {
                procUserCtrl.IsVisible = false;
            }
        }

        private async void OnBackTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // The result of App.NavigatePopPage is returned as-is, so that method decides whether
            // the hardware back press counts as handled.
            return App.NavigatePopPage();
        }
    }
}
