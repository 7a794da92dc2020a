/*
 * Relative layout that tracks one popup child: each show call first dismisses the current popup,
 * then adds the new view with position constraints and keeps it so IsShown and DismissPopup can
 * find it.
 */
using Dallenor.Utils;
using Xamarin.Forms;

namespace Dallenor.Controls
{
    public class PopupLayout : RelativeLayout
    {
        private View popup;

        public void ShowPopup(View popupView, Constraint xConstraint, Constraint yConstraint, Constraint widthConstraint = null, Constraint heightConstraint = null)
        {
            DismissPopup();
            popup = popupView;

            Children.Add(popup, xConstraint, yConstraint, widthConstraint, heightConstraint);
            ForceLayout();
        }

        public bool IsShown => popup != null;

        public void ShowPopup(View popupView, View target)
        {
            DismissPopup();
            popup = popupView;

            // The constraints are lambdas evaluated at layout time, so they read the target's
            // current position and size.
            var xConst = Constraint.RelativeToParent(parent =>
            {
                return target.X;
            });

			Constraint yConst;
            // For a target at y 100 with height 40, iOS places the popup at 140, just below it;
            // other platforms place it at 120, the target's vertical middle.
            if (Device.OS == TargetPlatform.iOS)
            {
				yConst = Constraint.RelativeToParent(parent =>
				{
					return UIUtils.GetYPositionOnPage(target) + target.Height;
				});
            }
            else
            {
				yConst = Constraint.RelativeToParent(parent =>
				{
					return UIUtils.GetYPositionOnPage(target) + target.Height / 2;
				});
            }

            ShowPopup(popupView, xConst, yConst);
        }

        public void DismissPopup()
        {
            if (popup != null)
            {
                Children.Remove(popup);
                // Clearing the field makes IsShown false and turns later dismiss calls into
                // no-ops.
                popup = null;
            }
        }
    }
}
