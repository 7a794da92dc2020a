/*
 * Shows a settings slider whose Value snaps to the nearest multiple of ten and never goes below
 * MinimumValue; slider moves and bound Value changes feed into each other.
 */
using System;

using Xamarin.Forms;

namespace Dallenor.Controls
{
	public partial class SettingsProgressItem : SettingsBaseItem
	{
		public SettingsProgressItem ()
		{
			InitializeComponent ();

			slider.ValueChanged += OnSliderValueChanged;
		}


		private void OnSliderValueChanged (object sender, ValueChangedEventArgs e)
		{
			var round = roundSliderValue(e.NewValue, MinimumValue);

			// Snaps the slider itself; OnValueChanged then sees matching values and leaves the
			// slider alone.
			slider.Value = round;
			Value = round;
		}


		public static readonly BindableProperty ValueProperty =
			BindableProperty.Create ("Value", typeof(double), typeof(SettingsProgressItem), 0.0,
				BindingMode.TwoWay, propertyChanged: OnValueChanged);

		public double Value
		{
			get { return (double)GetValue (ValueProperty); }
			set { SetValue (ValueProperty, value); }
		}


		public static readonly BindableProperty MinimumValueProperty =
			BindableProperty.Create ("MinimumValue", typeof(double), typeof(SettingsProgressItem), 0.0);

		public double MinimumValue
		{
			get { return (double)GetValue (MinimumValueProperty); }
			set { SetValue (MinimumValueProperty, value); }
		}


		static void OnValueChanged (BindableObject obj, object oldValue, object newValue)
		{
			var control = (obj as SettingsProgressItem);

			var cleanValue = roundSliderValue(control.slider.Value, control.MinimumValue);

			// A Value set from outside that differs goes to the slider unrounded, and the slider's
			// ValueChanged then snaps it and writes the result back into Value.
			if (cleanValue != (double)newValue) {
				control.slider.Value = (double)newValue;
			}
		}


		static int roundSliderValue(double value, double minValue)
		{
			// Uses banker's rounding: 47 gives 50 and 45 gives 40; with MinimumValue 55, 47 gives
			// 55.
			return (int)Math.Max(Math.Round (value / 10) * 10, minValue);
		}
	}
}
