/*
 * Android renderer for the shared CustomEntry control, styled like the editor renderer: a
 * transparent background, a multi-line raw input type and white hint text.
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
[assembly: ExportRenderer(typeof(TalkApp2BothNew.CustomRenderers.CustomEntry), typeof(CustomEntryRenderer))]

namespace TalkApp2BothNew.Droid.CustomRenderers
{
    class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        [Obsolete]
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // A fresh transparent GradientDrawable replaces the platform's default field
                // background, so whatever lies behind the field shows through.
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor((int)Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(gd);
                this.Control.SetRawInputType(InputTypes.TextFlagMultiLine);
                // The hint colour is the one difference from the editor renderer, which uses
                // black.
                this.Control.SetHintTextColor(Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.White));
            }
        }
    }
}
