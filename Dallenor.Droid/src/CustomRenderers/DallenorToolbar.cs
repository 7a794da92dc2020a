/*
 * Toolbar subclass holding three alternative centre displays: a logo image, a two-line block with
 * a title and a bold subtitle, and a single bold big title. Each display is a child view created
 * once in init. The Show and Hide methods only switch visibility and set text, so after any of
 * them runs, one display or none is visible. Text sizes come from dimension resources in pixels,
 * and long text is cut to one line with a trailing ellipsis.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Dallenor.Droid.CustomRenderers {
  class DallenorToolbar : Android.Support.V7.Widget.Toolbar {

    private ImageView centeredLogo;

    private LinearLayout centeredTextContainer;
    private TextView centeredTextTitle;
    private TextView centeredTextSubtitle;
    private TextView centeredTextBigTitle;

    /// <summary>
    /// Wraps an existing Java object and does not call init.
    /// </summary>
    public DallenorToolbar (System.IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    public DallenorToolbar (Context context) : base (context) {
      init (context);
    }

    public DallenorToolbar (Context context, IAttributeSet attributeSet) : base (context, attributeSet) {
      init (context);
    }

    public DallenorToolbar (Context context, IAttributeSet attributeSet, int defStyleAttr) : base (context, attributeSet, defStyleAttr) {
      init (context);
    }

    /// <summary>
    /// Each of the other constructors calls this once; calling it again would add a second set of
    /// child views to the toolbar.
    /// </summary>
    private void init (Context context) {
      // init views and add to this view
      centeredLogo = new ImageView (context);
      // Toolbar layout parameters with Center gravity place the child in the middle of the bar
      // instead of after the navigation icon.
      centeredLogo.LayoutParameters = new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, (int) GravityFlags.Center);
      centeredLogo.SetImageResource (Resource.Drawable.header);
      this.AddView (centeredLogo);

      centeredTextContainer = new LinearLayout (context);
      centeredTextContainer.LayoutParameters = new LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, (int) GravityFlags.Center);
      centeredTextContainer.Orientation = Android.Widget.Orientation.Vertical;
      // The text block starts hidden, while the logo and the big title start visible until a Show
      // or Hide method runs.
      centeredTextContainer.Visibility = Android.Views.ViewStates.Gone;
      this.AddView (centeredTextContainer);
      centeredTextTitle = new TextView (context);
      centeredTextTitle.SetSingleLine (true);
      centeredTextTitle.Ellipsize = TextUtils.TruncateAt.End;
      centeredTextTitle.Gravity = GravityFlags.Center;
      // GetDimension already returns pixels, which is why the unit here is Px rather than Sp.
      centeredTextTitle.SetTextSize (Android.Util.ComplexUnitType.Px, this.Resources.GetDimension (Resource.Dimension.toolbar_text_simple_size));
      centeredTextContainer.AddView (centeredTextTitle, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
      centeredTextSubtitle = new TextView (context);
      centeredTextSubtitle.SetSingleLine (true);
      centeredTextSubtitle.Ellipsize = TextUtils.TruncateAt.End;
      centeredTextSubtitle.Gravity = GravityFlags.Center;
      // Passing the current typeface with Bold keeps its family and only changes the weight.
      centeredTextSubtitle.SetTypeface (centeredTextSubtitle.Typeface, TypefaceStyle.Bold);
      centeredTextSubtitle.SetTextSize (Android.Util.ComplexUnitType.Px, this.Resources.GetDimension (Resource.Dimension.toolbar_text_subtitle_size));
      centeredTextContainer.AddView (centeredTextSubtitle, LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

      centeredTextBigTitle = new TextView (context);
      centeredTextBigTitle.SetSingleLine (true);
      centeredTextBigTitle.Ellipsize = TextUtils.TruncateAt.End;
      centeredTextBigTitle.Gravity = GravityFlags.Center;
      // Reuses the subtitle's typeface with Bold, so the big title matches the subtitle's look.
      centeredTextBigTitle.SetTypeface (centeredTextSubtitle.Typeface, TypefaceStyle.Bold);
      centeredTextBigTitle.SetTextSize (Android.Util.ComplexUnitType.Px, this.Resources.GetDimension (Resource.Dimension.toolbar_text_bigtitle_size));
      centeredTextBigTitle.LayoutParameters = new LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, (int) GravityFlags.Center);
      this.AddView (centeredTextBigTitle);
    }

    public void HideAllCenter () {
      centeredLogo.Visibility = Android.Views.ViewStates.Gone;
      centeredTextContainer.Visibility = Android.Views.ViewStates.Gone;
      centeredTextBigTitle.Visibility = Android.Views.ViewStates.Gone;
    }

    public void ShowCenterLogo () {
      centeredLogo.Visibility = Android.Views.ViewStates.Visible;
      centeredTextContainer.Visibility = Android.Views.ViewStates.Gone;
      centeredTextBigTitle.Visibility = Android.Views.ViewStates.Gone;
    }

    /// <summary>
    /// A null subtitle switches to the single big title, while an empty string still uses the
    /// two-line block with an empty second line. For example, ("Orders", null) shows only the big
    /// title, and ("Orders", "3 open") shows both lines.
    /// </summary>
    public void ShowCenterTitleSubtitle (string title, string subtitle) {
      centeredLogo.Visibility = Android.Views.ViewStates.Gone;
      if (subtitle == null) {
        centeredTextContainer.Visibility = Android.Views.ViewStates.Gone;
        centeredTextBigTitle.Visibility = Android.Views.ViewStates.Visible;
        centeredTextBigTitle.Text = title;
      } else {
        centeredTextContainer.Visibility = Android.Views.ViewStates.Visible;
        centeredTextBigTitle.Visibility = Android.Views.ViewStates.Gone;
        centeredTextTitle.Text = title;
        centeredTextSubtitle.Text = subtitle;
      }
    }
  }

}
