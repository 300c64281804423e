using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using AndroidHost;
using TalkApp2BothNew.Pages;
using Xunit;

namespace TalkApp2BothNew.Tests
{
    /// <summary>Sign-in on the member site, sign-out, e-mail sign-in, registration, forgotten
    /// password and Facebook sign-in (J26-J31, the member half of J4) against stubs/Server.</summary>
    public class AccountTests : WithServer
    {
        const string Ming = "ming@mail.example", MingID = "M7X2K9";

        [Fact]
        public void MenuLoginRowSignsInOnMemberSiteAndShowsMembersBadges()
        {
            var phone = TestPhone.Started();
            // A guest menu shows no count after 線上客服, so the match below proves the badge appears
            // only after sign-in.
            Assert.DoesNotMatch(@"線上客服 \d", phone.Tap("{f0c9}"));

            string screen = phone.Tap("會員登入");
            Assert.IsType<LoginWebPage>(phone.CurrentPage);
            Assert.Matches(@"web \S+/Member/Login\.aspx\?AppLoginID=\w+ 200 會員登入", screen);

            phone.Do($"web /Member/Login.aspx?EMail={Ming}&Password=ming1234");
            Assert.IsType<MainPage>(phone.CurrentPage);
            Assert.Equal(MingID, App.Member?.MemberID);
            screen = phone.Tap("{f0c9}");
            Assert.Contains("會員登出", screen);
            Assert.DoesNotContain("會員登入", screen);
            Assert.Matches(@"訂閱文章 [1-9]", screen);
            Assert.Matches(@"線上客服 [1-9]", screen);
        }

        [Fact]
        public void WrongPasswordOnSiteShowsFormAgainAndAppStays()
        {
            var phone = TestPhone.Started();
            phone.Tap("{f0c9}");
            phone.Tap("會員登入");

            string screen = phone.Do($"web /Member/Login.aspx?EMail={Ming}&Password=wrong99");

            Assert.IsType<LoginWebPage>(phone.CurrentPage);
            Assert.Matches(@"web \S+/Member/Login\.aspx\?EMail=\S+ 200 會員登入", screen);
            Assert.Null(App.Member);
            // A refused password must leave every app login on the server without a member.
            Assert.All(State.WebLogins.Values, t => Assert.Equal("", t.MemberID));
        }

        [Fact]
        public void MemberIsKeptInMemberDatAcrossRestartsUntilLogoutRow()
        {
            // The same home is reused for every start, so the Member.dat written by the first
            // start is what the second start reads and what the third must no longer find.
            string home = TestPhone.NewHome(), memberDat = Path.Combine(home, "Documents", "Member.dat");
            SignInOnSite(TestPhone.Started(home), Ming, "ming1234");
            Assert.Contains(MingID, File.ReadAllText(memberDat));

            var phone = TestPhone.Started(home);
            Assert.Equal(MingID, App.Member?.MemberID);
            phone.Tap("{f0c9}");
            string screen = phone.Tap("會員登出");
            Assert.Contains("alert 您已登出會員", screen);

            // Member.dat and the server devices are checked only after the alert is dismissed.
            phone.Do("alert 我知道了");
            Assert.IsType<MainPage>(phone.CurrentPage);
            Assert.False(File.Exists(memberDat));
            // Sign-out clears the member on every device record on the server, not only on the
            // current one.
            Assert.All(State.Devices.Values, d => Assert.Equal("", d.MemberID));
            Assert.Contains("會員登入", phone.Tap("{f0c9}"));

            TestPhone.Started(home);
            Assert.Null(App.Member);
        }

        [Fact]
        public void LoginPageSignsInWithEMail()
        {
            var phone = TestPhone.Started();
            LoginPageAsRoot(phone);

            TypeEMailAndPassword(phone, Ming, "ming1234");
            phone.Tap("button 登入");

            Assert.IsType<MainPage>(phone.CurrentPage);
            Assert.Equal(MingID, App.Member?.MemberID);
            Assert.Contains(State.Devices.Values, d => d.MemberID == MingID);
        }

