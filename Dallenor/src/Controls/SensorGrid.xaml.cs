/*
 * Passes each new reorder element bound to Item on to a child ReorderingControls found by its XAML
 * name, so binding the grid also drives that nested control.
 */
using Xamarin.Forms;
using Dallenor.Models;

namespace Dallenor.Controls
{
	public class SensorGrid : Grid
	{
		public static BindableProperty ItemProperty =
			BindableProperty.Create("Item", typeof(UIReorderElement), typeof(SensorGrid), null, BindingMode.OneWay, null,
			                        OnItemChanged);

		public UIReorderElement Item {
			get { return (UIReorderElement)GetValue(ItemProperty); }
			set { SetValue(ItemProperty, value); }
		}

		private ReorderingControls reorderingControls;

		private static void OnItemChanged(BindableObject bindable, object oldValue, object newValue) {
			UIReorderElement item = (UIReorderElement) newValue;
			SensorGrid self = (SensorGrid) bindable;

			// The child is looked up only when no reference is cached yet, so later Item changes
			// reuse it.
			if (self.reorderingControls == null) {
				self.reorderingControls = self.FindByName<ReorderingControls>("reorderingControls");
			}

			self.reorderingControls.Item = item;
		}
	}
}
