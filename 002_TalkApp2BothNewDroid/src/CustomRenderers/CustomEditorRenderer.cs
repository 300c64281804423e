/*
 * Android renderer for the shared CustomEditor control. After the base renderer has built the
 * native text view, it replaces the view's background with a transparent drawable, sets the raw
 * input type to multi-line text and makes the hint text black.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TalkApp2BothNew.Droid.CustomRenderers;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Content.Res;
[assembly: ExportRenderer(typeof(TalkApp2BothNew.CustomRenderers.CustomEditor), typeof(CustomEditorRenderer))]

namespace TalkApp2BothNew.Droid.CustomRenderers
{
    class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Android.Content.Context context) : base(context)
        {
        }

        [Obsolete]
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // Control is the native view that the base call creates, and it may be absent, so the
            // styling runs only when it exists.
            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(gd);
                this.Control.SetRawInputType(InputTypes.TextFlagMultiLine); //Xamarin Forms 內建無法多行輸入使用，必須一些特別顯示
                this.Control.SetHintTextColor(Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Black));
            }
        }
    }
}
