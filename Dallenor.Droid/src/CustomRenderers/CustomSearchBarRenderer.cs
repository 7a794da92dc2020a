/*
 * Restyles the native search view behind each Forms SearchBar. The backgrounds of the view and of
 * its inner search plate are swapped for app drawables, the magnifier icon is moved flush left,
 * and the plate and each of its children are centred vertically. The inner views are found by
 * looking up framework ids by name at run time, and each step is skipped when an id resolves to 0
 * or the view is absent.
 */
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (SearchBar), typeof (Dallenor.Droid.CustomRenderers.CustomSearchBarRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class CustomSearchBarRenderer : SearchBarRenderer {
    protected override void OnElementChanged (ElementChangedEventArgs<SearchBar> e) {
      base.OnElementChanged (e);
      var searchView = Control;

      if (searchView != null) {
        searchView.SetBackgroundResource (Resource.Drawable.searchbar_background);
        var iconId = Context.Resources.GetIdentifier ("android:id/search_mag_icon", null, null);
        if (iconId != 0) {
          var searchIcon = searchView.FindViewById (iconId);
          if (searchIcon != null) {
            (searchIcon.LayoutParameters as LinearLayout.LayoutParams).LeftMargin = 0;
          }
        }

        var plateId = Context.Resources.GetIdentifier ("android:id/search_plate", null, null);
        if (plateId != 0) {
          var searchPlate = searchView.FindViewById (plateId);
          if (searchPlate != null) {
            searchPlate.SetBackgroundResource (Resource.Drawable.searchbar_search_field);
            // Gravity can only be set when the plate is a LinearLayout; any other layout keeps its
            // own alignment.
            if (searchPlate is LinearLayout) {
              var searchPlateLL = searchPlate as LinearLayout;
              searchPlateLL.SetGravity (global::Android.Views.GravityFlags.CenterVertical);
              for (var i = 0; i < searchPlateLL.ChildCount; i++) {
                (searchPlateLL.GetChildAt (i).LayoutParameters as LinearLayout.LayoutParams).Gravity = global::Android.Views.GravityFlags.CenterVertical;
              }
            }
          }
        }
      }
    }
  }
}
