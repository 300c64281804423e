// Stands in for Xamarin.Forms.Platform.Android: Forms.Init (installs the platform services and
// registers the app's renderers and dependencies), FormsAppCompatActivity (LoadApplication shows the
// app's pages as Android does), ExportRenderer, and the renderer bases the head derives from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of an element type; Forms.Init registers them.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        /// <summary>The activity Forms was initialised with.</summary>
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            MainLoop.OnThisThread();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo(activity.Resources.DisplayMetrics);
            // The idiom is always Phone here. Xamarin.Forms on Android chooses Tablet when the
            // device's smallest screen width is 600dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            Registrar.ExtraAssemblies = new[] { typeof(Xamarin.Forms.Xaml.Extensions).Assembly, activity.GetType().Assembly };
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>Inflates the tab bar and toolbar layouts; a missing one throws, as on Android.</summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Resources.PathOf(TabLayoutResource) == null || Resources.PathOf(ToolbarResource) == null)
            {
                throw new InvalidOperationException("Resources.NotFoundException: tab bar or toolbar layout");
            }
        }

        protected void LoadApplication(Application application) => FormsPlatform.Load(application);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    interface IRenderer
    {
        void SetElement(VisualElement element);
    }

    /// <summary>A renderer whose native control is created when it first gets an element.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IRenderer
        where TView : View where TNativeView : global::Android.Views.View, new()
    {
        protected ViewRenderer(Context context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        void IRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // Here the base creates the native control itself, using a parameterless constructor.
            // In Xamarin.Forms the ViewRenderer base leaves Control null, and EntryRenderer and
            // EditorRenderer create their EditText from the Context in their own OnElementChanged
            // and set it up from the element. In both cases Control is set once
            // base.OnElementChanged returns for a new element.
            if (e.NewElement != null && Control == null)
            {
                Control = new TNativeView();
            }
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>A scroll view: its one native child holds the content.</summary>
    public class ScrollViewRenderer : global::Android.Views.ViewGroup, IRenderer
    {
        public VisualElement Element { get; private set; }

        void IRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            if (ChildCount == 0 && element is ScrollView scroll && scroll.Content != null)
            {
                AddView(new global::Android.Views.View());
            }
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
        }
    }
}

namespace AndroidStandIn
{
    using Xamarin.Forms.Platform.Android;

    /// <summary>What Android's Forms platform does with the app's pages: shows them (platform
    /// enabled, renderers created, appearing/disappearing sent), and takes their alerts.</summary>
    public static class FormsPlatform
    {
        static readonly ConditionalWeakTable<Element, object> _attached = new ConditionalWeakTable<Element, object>();
        static object _subscriber;

        /// <summary>Open alerts (AlertArguments) and action sheets (ActionSheetArguments), oldest first.</summary>
        public static List<object> Dialogs { get; } = new List<object>();

        /// <summary>The renderer (or WebView stand-in) created for an element; null when none.</summary>
        public static object GetRenderer(Element element) => _attached.TryGetValue(element, out var r) ? r : null;

        internal static void Load(Application app)
        {
            if (_subscriber != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(_subscriber, "Xamarin.SendAlert");
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(_subscriber, "Xamarin.ShowActionSheet");
            }
            Dialogs.Clear();
            _subscriber = new object();
            MessagingCenter.Subscribe<Page, AlertArguments>(_subscriber, "Xamarin.SendAlert", (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_subscriber, "Xamarin.ShowActionSheet", (p, a) => Dialogs.Add(a));

            Application.Current = app;
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && Application.Current == app)
                    app.MainPage?.SendDisappearing();
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && Application.Current == app)
                    Show(app.MainPage);
            };
            Show(app.MainPage);
            app.SendStart();
        }

        static Page Top(Page page) => page is NavigationPage nav ? nav.CurrentPage : page;

        static void Show(Page page)
        {
            if (page == null)
                return;
            Enable(page);
            AndroidSystem.Report("page " + Top(page).GetType().Name);
            page.SendAppearing();
        }

        /// <summary>Platform-enables a page (and the pages a NavigationPage holds) and creates the
        /// renderers of its elements, now and as elements are added.</summary>
        static void Enable(Page page)
        {
            if (_attached.TryGetValue(page, out _))
                return;
            _attached.Add(page, page);
            page.IsPlatformEnabled = true;
            if (page is NavigationPage nav)
            {
                nav.Pushed += (s, e) => Moved(nav, ((INavigationPageController)nav).Peek(1), e.Page);
                nav.Popped += (s, e) => Moved(nav, e.Page, nav.CurrentPage);
                nav.PoppedToRoot += (s, e) => Moved(nav, ((PoppedToRootEventArgs)e).PoppedPages.LastOrDefault(), nav.CurrentPage);
                foreach (var inner in ((INavigationPageController)nav).Pages)
                    Enable(inner);
                return;
            }
            page.DescendantAdded += (s, e) => Attach(e.Element);
            foreach (var child in ((IElementController)page).LogicalChildren)
                Attach(child);
        }

        static void Moved(NavigationPage nav, Page from, Page to)
        {
            if (Application.Current?.MainPage != nav)
                return;
            from?.SendDisappearing();
            Enable(to);
            AndroidSystem.Report("page " + to.GetType().Name);
            to.SendAppearing();
        }

        static void Attach(Element element)
        {
            if (!_attached.TryGetValue(element, out _))
            {
                Type handler = element is VisualElement ? Registrar.Registered.GetHandlerType(element.GetType()) : null;
                if (handler != null && typeof(IRenderer).IsAssignableFrom(handler))
                {
                    var ctor = handler.GetConstructor(new[] { typeof(Context) });
                    var renderer = (IRenderer)(ctor != null ? ctor.Invoke(new object[] { Forms.Context }) : Activator.CreateInstance(handler));
                    _attached.Add(element, renderer);
                    renderer.SetElement((VisualElement)element);
                }
                else if (element is WebView web)
                {
                    _attached.Add(element, new WebViewStandIn(web));
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Attach(child);
        }
    }
}
