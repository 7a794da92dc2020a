/*
 * Shows a settings row whose picker lists display strings made from a list of objects, and keeps
 * the bindable SelectedItem in step with the picker's choice. Converter turns each object into its
 * string for display and turns a chosen string back into an object, both with the localization
 * culture, so it must be set before Items or SelectedItem change. Changing Items rebuilds the
 * picker entries and restores the selection, changing SelectedItem moves the picker, and picker
 * choices flow back through onSelectedItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Dallenor.Controls
{

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SettingsPickerItem: SettingsBaseItem
    {
        public SettingsPickerItem()
        {
            InitializeComponent();
            // Each user choice in the picker arrives here as its display string.
            picker.SelectedItemChangedEvent += onSelectedItemChanged;
        }
        public void onSelectedItemChanged(string s)
        {
            // The string becomes an object again, and setting SelectedItem runs OnSelectedChanged,
            // which moves the picker to that entry.
            SelectedItem = Converter.ConvertBack(s, typeof(object),
                null, Strings.Localization.Culture);
        }
        public IValueConverter Converter { get; set; }
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        public List<object> Items
        {
            get
            {
                return (List<object>)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }
        #region properties
        /// <summary>
        /// One-way: the list comes from the binding source, and the row never writes it back.
        /// </summary>
        public static BindableProperty ItemsProperty = BindableProperty.Create("Items",
            typeof(List<Object>), typeof(SettingsPickerItem),
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null, propertyChanged: OnItemsChanged);
        /// <summary>
        /// Two-way, so a choice made in the picker updates the bound settings value.
        /// </summary>
        public static BindableProperty SelectedItemProperty =
            BindableProperty.Create("SelectedItem",
                typeof(Object), typeof(SettingsPickerItem),
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null, propertyChanged: OnSelectedChanged);
        #endregion
        #region property changed events
        private static void OnItemsChanged(BindableObject obj,
            object oldValue, object newValue)
        {
            {
                var view = obj as SettingsPickerItem;
                // A null list after a list still clears the old entries.
                if (newValue != null || oldValue != null)
                {
                    var p = view.picker;
                    var converter = view.Converter;
                    // The handler is detached while the entries are rebuilt, so clearing and
                    // refilling the picker cannot feed interim choices back into SelectedItem.
                    p.SelectedItemChangedEvent -= view.onSelectedItemChanged;
                    p.Items.Clear();
                    if(newValue!=null)
                    {
                        var oldSelected = view.SelectedItem;
                        int newSelected = -1;
                        int i = 0;
                        foreach (var v in newValue as List<Object>)
                        {
                            // With items A, B, C and SelectedItem B, newSelected ends at 1; if
                            // several items equal it, the last matching index is kept.
                            if (v.Equals(oldSelected))
                                newSelected = i;
                            p.Items.Add(converter.Convert(v, typeof(string),
                                null, Strings.Localization.Culture) as string);
                            i++;
                        }
                        // A missing match leaves -1, so the first entry is shown instead.
                        p.SelectedIndex = Math.Max(0, newSelected);
                        // The shown entry is written back, so SelectedItem matches what the picker
                        // shows.
                        if (newSelected < 0 && i > 0)
                            view.onSelectedItemChanged(p.Items[0]);
                    }
                    p.SelectedItemChangedEvent += view.onSelectedItemChanged;
                }
            }
        }
        private static void OnSelectedChanged(BindableObject obj,
            object oldValue, object newValue)
        {
            {
                var view = obj as SettingsPickerItem;
                // A null selection leaves the picker showing its previous entry.
                if (newValue != null)
                {
                    var p = view.picker;
                    var converter = view.Converter;
                    p.SelectedItem = converter.Convert(newValue, typeof(string),
                       null, Strings.Localization.Culture) as string;
                }
            }
        }
        #endregion
    }
}
