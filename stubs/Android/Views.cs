// Stands in for Android.Views (View, ViewGroup, Window with its status bar and flags) and
// Android.Widget (EditText): native views that keep what the app sets on them.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LightStatusBar = 0x2000
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    public class View : Java.Lang.Object
    {
        public Drawable Background { get; private set; }
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public void SetBackgroundDrawable(Drawable background) => Background = background;
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        internal void AddView(View child) => _children.Add(child);
    }

    public class Window
    {
        public View DecorView { get; } = new View();

        public WindowManagerFlags Flags { get; private set; } = WindowManagerFlags.TranslucentStatus;

        public Android.Graphics.Color StatusBarColor { get; private set; } = Android.Graphics.Color.Black;

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        /// <summary>The colour shows only once the window draws the system bar backgrounds and the
        /// status bar is not translucent.</summary>
        public bool StatusBarColorShown => (Flags & WindowManagerFlags.DrawsSystemBarBackgrounds) != 0 && (Flags & WindowManagerFlags.TranslucentStatus) == 0;

        /// <summary>Dark icons on a light bar when LightStatusBar is set.</summary>
        public bool LightStatusBar => ((int)DecorView.SystemUiVisibility & (int)SystemUiFlags.LightStatusBar) != 0;
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public InputTypes RawInputType { get; private set; }
        public ColorStateList HintTextColor { get; private set; }

        public void SetRawInputType(InputTypes type) => RawInputType = type;

        public void SetHintTextColor(ColorStateList colors) => HintTextColor = colors;
    }
}