        [Fact]
        public void LoginPageChecksEMailAndPasswordAndShowsRefusal()
        {
            var phone = TestPhone.Started();
            LoginPageAsRoot(phone);

            // The three tries fail at different stages: an e-mail without '@', then a password
            // with a space, then a well-formed but wrong password that the server refuses. Each
            // alert must be dismissed before typing again.
            TypeEMailAndPassword(phone, "ming.mail.example", "ming1234");
            Assert.Contains("alert 登入信箱未輸入或格式錯誤", phone.Tap("button 登入"));
            phone.Do("alert 我知道了");
            TypeEMailAndPassword(phone, Ming, "Ming 1234");
            Assert.Contains("alert 登入密碼未輸入或格式錯誤", phone.Tap("button 登入"));
            phone.Do("alert 我知道了");
            TypeEMailAndPassword(phone, Ming, "ming4321");
            Assert.Contains("alert 登入失敗 / 密碼錯誤，請重新輸入。", phone.Tap("button 登入"));
            phone.Do("alert 我知道了");

            Assert.IsType<LoginPage>(phone.CurrentPage);
            Assert.Null(App.Member);
        }

        [Fact]
        public void RegistrationSignsInAndNewAccountThenSignsInOnSite()
        {
            var phone = TestPhone.Started();
            LoginPageAsRoot(phone);
            phone.Tap("註冊 (tap)");
            Assert.IsType<RegistrationPage>(phone.CurrentPage);

            FillRegistration(phone, "林小華", "hua@mail.example", "hua12345", "hua12345", "0911222333");
            Assert.Contains("alert 註冊成功", phone.Tap("button 註冊"));
            phone.Do("alert 我知道了");

            Assert.IsType<MainPage>(phone.CurrentPage);
            var member = State.FindMemberByEMail("hua@mail.example");
            Assert.Equal(("林小華", "hua12345", "0911222333"), (member.Name, member.Password, member.Phone));
            Assert.Equal(member.MemberID, App.Member?.MemberID);

            phone.Tap("{f0c9}");
            phone.Tap("會員登出");
            phone.Do("alert 我知道了");
            Assert.Null(App.Member);
            SignInOnSite(phone, "hua@mail.example", "hua12345");
            Assert.IsType<MainPage>(phone.CurrentPage);
            Assert.Equal(member.MemberID, App.Member?.MemberID);
        }

        [Fact]
        public void RegistrationChecksEachFieldAndUsedEMail()
        {
            var phone = TestPhone.Started();
            LoginPageAsRoot(phone);
            phone.Tap("註冊 (tap)");
            // The count is taken after the page opens, so a refused submission that still added a
            // member would make the final count differ.
            int members = State.Members.Count;

            // Each row spoils exactly one field of an otherwise valid set. The last row is valid
            // except that Ming's e-mail is already registered, so only the server can refuse it.
            foreach (var (fields, alert) in new[]
            {
                (new[] { "", "hua@mail.example", "hua12345", "hua12345", "" }, "姓名未輸入或過長"),
                (new[] { "林小華", "hua.mail.example", "hua12345", "hua12345", "" }, "EMail 未輸入或格式錯誤"),
                (new[] { "林小華", "hua@mail.example", "hua1", "hua1", "" }, "密碼未輸入或格式錯誤"),
                (new[] { "林小華", "hua@mail.example", "hua12345", "hua54321", "" }, "密碼與確認密碼不相同"),
                (new[] { "林小華", "hua@mail.example", "hua12345", "hua12345", new string('9', 21) }, "手機或聯絡電話過長"),
                (new[] { "林小華", Ming, "hua12345", "hua12345", "" }, "註冊失敗 / 此 EMail 已註冊"),
            })
            {
                // All five fields are retyped each round, so nothing from an earlier row carries
                // over.
                FillRegistration(phone, fields[0], fields[1], fields[2], fields[3], fields[4]);
                Assert.Contains("alert " + alert, phone.Tap("button 註冊"));
                phone.Do("alert 我知道了");
            }

            Assert.IsType<RegistrationPage>(phone.CurrentPage);
            Assert.Equal(members, State.Members.Count);
            Assert.Null(App.Member);
        }

        [Fact]
        public void ForgottenPasswordIsMailedAndPageReturnsToLoginPage()
        {
            var phone = TestPhone.Started();
            LoginPageAsRoot(phone);
            phone.Tap("忘記密碼？");
            Assert.IsType<ForgetPasswordPage>(phone.CurrentPage);

            // The entry is found by the start of the text the screen shows for it.
            Type(phone, "[信箱必須包含", Ming);
            Assert.Contains("alert 密碼已寄送", phone.Tap("button 寄送密碼"));
            phone.Do("alert 我知道了");

            Assert.IsType<LoginPage>(phone.CurrentPage);
            // Exactly one mail goes out, and its body carries the stored password.
            var mail = Assert.Single(State.SentMails);
            Assert.Equal(Ming, mail.To);
            Assert.Contains("ming1234", mail.Body);
        }

