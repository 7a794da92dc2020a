// Stands in for Android.Views and Android.Widget of Mono.Android, and the support library's
// Toolbar: plain views that keep what is set on them (Kept, by member name) and their children;
// CompoundButton raises CheckedChange, TextView applies its input filters to typed text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, CenterVertical = 16, Center = 17 }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        /// <summary>What was set through the Set* methods, by method name.</summary>
        public readonly Dictionary<string, object> Kept = new Dictionary<string, object>();
        protected void Keep(object value, [CallerMemberName] string member = null) => Kept[member] = value;
        IOnClickListener clickListener;

        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewStates Visibility { get; set; }
        public Drawable Background { get; private set; }
        public bool Clickable { get; set; }

        public void SetPadding(int left, int top, int right, int bottom) => Keep(new[] { left, top, right, bottom });
        public void SetBackgroundResource(int resid) => Keep(resid);
        public void SetBackground(Drawable background) => Background = background;
        public void SetMinimumWidth(int minWidth) => Keep(minWidth);
        public bool Post(Action action) { StandIn.Looper.Main.Post(action); return true; }
        public virtual View FindViewById(int id) => Id == id ? this : null;

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
            Clickable = true;
        }

        /// <summary>A tap on the view: its click listener is called.</summary>
        public virtual bool PerformClick()
        {
            clickListener?.OnClick(this);
            return clickListener != null;
        }

        protected virtual void OnAttachedToWindow() { }
        internal void DispatchAttachedToWindow() => OnAttachedToWindow();

        public interface IOnClickListener { void OnClick(View v); }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        /// <summary>
        /// Neither overload records a parent or checks for one, so a view can be added to two
        /// groups, or twice to one, where Android throws IllegalStateException; this overload also
        /// leaves LayoutParameters unset, where Android fills in the group's default.
        /// </summary>
        public void AddView(View child) => children.Add(child);

        public void AddView(View child, int width, int height)
        {
            child.LayoutParameters = new LayoutParams(width, height);
            children.Add(child);
        }

        public override View FindViewById(int id) =>
            base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }
        internal void DispatchLayout(int width, int height) => OnLayout(true, 0, 0, width, height);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int RightMargin { get; set; }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class TextView : View
    {
        IInputFilter[] filters = new IInputFilter[0];
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public GravityFlags Gravity { get; set; }
        public Typeface Typeface { get; set; } = Typeface.Default;
        public InputTypes InputType { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }

        public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; Keep(style); }
        public void SetTextSize(ComplexUnitType unit, float size) => Keep((unit, size));
        public void SetTextColor(Color color) => Keep(color);
        public void SetIncludeFontPadding(bool includePad) => Keep(includePad);
        public void SetMinWidth(int minPixels) => Keep(minPixels);
        public void SetSingleLine(bool singleLine) => Keep(singleLine);
        public void SetMaxLines(int maxLines) => Keep(maxLines);
        public void SetFilters(IInputFilter[] filters) => this.filters = filters;

        /// <summary>Typing: each character goes through the input filters, as a keyboard's would.</summary>
        public void Type(string text)
        {
            foreach (var c in text)
            {
                var current = Text ?? "";
                Java.Lang.ICharSequence typed = new Java.Lang.String(c.ToString());
                foreach (var f in filters)
                    typed = f.FilterFormatted(typed, 0, typed.Length(), new SpannedString(current), current.Length, current.Length) ?? typed;
                Text = current + typed;
            }
        }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void SetButtonDrawable(int resid) => Keep(resid);

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>A tap toggles the button.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            // Always true here; Android's CompoundButton returns what View's performClick
            // returned, which is true only when a click listener was called.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }
    /// <summary>
    /// A tap on a checked radio button unchecks it here, through CompoundButton.PerformClick;
    /// Android's RadioButton only checks itself on a tap and never unchecks.
    /// </summary>
    public class RadioButton : CompoundButton { public RadioButton(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public void SetImageResource(int resId) => Keep(resId);
        public void SetColorFilter(Color color) => Keep(color);
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) => Keep(gravity);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class SearchView : LinearLayout { public SearchView(Context context) : base(context) { } }

    public class AbsListView : ViewGroup
    {
        public AbsListView(Context context) : base(context) { }
        public Color CacheColorHint { get; set; }
        public void SetSelector(int resID) => Keep(resID);
    }

    public class ListView : AbsListView { public ListView(Context context) : base(context) { } }
}

namespace Android.Support.V7.Widget
{
    using Android.Views;

    public class Toolbar : ViewGroup
    {
        protected Toolbar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(Android.App.Application.Context) { }
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
        public void SetNavigationIcon(int resId) => Keep(resId);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height, int gravity) : base(width, height) { Gravity = gravity; }
            public int Gravity { get; set; }
        }
    }
}
