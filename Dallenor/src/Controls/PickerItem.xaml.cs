/*
 * Shows a list of objects in an inner picker as strings made by Converter and keeps a two-way
 * SelectedItem in step with it. Assigning Items rebuilds the entries and reselects the current
 * item. Picking an entry converts its string back into SelectedItem. Setting SelectedItem converts
 * it forward to choose the matching entry. Converter has to be set before Items or a non-null
 * SelectedItem is assigned, since both callbacks call it without a check.
 */
namespace Dallenor.Controls
{
	using System.Collections.Generic;
	using Xamarin.Forms;
    using System;
	using Xamarin.Forms.Xaml;

	public partial class PickerItem : DisabledGrid
	{
		/// <summary>
		/// Only assigning a different list raises OnItemsChanged, so adding to or removing from the
		/// list already assigned leaves the picker entries unchanged.
		/// </summary>
		public static BindableProperty ItemsProperty = BindableProperty.Create("Items", typeof(List<object>), typeof(PickerItem), null, BindingMode.OneWay, null, OnItemsChanged);

		public PickerItem() : this(1d)
		{
		}

		public PickerItem(double disabledOpacity) : base(disabledOpacity)
		{
			InitializeComponent();
			picker.SelectedItemChangedEvent += onSelectedItemChanged ;
		}

		private static void OnItemsChanged(BindableObject obj, object oldValue, object newValue)
		{
			var view = obj as PickerItem ;

			// A null list after a list still clears the old entries.
			if (newValue != null || oldValue != null)
			{
				var picker = view.picker;
				var converter = view.Converter ;

				// The handler is detached while the entries are cleared and refilled, so those
				// steps do not write partial selections back into SelectedItem.
				picker.SelectedItemChangedEvent -= view.onSelectedItemChanged ;

				picker.Items.Clear();
				if (newValue != null)
				{
					var currentItem = view.SelectedItem ;
					var i = -1 ;
					var count = 0 ;

					// If Items is [a, b, c] and SelectedItem is b, then i ends at 1 and entry 1 is
					// shown; if SelectedItem equals several items, the last match wins.
					foreach (var item in newValue as List<object>)
					{
						if (item.Equals(currentItem))
						{
							i = count ;
						}
						picker.Items.Add (converter.Convert (item, typeof(string), null, Strings.Localization.Culture) as string) ;
						count++ ;
					}

					picker.SelectedIndex = Math.Max (0, i) ;
					// The shown entry is written back, so SelectedItem matches what the picker shows.
					if (i < 0 && count > 0)
					{
						view.onSelectedItemChanged (picker.Items[0]) ;
					}
				}

				picker.SelectedItemChangedEvent += view.onSelectedItemChanged ;
			}
		}

	    public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(PickerItem), null, BindingMode.TwoWay, null, OnSelectedChanged);

		public void onSelectedItemChanged(string s)
		{
			// Setting SelectedItem runs OnSelectedChanged, which converts the value forward again
			// and sets the picker to match.
			SelectedItem = Converter.ConvertBack(s, typeof(object), null, Strings.Localization.Culture) ;
		}

		private static void OnSelectedChanged(BindableObject obj, object oldValue, object newValue)
		{
			var view = obj as PickerItem ;

			if (newValue != null)
			{
				var picker = view.picker ;
				var converter = view.Converter ;
	
				picker.SelectedItem = converter.Convert(newValue, typeof(string), null, Strings.Localization.Culture) as string ;
			}
		}

		public IValueConverter Converter { get; set; }

		public object SelectedItem
		{
			get{ return GetValue(SelectedItemProperty) ; }
			set{ SetValue(SelectedItemProperty, value) ; }
		}

		public List<object> Items
		{
			get{ return (List<object>)GetValue(ItemsProperty) ; }
			set{ SetValue(ItemsProperty, value) ; }
		}
	}
}
