/*
 * View and navigation helpers: an element's vertical offset summed through its parents, recursive
 * enabling of a view tree, trimming the navigation stack back to a chosen page, and a runtime
 * permission request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using Dallenor.Controls;
using ViewState = Dallenor.Controls.ViewState;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace Dallenor.Utils
{
	public class UIUtils
	{
        public delegate bool PopToFilter(Page page);

		public static int GetYPositionOnPage(VisualElement view)
		{
			double y = view.Y;
			// Stops at the first parent that is not a VisualElement; e.g. Y 10.6 inside a parent
			// at 20 gives 30.
			for (Element el = view.Parent; el != null && (el is VisualElement); el = el.Parent)
			{
				VisualElement visualParent = (VisualElement)el;
				y += visualParent.Y;
			}

			return (int)y;
		}


		public static void SetIsEnabled<T>(View view, bool enabled, bool overrideAll, bool processDisabledLayout = true) where T:View
		{
			if (view == null)
			{
				return;
			}

			// These wrappers fix their subtree's state: the outermost one enables it at full
			// opacity, any one below full opacity disables it, and inner wrappers can then only
			// disable.
			if (view is DisabledContentView || view is DisabledGrid || view is DisabledStackLayout)
			{
				bool normal = view.Opacity == 1.0;
				if (normal && processDisabledLayout)
				{
					enabled = true;
				}
				else {
					if (!normal)
					{
						enabled = false;
					}
				}
				processDisabledLayout = false;
			}

			// Unless overrideAll is set, an animated presenter is disabled while its State is not
			// Enabled.
			if (enabled && !overrideAll && view is AnimatedContentPresenter)
			{
				enabled = ((AnimatedContentPresenter)view).State == ViewState.Enabled;
			}

			view.IsEnabled = enabled;


			if (view is ContentPresenter)
			{
				SetIsEnabled<View>(((ContentPresenter)view).Content, enabled, overrideAll, processDisabledLayout);
			}
			else if (view is Layout<T>)
			{

				// Only layouts of the generic type T are descended into.
				foreach (var child in ((Layout<T>)view).Children)
				{
					SetIsEnabled<T>(child, enabled, overrideAll, processDisabledLayout);
				}
			}
			else if (view is ContentView)
			{
				SetIsEnabled<View>(((ContentView)view).Content, enabled, overrideAll, processDisabledLayout);
			}
		}

		public static void PopToAsync(INavigation navigation, PopToFilter filter)
		{
			IReadOnlyList<Page> stack = navigation.NavigationStack;
            bool filterReached = false;
            // The top page is skipped here and popped below; the first page the filter accepts is
            // kept and the pages after it are removed.
            for (int i = 0; i < stack.Count - 1; ++i)
			{
				Page p = stack[i];
				if (filterReached)
				{
					navigation.RemovePage(p);
				}
				if (filter(p))
				{
					filterReached = true;
				}
			}

			// The pop is not awaited, so this returns before it completes.
			navigation.PopAsync();
		}

        // returns true when all permissions are granted
        public static async Task<bool> RequestPermission(params Permission[] permissions)
		{
            // checking we have all the permissions
            bool allGranted = true;

			foreach (Permission p in permissions) {
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(p);
                if (status != PermissionStatus.Granted) {
                    allGranted = false;
                }
            }

            if (allGranted)
				return true; // short path when all permssions are already granted

            // asking for the permissions that not granted
            var results = await CrossPermissions.Current.RequestPermissionsAsync(permissions);

			// Already-granted permissions are requested again along with the rest, and any result
			// that is not granted gives false.
			foreach (Permission p in permissions) {

				if (results[p] != PermissionStatus.Granted) {
					return false;
				}
			}

            // all the permissions are granted
			return true;
        }
	}

}
