/*
 * Replaces the Android renderer for Xamarin.Forms ScrollView and hides the scroll bars of its
 * first native child. When an element is attached it subscribes to that element's PropertyChanged
 * event and unsubscribes from any replaced element. On each property change it turns off both the
 * horizontal and the vertical bar.
 */
using Android.Content;
using System.ComponentModel;
using TalkApp2BothNew.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.OS.Build;
using ScrollbarDisabledRenderer = TalkApp2BothNew.Droid.CustomRenderers.ScrollbarDisabledRenderer;
[assembly: ExportRenderer(typeof(ScrollView), typeof(ScrollbarDisabledRenderer))]

namespace TalkApp2BothNew.Droid.CustomRenderers
{
    [System.Obsolete]
    public class ScrollbarDisabledRenderer : ScrollViewRenderer
    {
        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null )
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            // The old element is let go first; a null Element ends here.
            if (Element == null)
            {
                return;
            }

            e.NewElement.PropertyChanged += new PropertyChangedEventHandler(OnElementPropertyChanged);
        }

        protected void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Nothing happens until the native view has a child, and the bars are switched off
            // again on every property change.
            if (ChildCount > 0)
            {
                GetChildAt(0).HorizontalScrollBarEnabled = false;
                GetChildAt(0).VerticalScrollBarEnabled = false;
            }
        }
    }
}
