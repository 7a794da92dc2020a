/*
 * Declares four attached properties that a page carries itself; the navigation page stores none of
 * them. The static Get/Set pairs read and write the property on the object passed in, so a page
 * sets its own toolbar centre without a reference to the navigation page that hosts it.
 */
using Xamarin.Forms;

namespace Dallenor.Views
{
    /// <summary>
    /// Navigation page whose toolbar centre is set per page through the attached properties below;
    /// the platform renderer reads them from the current page.
    /// </summary>
    public class DallenorNavigationPage : NavigationPage
    {
        public enum CenterMode
        {
            None,
            Logo,
            TitleSubtitle
        }

        /// <summary>
        /// The owner type is this class, but each value lives on the page it was set on; the
        /// Get/Set naming lets XAML set it on a page element as DallenorNavigationPage.CenterMode.
        /// </summary>
        public static readonly BindableProperty CenterModeProperty = BindableProperty.CreateAttached("CenterMode", typeof(CenterMode), typeof(DallenorNavigationPage), CenterMode.None);
        public static readonly BindableProperty CenterTitleProperty = BindableProperty.CreateAttached("CenterTitle", typeof(string), typeof(DallenorNavigationPage), null);
        public static readonly BindableProperty CenterSubtitleProperty = BindableProperty.CreateAttached("CenterSubtitle", typeof(string), typeof(DallenorNavigationPage), null);
        /// <summary>
        /// Defaults to false, so a page shows no modal back icon unless it sets this.
        /// </summary>
        public static readonly BindableProperty ShowModalBackIconProperty = BindableProperty.CreateAttached("ShowModalBackIcon", typeof(bool), typeof(DallenorNavigationPage), false);

        /// <summary>
        /// The root becomes the first page on the navigation stack.
        /// </summary>
        public DallenorNavigationPage(Page root) : base(root)
        {
        }

        /// <summary>
        /// Each getter casts the stored value; the defaults given to CreateAttached mean a page
        /// that never set the property yields None, null or false rather than failing the cast.
        /// </summary>
        public static CenterMode GetCenterMode(BindableObject page) { return (CenterMode)page.GetValue(CenterModeProperty); }
        public static void SetCenterMode(BindableObject page, CenterMode value) { page.SetValue(CenterModeProperty, value); }

        public static string GetCenterTitle(BindableObject page) { return (string)page.GetValue(CenterTitleProperty); }
        public static void SetCenterTitle(BindableObject page, string value) { page.SetValue(CenterTitleProperty, value); }

        public static string GetCenterSubtitle(BindableObject page) { return (string)page.GetValue(CenterSubtitleProperty); }
        public static void SetCenterSubtitle(BindableObject page, string value) { page.SetValue(CenterSubtitleProperty, value); }

        public static bool GetShowModalBackIcon(BindableObject page) { return (bool)page.GetValue(ShowModalBackIconProperty); }
        public static void SetShowModalBackIcon(BindableObject page, bool value) { page.SetValue(ShowModalBackIconProperty, value); }
    }
}
