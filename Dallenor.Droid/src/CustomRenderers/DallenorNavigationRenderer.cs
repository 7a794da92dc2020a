/*
 * Keeps a custom centred area in the navigation toolbar in step with the page on top of a
 * DallenorNavigationPage. The base renderer's private _toolbar field is read by reflection and
 * cast to DallenorToolbar; it is read again on element change, on attachment to the window and on
 * every layout pass. Push, pop and pop-to-root move the handlers to the new current page. That
 * page's attached CenterMode, CenterTitle and CenterSubtitle values choose between no centre, the
 * logo, or title text, and its Appearing event re-applies the back icon. Dispose and element
 * changes unhook the handlers added here.
 */
using Dallenor.Controls;
using Dallenor.Views;
using Android.Widget;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using DallenorNavigationPage = Dallenor.Views.DallenorNavigationPage;

[assembly: ExportRenderer (typeof (DallenorNavigationPage), typeof (Dallenor.Droid.CustomRenderers.DallenorNavigationRenderer))]
namespace Dallenor.Droid.CustomRenderers {
  class DallenorNavigationRenderer : NavigationPageRenderer {

    private Page currentPage;
    private DallenorToolbar currentToolbar;

    /// <summary>
    /// If the field holds anything other than a DallenorToolbar, the cast leaves currentToolbar
    /// null and updateToolbar returns without changing anything.
    /// </summary>
    private FieldInfo toolbarField;

    public DallenorNavigationRenderer () : base () {
      toolbarField = typeof (NavigationPageRenderer).GetField ("_toolbar", BindingFlags.NonPublic | BindingFlags.Instance);
    }

    protected override void Dispose (bool disposing) {
      // Handlers are removed using the same Element and currentPage they were added to.
      detachEvents (Element);
      detachEventsFromCurrentPage ();

      base.Dispose (disposing);
      currentToolbar = null;
    }

    private void detachEvents (Xamarin.Forms.NavigationPage page) {
      if (page != null) {
        page.Pushed -= Navigation_PageChanged;
        page.Popped -= Navigation_PageChanged;
        page.PoppedToRoot -= Navigation_PageChanged;
      }
    }

    private void detachEventsFromCurrentPage () {
      if (currentPage != null) {
        currentPage.PropertyChanged -= CurrentPage_PropertyChanged;
        currentPage.Appearing -= CurrentPage_Appearing;
      }
    }

    private void detachEventsFromNavigationPage (Xamarin.Forms.NavigationPage page) {
    }

    protected override void OnElementChanged (Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.NavigationPage> e) {
      base.OnElementChanged (e);

      currentToolbar = toolbarField.GetValue (this) as DallenorToolbar;
      // Old subscriptions are removed before new ones are added, so a reused renderer stops
      // reacting to the previous stack and page.
      detachEvents (e.OldElement);
      detachEventsFromCurrentPage ();

      if (e.NewElement != null) {
        e.NewElement.Pushed += Navigation_PageChanged;
        e.NewElement.Popped += Navigation_PageChanged;
        e.NewElement.PoppedToRoot += Navigation_PageChanged;

        // Only the current page is watched; pages lower in the stack get no handlers until they
        // return to the top.
        currentPage = e.NewElement.CurrentPage;
        if (currentPage != null) {
          currentPage.PropertyChanged += CurrentPage_PropertyChanged;
          currentPage.Appearing += CurrentPage_Appearing;
          updateToolbar ();
        }
      }
    }

    protected override void OnAttachedToWindow () {
      base.OnAttachedToWindow ();

      // Reading the field again on attach and on each layout picks up the toolbar whenever it
      // becomes available.
      currentToolbar = toolbarField.GetValue (this) as DallenorToolbar;
      if (currentPage != null && currentToolbar != null) {
        // Post defers updateToolbar to the toolbar's message queue, so it runs after the current
        // callback instead of inside it.
        currentToolbar.Post (() => {
          updateToolbar ();
        });
      }
    }

    protected override void OnLayout (bool changed, int l, int t, int r, int b) {
      base.OnLayout (changed, l, t, r, b);

      currentToolbar = toolbarField.GetValue (this) as DallenorToolbar;
      if (currentPage != null && currentToolbar != null) {
        // Each layout pass queues one more updateToolbar call.
        currentToolbar.Post (() => {
          updateToolbar ();
        });
      }
    }

    private void Navigation_PageChanged (object sender, NavigationEventArgs e) {
      detachEventsFromCurrentPage ();
      // Element.CurrentPage already shows the outcome of the push or pop, so the event arguments
      // are not needed.
      currentPage = Element.CurrentPage;
      currentPage.PropertyChanged += CurrentPage_PropertyChanged;
      currentPage.Appearing += CurrentPage_Appearing;

      updateToolbar ();
    }

    private void CurrentPage_Appearing (object sender, System.EventArgs e) {
      // Appearing re-applies only the back icon; the centre area is left as it is.
      updateNavIcon ();
    }

    private void CurrentPage_PropertyChanged (object sender, PropertyChangedEventArgs e) {
      // Only the three centre properties trigger an update; other property changes on the page are
      // ignored.
      if (e.PropertyName == DallenorNavigationPage.CenterModeProperty.PropertyName ||
         e.PropertyName == DallenorNavigationPage.CenterTitleProperty.PropertyName ||
         e.PropertyName == DallenorNavigationPage.CenterSubtitleProperty.PropertyName) {

        updateToolbar ();
      }
    }

    private void updateNavIcon () {
      // The custom back icon is shown only for a DallenorContentPage that is visible and asks for
      // a modal back.
      if (currentToolbar != null && currentPage is DallenorContentPage && (currentPage as DallenorContentPage).IsVisibleToUser && DallenorNavigationPage.GetShowModalBackIcon (currentPage)) {
        currentToolbar.SetNavigationIcon (Resource.Drawable.icon_back);
      }

    }

    private void updateToolbar () {
      if (currentToolbar == null) {
        return;
      }
      // Any CenterMode other than None or Logo shows text; the subtitle then decides the layout,
      // because ShowCenterTitleSubtitle shows a single big title when the subtitle is null.
      var centerMode = DallenorNavigationPage.GetCenterMode (currentPage);
      if (centerMode == DallenorNavigationPage.CenterMode.None) {
        currentToolbar.HideAllCenter ();
      } else if (centerMode == DallenorNavigationPage.CenterMode.Logo) {
        currentToolbar.ShowCenterLogo ();
      } else {
        var title = DallenorNavigationPage.GetCenterTitle (currentPage);
        var subtitle = DallenorNavigationPage.GetCenterSubtitle (currentPage);
        currentToolbar.ShowCenterTitleSubtitle (title, subtitle);
      }
      updateNavIcon ();
    }

  }
}
