/*
 * Exposes a two-way bindable Item on a stack layout and passes each new value to a child
 * ReorderingControls found by the name "reorderingControls". That child is looked up only the
 * first time the value changes, and the result is cached in a field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dallenor.Models;

namespace Dallenor.Controls
{
	public class SensorStackLayout : StackLayout
	{
		private ReorderingControls reorderingControls;

		/// <summary>
		/// Bindings that don't set a mode write changes back to their source, and OnItemChanged
		/// runs on each value change.
		/// </summary>
		public static BindableProperty ItemProperty = BindableProperty.Create(propertyName: "Item",
			returnType: typeof(UIReorderElement),
			declaringType: typeof(SensorStackLayout),
			defaultValue: null,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: OnItemChanged);

		public UIReorderElement Item
		{
			get { return (UIReorderElement)GetValue(ItemProperty); }	
			set { SetValue(ItemProperty, value); }	
		}

		private static void OnItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var value = (UIReorderElement)newValue;
			var view = (SensorStackLayout)bindable;

			// This is a bug fix to the crash on iOS startup where
			// OnBindingContextChanged is being called before InitializeComponent() (Or computer components)
			if (view.reorderingControls == null)
			{
				view.reorderingControls = view.FindByName<ReorderingControls>("reorderingControls");
			}
			// A null Item is passed on as null.
			view.reorderingControls.Item = value;
		}

		public SensorStackLayout()
		{
		}
	}
}
