// Stands in for Android's WebView behind a Forms WebView: loads the page over HTTP with the view's
// cookies (kept in the phone's cookie store), follows redirects, raises Navigating/Navigated, keeps
// the URL, HTTP status, title and history; scripts are reported and answered null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AndroidStandIn
{
    public class WebViewStandIn
    {
        static CookieContainer _jar;
        static HttpClient _client;

        readonly WebView _view;
        readonly List<string> _history = new List<string>();

        internal WebViewStandIn(WebView view)
        {
            _view = view;
            var controller = (IWebViewController)view;
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    LoadSource();
            };
            controller.EvaluateJavaScriptRequested += script =>
            {
                // Scripts are not run: every evaluation gives null, while Android's WebView runs
                // the script in the page and returns its result as a string.
                AndroidSystem.Report("script " + script);
                return Task.FromResult<string>(null);
            };
            controller.EvalRequested += (s, e) => AndroidSystem.Report("script " + e.Script);
            controller.GoBackRequested += (s, e) =>
            {
                if (_history.Count > 1)
                {
                    _history.RemoveAt(_history.Count - 1);
                    Load(_history.Last(), WebNavigationEvent.Back);
                }
            };
            controller.ReloadRequested += (s, e) =>
            {
                if (Url != null)
                    Load(Url, WebNavigationEvent.Refresh);
            };
            LoadSource();
        }

        public string Url { get; private set; }
        public int Status { get; private set; }
        public string Title { get; private set; }

        /// <summary>A new phone's empty cookie store (AndroidSystem.Reset).</summary>
        internal static void ClearCookies()
        {
            _jar = new CookieContainer();
            _client = new HttpClient(new HttpClientHandler { CookieContainer = _jar, AllowAutoRedirect = false });
        }

        /// <summary>The person follows a link, absolute or relative to the current page.</summary>
        public void Follow(string url) => Load(Url == null ? url : new Uri(new Uri(Url), url).ToString(), WebNavigationEvent.NewPage);

        /// <summary>The load starts on the main loop once the app's current work is done, so cookies
        /// set right after the source are sent too.</summary>
        void LoadSource()
        {
            if (_view.Source is UrlWebViewSource source && !string.IsNullOrEmpty(source.Url))
                MainLoop.Current.Post(_ => Load(source.Url, WebNavigationEvent.NewPage), null);
        }

        async void Load(string url, WebNavigationEvent how)
        {
            var controller = (IWebViewController)_view;
            for (int hop = 0; hop < 10; hop++)
            {
                var navigating = new WebNavigatingEventArgs(how, new UrlWebViewSource { Url = url }, url);
                controller.SendNavigating(navigating);
                if (navigating.Cancel)
                    return;
                HttpResponseMessage response;
                string html;
                try
                {
                    var uri = new Uri(url);
                    if (_view.Cookies != null)
                        _jar.Add(_view.Cookies.GetCookies(uri));
                    response = await _client.GetAsync(uri);
                    // Only the document itself is fetched; Android's WebView would also load the
                    // page's images, styles and scripts and run them.
                    html = await response.Content.ReadAsStringAsync();
                }
                catch (Exception)
                {
                    Loaded(url, 0, "", how, WebNavigationResult.Failure);
                    return;
                }
                int status = (int)response.StatusCode;
                if (status >= 300 && status < 400 && response.Headers.Location != null)
                {
                    url = new Uri(new Uri(url), response.Headers.Location).ToString();
                    how = WebNavigationEvent.NewPage;
                    continue;
                }
                var title = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                Loaded(url, status, title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : "", how, WebNavigationResult.Success);
                return;
            }
        }

        void Loaded(string url, int status, string title, WebNavigationEvent how, WebNavigationResult result)
        {
            Url = url;
            Status = status;
            Title = title;
            if (how != WebNavigationEvent.Back)
                _history.Add(url);
            var controller = (IWebViewController)_view;
            controller.CanGoBack = _history.Count > 1;
            controller.SendNavigated(new WebNavigatedEventArgs(how, new UrlWebViewSource { Url = url }, url, result));
        }
    }
}