        [Fact]
        public void ForgottenPasswordRefusesBadAndUnknownEMail()
        {
            var phone = TestPhone.Started();
            LoginPageAsRoot(phone);
            phone.Tap("忘記密碼？");

            Assert.Contains("alert 註冊時使用的信箱未輸入或格式錯誤", phone.Tap("button 寄送密碼"));
            phone.Do("alert 我知道了");
            Type(phone, "[信箱必須包含", "nobody@mail.example");
            Assert.Contains("alert 發生錯誤 / 查無此 EMail 的會員資料。", phone.Tap("button 寄送密碼"));
            phone.Do("alert 我知道了");

            Assert.IsType<ForgetPasswordPage>(phone.CurrentPage);
            Assert.Empty(State.SentMails);
        }

        [Fact]
        public void FacebookSignInCreatesMemberFromDialogAndLandsOnMainPage()
        {
            var phone = TestPhone.Started();
            LoginPageAsRoot(phone);
            string screen = phone.Tap("Facebook 帳號登入");
            Assert.IsType<LoginFacebookPage>(phone.CurrentPage);
            // Group 1 is the oauth dialog URL the page loaded. Appending profile fields to it
            // plays the dialog's answer, and gender=male is expected to be stored as Sex "M".
            string dialog = Regex.Match(screen, @"web (\S+/dialog/oauth\?\S+) 200").Groups[1].Value;

            phone.Do($"web {dialog}&name=林大同&email=tung@mail.example&gender=male");

            Assert.IsType<MainPage>(phone.CurrentPage);
            var member = State.FindMemberByEMail("tung@mail.example");
            Assert.Equal(("林大同", "M"), (member.Name, member.Sex));
            Assert.NotNull(member.FacebookID);
            Assert.Equal(member.MemberID, App.Member?.MemberID);
        }

        [Fact]
        public void GuestOnSubscriptionsIsSentToSignInAndBackThere()
        {
            var phone = TestPhone.Started();
            phone.Tap("{f0c9}");
            phone.Tap("訂閱文章");
            Assert.IsType<LoginWebPage>(phone.CurrentPage);

            // After sign-in the app returns to the page that required it, not to the main page.
            phone.Do($"web /Member/Login.aspx?EMail={Ming}&Password=ming1234");

            Assert.IsType<ArticleSubscriptionsPage>(phone.CurrentPage);
            Assert.Equal(MingID, App.Member?.MemberID);
        }

        static void SignInOnSite(PhoneHost phone, string eMail, string password)
        {
            phone.Tap("{f0c9}");
            phone.Tap("會員登入");
            phone.Do($"web /Member/Login.aspx?EMail={eMail}&Password={password}");
        }

        /// <summary>LoginPage made root the way the app makes LoginWebPage root (nothing opens it).</summary>
        static void LoginPageAsRoot(PhoneHost phone)
        {
            // NavigateRootPage is private and static, so it is reached through reflection. If it
            // is renamed or its parameters change, GetMethod returns null and Invoke throws before
            // any test step runs.
            typeof(App).GetMethod("NavigateRootPage", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new LoginPage(), true });
            phone.Do("screen");
        }

        static void TypeEMailAndPassword(PhoneHost phone, string eMail, string password)
        {
            // The password entry sits two screen elements after the e-mail entry, so any element
            // added between them shifts this offset.
            int first = phone.Find("entry ");
            phone.Do($"type {first} {eMail}");
            phone.Do($"type {first + 2} {password}");
        }

        static void FillRegistration(PhoneHost phone, params string[] fields)
        {
            // The screen is refreshed first so Find returns an index on the registration page, not
            // on the page shown before it.
            phone.Do("screen");
            int first = phone.Find("entry ");
            // Entries come every second element, so five fields are typed at first, first+2,
            // first+4, first+6 and first+8.
            for (int i = 0; i < fields.Length; i++)
                phone.Do($"type {first + 2 * i} {fields[i]}");
        }

        static void Type(PhoneHost phone, string entry, string text) => phone.Do($"type {phone.Find("entry " + entry)} {text}");
    }
}
