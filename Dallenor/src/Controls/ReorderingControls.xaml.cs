/*
 * Wraps a reordering view model as a bindable StackLayout, so a page can bind an order command,
 * the current item, the item list and the visibility and first/last flags from XAML. Each bindable
 * property has a static callback that forwards its new value to the private view model. The
 * control is its own view model's owner and uses it as its BindingContext, so the XAML-defined
 * children bind to it and not to the page's context.
 */
using System.Collections.Generic;
using Dallenor.ViewModels;
using Dallenor.Models;
using Xamarin.Forms;

namespace Dallenor.Controls
{
	public partial class ReorderingControls : StackLayout
	{
		/// <summary>
		/// Created once in the constructor and never replaced; every property callback below
		/// dereferences it, so it must exist before any bindable property is assigned.
		/// </summary>
		private ReorderingControlsVM vm;

		/// <summary>
		/// Each callback runs only when a value actually changes, so defaults such as UIIsVisible's
		/// true stay unforwarded until a binding sets a different value.
		/// </summary>
		public static BindableProperty OrderCommandProperty = BindableProperty.Create(nameof(OrderCommand), typeof(OrderCommand), typeof(ReorderingControls), null, BindingMode.OneWay, null, OnOrderCommandChanged);
		public OrderCommand OrderCommand
		{
			get { return (OrderCommand)GetValue(OrderCommandProperty); }
			set { SetValue(OrderCommandProperty, value); }
		}

		public static BindableProperty ItemProperty = BindableProperty.Create(nameof(Item), typeof(UIReorderElement), typeof(ReorderingControls), null, BindingMode.OneWay, null, OnItemChanged);
		public UIReorderElement Item
		{
			get { return (UIReorderElement)GetValue(ItemProperty); }
			set { SetValue(ItemProperty, value); }
		}

		public static BindableProperty ListProperty = BindableProperty.Create(nameof(List), typeof(List<UIReorderElement>), typeof(ReorderingControls), null, BindingMode.OneWay, null, OnListChanged);
		public List<UIReorderElement> List
		{
			get { return (List<UIReorderElement>)GetValue(ListProperty); }
			set { SetValue(ListProperty, value); }
		}

		public static BindableProperty UIIsVisibleProperty = BindableProperty.Create(nameof(UIIsVisible), typeof(bool), typeof(ReorderingControls), true, BindingMode.OneWay, null, OnUIIsVisibleChanged);
		public bool UIIsVisible
		{
			get { return (bool)GetValue(UIIsVisibleProperty); }
			set { SetValue(UIIsVisibleProperty, value); }
		}

		public static BindableProperty UIIsLastItemProperty = BindableProperty.Create(nameof(UIIsLastItem), typeof(bool), typeof(ReorderingControls), false, BindingMode.OneWay, null, OnUIIsLastItemChanged);
		public bool UIIsLastItem
		{
			get { return (bool)GetValue(UIIsLastItemProperty); }
			set { SetValue(UIIsLastItemProperty, value); }
		}

		public static BindableProperty UIIsFirstItemProperty = BindableProperty.Create(nameof(UIIsFirstItem), typeof(bool), typeof(ReorderingControls), false, BindingMode.OneWay, null, OnUIIsFirstItemChanged);
		public bool UIIsFirstItem
		{
			get { return (bool)GetValue(UIIsFirstItemProperty); }
			set { SetValue(UIIsFirstItemProperty, value); }
		}

		/// <summary>
		/// The view model is built and set as BindingContext before InitializeComponent, so XAML
		/// bindings resolve against it and any property set while loading XAML finds vm non-null.
		/// </summary>
		public ReorderingControls()
		{
			vm = new ReorderingControlsVM(this);
			BindingContext = vm;
			InitializeComponent();
		}

		/// <summary>
		/// Lets outside code ask the view model to refresh, since its inputs can change without a
		/// property change, such as an edit inside the same List instance.
		/// </summary>
		public void NotifyChange()
		{
			vm.NotifyChange();
		}

		/// <summary>
		/// These return the named XAML elements, which stay null until InitializeComponent has run.
		/// </summary>
		public View ContainerUp { get { return containerUp; } }
		public View ContainerDown { get { return containerDown; } }
		public View ContainerPlus { get { return containerPlus; } }
		public View ContainerMinus { get { return containerMinus; } }



		#region Static events
		/// <summary>
		/// The casts assume the bindable is always a ReorderingControls, which holds because each
		/// property is registered with this type as its declaring type.
		/// </summary>
		static void OnOrderCommandChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((ReorderingControls)bindable).vm.OrderCommand = (OrderCommand)newValue;
		}

		static void OnItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((ReorderingControls)bindable).vm.Item = (UIReorderElement)newValue;
		}

		static void OnListChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((ReorderingControls)bindable).vm.List = (List<UIReorderElement>)newValue;
		}

		static void OnUIIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((ReorderingControls)bindable).vm.UIIsVisible = (bool)newValue;
		}

		static void OnUIIsLastItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((ReorderingControls)bindable).vm.UIIsLastItem = (bool)newValue;
		}

		static void OnUIIsFirstItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((ReorderingControls)bindable).vm.UIIsFirstItem = (bool)newValue;
		}
		#endregion
	}
}
