// Stands in for the phone: it gives the app a data folder, starts the launcher activity, hands
// Firebase's token and messages to the app's services, takes a person's touches as commands and
// prints the screen as text once the app is idle.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using AndroidStandIn;
using CarouselView.FormsPlugin.Abstractions;
using DevicePlugins;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    /// <summary>The phone, driven in-process by Program and by the tests:
    /// <c>var phone = new PhoneHost(home); phone.Start(); phone.Do("tap " + phone.Find("回首頁"));</c>
    /// Each Start is a fresh start of the app on this thread, which becomes the main thread.</summary>
    public sealed class PhoneHost
    {
        static bool _appRan;

        readonly string _home;
        readonly List<(string line, object target)> _items = new List<(string, object)>();
        readonly Dictionary<CarouselViewControl, (object item, View view)> _carouselViews = new Dictionary<CarouselViewControl, (object, View)>();
        readonly HashSet<object> _appeared = new HashSet<object>(ReferenceEqualityComparer.Instance);
        Assembly _app;
        int _eventsShown;
        string _browser;

        /// <param name="home">The phone's home folder; the app's files go to its Documents folder.</param>
        public PhoneHost(string home)
        {
            _home = Path.GetFullPath(home);
        }

        public Application App => Application.Current;

        /// <summary>The page on top (inside a NavigationPage, its current page).</summary>
        public Page CurrentPage => Application.Current?.MainPage is NavigationPage nav ? nav.CurrentPage : Application.Current?.MainPage;

        /// <summary>Everything the phone logged since it started: "activity X [extras]", "page Y", "script S", ...</summary>
        public IReadOnlyList<string> History => AndroidSystem.Events;

        public IReadOnlyList<Notification> Notifications => AndroidSystem.Notifications.Posted;

        public IReadOnlyList<object> Dialogs => FormsPlatform.Dialogs;

        /// <summary>The window of the activity Forms runs in.</summary>
        public Android.Views.Window Window => (Forms.Context as Activity)?.Window;

        /// <summary>Starts the phone and the app's launcher activity, and hands Firebase's token to
        /// the app, as on a first start; returns what the screen shows then.</summary>
        public string Start()
        {
            Directory.CreateDirectory(Path.Combine(_home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", _home);
            HttpTracker.Install();
            AndroidSystem.Reset();
            Phone.Offline = false;
            Phone.GalleryPhotoPath = null;
            Phone.BrowserOpened = uri => AndroidSystem.Report("browser " + uri);
            Application.Current = null;
            MainLoop.Start();
            _app = Assembly.Load("TalkApp2BothNewDroid");
            if (_appRan)
                FreshProcess();
            _appRan = true;
            var launcher = _app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => AndroidSystem.StartActivity(new Intent(null, launcher)));
            Run(() => Service<Firebase.Iid.FirebaseInstanceIdService>().OnTokenRefresh());
            return Output();
        }

        /// <summary>Runs one command (see Program) and returns what happened and the screen.</summary>
        public string Do(string command)
        {
            string[] parts = command.Trim().Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            string answer;
            try
            {
                answer = Command(parts[0], arg);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is JsonException)
            {
                answer = "bad command: " + ex.Message;
            }
            return (answer == null ? "" : answer + "\n") + Output();
        }

        /// <summary>The number the screen gives the first element whose line contains the text; 0 when none.</summary>
        public int Find(string text)
        {
            if (_items.Count == 0)
                Screen();
            int index = _items.FindIndex(i => i.line.Contains(text));
            return index + 1;
        }

        /// <summary>Checks the command and its element, then runs it on the main thread.</summary>
        string Command(string name, string arg)
        {
            string[] args = arg.Split(' ', 2);
            switch (name)
            {
                case "tap":
                    return Run(Touch(Item(arg)));
                case "type":
                    var field = Item(args[0]) as InputView ?? throw new ArgumentException("not a text field");
                    var property = field is Editor ? Editor.TextProperty : Entry.TextProperty;
                    return Run(() => ((IElementController)field).SetValueFromRenderer(property, args.Length > 1 ? args[1] : ""));
                case "pick":
                    var picker = Item(args[0]) as Picker ?? throw new ArgumentException("not a picker");
                    int index = int.Parse(args.Length > 1 ? args[1] : "");
                    return Run(() => picker.SelectedIndex = index);
                case "toggle":
                    var toggle = Item(arg) as Switch ?? throw new ArgumentException("not a switch");
                    return Run(() => toggle.IsToggled = !toggle.IsToggled);
                case "scroll":
                    var scroll = Scrollable(CurrentPage) ?? throw new ArgumentException("nothing to scroll");
                    return Run(() => ToEnd(scroll));
                case "back":
                    return Run(() => Application.Current.MainPage.SendBackButtonPressed() ? null : "back: not handled, the app would close");
                case "alert":
                    return Run(Answer(arg));
                case "web":
                    var browser = _items.Select(i => i.target).OfType<WebViewStandIn>().FirstOrDefault() ?? throw new ArgumentException("no web view on the screen");
                    return Run(() => browser.Follow(arg));
                case "push":
                    var message = new Firebase.Messaging.RemoteMessage(JsonConvert.DeserializeObject<Dictionary<string, string>>(arg));
                    return Run(() => Service<Firebase.Messaging.FirebaseMessagingService>().OnMessageReceived(message));
                case "open":
                    int number = int.Parse(arg);
                    var notification = number >= 1 && number <= Notifications.Count ? Notifications[number - 1] : throw new ArgumentException("no notification " + arg);
                    return Run(() => AndroidSystem.Notifications.Tap(notification));
                case "notifications":
                    return Notifications.Count == 0 ? "no notifications" : null;
                case "offline":
                case "online":
                    Phone.Offline = name == "offline";
                    return null;
                case "photo":
                    Phone.GalleryPhotoPath = Path.GetFullPath(arg);
                    return null;
                case "pause":
                    return Run(() => Application.Current.SendSleep());
                case "resume":
                    return Run(() => Application.Current.SendResume());
                case "screen":
                    return Run(() => { });
                default:
                    return "unknown command: " + name;
            }
        }

        /// <summary>The first visible scroll view on the page.</summary>
        static ScrollView Scrollable(Element element) => element is VisualElement v && !v.IsVisible ? null : element as ScrollView
            ?? ((IElementController)element).LogicalChildren.Select(Scrollable).FirstOrDefault(s => s != null);

        /// <summary>A swipe to the end: the page laid out on the screen, the view scrolled to its content's end
        /// (from just above it when it is there already, as a person pulls back to swipe again).</summary>
        void ToEnd(ScrollView scroll)
        {
            var size = Device.Info.ScaledScreenSize;
            CurrentPage.Layout(new Rectangle(0, 0, size.Width, size.Height));
            double end = Math.Max(0, scroll.ContentSize.Height - scroll.Height);
            if (scroll.ScrollY == end && end > 0)
                ((IScrollViewController)scroll).SetScrolledPosition(0, end - 1);
            ((IScrollViewController)scroll).SetScrolledPosition(0, end);
        }

        object Item(string number)
        {
            int n = int.Parse(number);
            if (n < 1 || n > _items.Count)
                throw new ArgumentException("no element " + number);
            return _items[n - 1].target;
        }

        T Service<T>() => (T)Activator.CreateInstance(_app.GetTypes().First(t => typeof(T).IsAssignableFrom(t)));

        string Run(Action action) => Run(() => { action(); return null; });

        /// <summary>Runs the step on the main thread, then lets the app finish what it started.</summary>
        string Run(Func<string> step)
        {
            string answer = null;
            try
            {
                answer = step();
            }
            catch (Exception ex)
            {
                AndroidSystem.Report($"crash {ex.GetType().Name}: {ex.Message}");
            }
            UntilIdle();
            return answer;
        }

        /// <summary>Idle: no network call pending, no timer due within 2 s, no animation running, and the main loop quiet for 150 ms (30 s at most).</summary>
        static void UntilIdle()
        {
            var loop = MainLoop.Current;
            var all = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (all.ElapsedMilliseconds < 30000)
            {
                if (loop.RunPending() || HttpTracker.Pending > 0 || loop.TimersDueSoon > 0 || MainLoop.Animating)
                {
                    quiet.Restart();
                    loop.WaitForWork(5);
                }
                else if (quiet.ElapsedMilliseconds >= 150)
                {
                    return;
                }
                else
                {
                    loop.WaitForWork(10);
                }
            }
        }

        /// <summary>A touch on the element: a button's click, a row's tap, a carousel's move, or the
        /// tap recognizers of the element or of its nearest ancestor that has some.</summary>
        static Action Touch(object target)
        {
            switch (target)
            {
                case Button button:
                    return ((IButtonController)button).SendClicked;
                case (ListView list, int row):
                    return () => ((IListViewController)list).NotifyRowTapped(row, list.TemplatedItems[row]);
                case (CarouselViewControl carousel, int step):
                    int count = carousel.ItemsSource.Cast<object>().Count();
                    return () => carousel.Position = (carousel.Position + step + count) % count;
            }
            for (var element = target as Element; element != null; element = element.Parent)
            {
                var taps = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps?.Count > 0)
                    return () => taps.ForEach(t => t.SendTapped((View)element));
            }
            throw new ArgumentException("nothing to tap there");
        }

        static Action Answer(string button)
        {
            var dialog = FormsPlatform.Dialogs.LastOrDefault() ?? throw new ArgumentException("no alert open");
            if (dialog is AlertArguments alert && (button == alert.Accept || button == alert.Cancel))
                return () => { FormsPlatform.Dialogs.Remove(dialog); alert.SetResult(button == alert.Accept); };
            if (dialog is ActionSheetArguments sheet && (button == sheet.Cancel || button == sheet.Destruction || sheet.Buttons.Contains(button)))
                return () => { FormsPlatform.Dialogs.Remove(dialog); sheet.SetResult(button); };
            throw new ArgumentException("no button " + button);
        }

        /// <summary>A restart of the app's process: App's static state goes back to its defaults
        /// and the values App gives it (.NET runs a static constructor only once).</summary>
        void FreshProcess()
        {
            foreach (var field in typeof(TalkApp2BothNew.App).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            TalkApp2BothNew.App.MemberInfo = new TalkApp2BothNew.Models.MemberInfo();
            TalkApp2BothNew.App.AppSetting = new TalkApp2BothNew.Models.AppSetting(true, true);
            TalkApp2BothNew.App.AppTheme = new TalkApp2BothNew.Models.AppTheme();
        }

        /// <summary>The events since the last output, then the screen.</summary>
        string Output()
        {
            var text = new StringBuilder();
            var events = AndroidSystem.Events;
            for (; _eventsShown < events.Count; _eventsShown++)
            {
                text.Append("* ").AppendLine(events[_eventsShown]);
                if (events[_eventsShown].StartsWith("browser "))
                    _browser = events[_eventsShown].Substring(8);
            }
            return text.Append(Screen()).ToString();
        }

        /// <summary>The screen: the page, status bar and dialogs, then the visible elements numbered
        /// one a line, then the notifications and the browser.</summary>
        public string Screen()
        {
            _items.Clear();
            var text = new StringBuilder();
            var main = Application.Current?.MainPage;
            var page = CurrentPage;
            if (page == null)
                return "(no app on screen)\n";
            text.AppendLine($"page {page.GetType().Name} depth {(main is NavigationPage nav ? nav.StackDepth : 0)}{(page.IsBusy ? " busy" : "")}");
            var window = Window;
            if (window != null && window.StatusBarColorShown)
                text.AppendLine($"status bar {window.StatusBarColor}{(window.LightStatusBar ? " light" : " dark")}");
            foreach (var dialog in FormsPlatform.Dialogs)
            {
                if (dialog is AlertArguments alert)
                    text.AppendLine($"alert {alert.Title} / {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")));
                else if (dialog is ActionSheetArguments sheet)
                    text.AppendLine($"sheet {sheet.Title} " + string.Join(" ", sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null).Select(b => "[" + b + "]")));
            }
            Walk(page);
            for (int i = 0; i < _items.Count; i++)
                text.AppendLine($"{i + 1} {_items[i].line}");
            int n = 0;
            foreach (var notification in Notifications)
                text.AppendLine($"notification {++n}: {notification.Title} / {notification.Text}");
            if (_browser != null)
                text.AppendLine("browser " + _browser);
            return text.ToString();
        }

        void Add(string line, object target) => _items.Add((Plain(line).TrimEnd(), target));

        /// <summary>Icon-font glyphs (private use characters) are shown as their code, e.g. {f06a}.</summary>
        static string Plain(string line) => string.Concat(line.Select(c => c >= '\uE000' && c <= '\uF8FF' ? "{" + ((int)c).ToString("x") + "}" : c == '\n' || c == '\r' ? " " : c.ToString()));

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        void Walk(Element element)
        {
            if (element is VisualElement visual && (!visual.IsVisible || Math.Abs(visual.TranslationX) >= Device.Info.ScaledScreenSize.Width))
                return;
            string tap = element is View v && Tappable(v) ? " (tap)" : "";
            switch (element)
            {
                case Label label:
                    string labelText = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(labelText))
                        Add("label " + labelText + tap, label);
                    return;
                case Button button:
                    Add("button " + button.Text + (button.IsEnabled ? "" : " (disabled)"), button);
                    return;
                case Entry entry:
                    Add("entry " + (string.IsNullOrEmpty(entry.Text) ? "[" + entry.Placeholder + "]" : entry.Text), entry);
                    return;
                case Editor editor:
                    Add("editor " + (string.IsNullOrEmpty(editor.Text) ? "[" + editor.Placeholder + "]" : editor.Text), editor);
                    return;
                case Picker picker:
                    Add($"picker {picker.Title}: {string.Join(" | ", picker.Items)} (selected: {picker.SelectedItem ?? "none"})", picker);
                    return;
                case Switch toggle:
                    Add("switch " + (toggle.IsToggled ? "on" : "off"), toggle);
                    return;
                case Image image:
                    if (image.Source != null)
                        Add("image " + Source(image.Source) + tap, image);
                    return;
                case WebView web:
                    if (FormsPlatform.GetRenderer(web) is WebViewStandIn browser)
                        Add($"web {browser.Url} {browser.Status} {browser.Title}", browser);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add("activity indicator", indicator);
                    return;
                case ListView list:
                    WalkRows(list);
                    return;
                case CarouselViewControl carousel:
                    WalkCarousel(carousel);
                    return;
            }
            if (tap != "")
                Add("tap " + Summary(element), element);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child);
        }

        static string Source(ImageSource source) => source switch
        {
            UriImageSource uri => uri.Uri?.ToString(),
            FileImageSource file => file.File,
            _ => "(picture)"
        };

        /// <summary>The texts inside a tappable element, or its kind when it has none.</summary>
        static string Summary(Element element)
        {
            var texts = Texts(element).Take(3).ToList();
            return texts.Count > 0 ? string.Join(" ", texts) : element.GetType().Name;
        }

        /// <summary>The texts of the visible labels in an element, in order.</summary>
        static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return Enumerable.Empty<string>();
            if (element is Label label && !string.IsNullOrEmpty(label.Text))
                return new[] { label.Text };
            return ((IElementController)element).LogicalChildren.SelectMany(Texts);
        }

        void WalkRows(ListView list)
        {
            // Drawn from the rows the list holds when drawing starts: rows that a load started by an appearing
            // row adds at once (its answer already there) show on the next screen, as they would below it.
            int rows = list.TemplatedItems.Count;
            for (int row = 0; row < rows; row++)
            {
                var cell = list.TemplatedItems[row];
                // A recycling list makes new cells for its items, so an item appears once, not a cell.
                if (_appeared.Add(cell.BindingContext ?? cell))
                    ((IListViewController)list).SendCellAppearing(cell);
                var texts = cell is ViewCell viewCell ? Texts(viewCell.View)
                    : cell is TextCell textCell ? new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))
                    : Enumerable.Empty<string>();
                Add("row " + string.Join(" | ", texts), (list, row));
            }
        }

        /// <summary>The item at Position, drawn from the template; the arrows (or the carousel
        /// itself, as a swipe) move it.</summary>
        void WalkCarousel(CarouselViewControl carousel)
        {
            var items = carousel.ItemsSource?.Cast<object>().ToList();
            if (items == null || items.Count == 0 || carousel.ItemTemplate == null)
                return;
            int position = Math.Clamp(carousel.Position, 0, items.Count - 1);
            if (carousel.ShowArrows)
            {
                Add($"carousel < {position + 1}/{items.Count}", (carousel, -1));
                Add($"carousel > {position + 1}/{items.Count}", (carousel, 1));
            }
            else
            {
                Add($"carousel {position + 1}/{items.Count}", (carousel, 1));
            }
            if (!_carouselViews.TryGetValue(carousel, out var shown) || shown.item != items[position])
            {
                var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(items[position], carousel) : carousel.ItemTemplate;
                var content = template.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View;
                view.Parent = carousel;
                view.BindingContext = items[position];
                shown = (items[position], view);
                _carouselViews[carousel] = shown;
            }
            Walk(shown.view);
        }
    }
}
