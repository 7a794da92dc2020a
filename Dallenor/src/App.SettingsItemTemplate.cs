/*
 * Builds in code the control template for a settings row: a one-row grid with three columns, whose
 * children are bound to the templated control's State, Title, TitleWidth, Hint and IsInputEnabled
 * properties. The switch writes IsInputEnabled back, and that one value also drives the visibility
 * bindings of the hint and the content presenter, which share the middle column. Styles and the
 * converter are read from Application.Current.Resources each time the template is built, so those
 * keys must already be there.
 */
namespace Dallenor
{
    public partial class App : Application
    {
        private static ControlTemplate CreateSettingsItemTemplate()
        {
            // The factory runs once per templated control, so each control gets its own grid and
            // children.
            return new ControlTemplate(() =>
            {
                DisabledGrid grid = new DisabledGrid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                };
                grid.SetBinding(DisabledGrid.StateProperty, new TemplateBinding("State"));

                grid.Style = (Style)Application.Current.Resources["SettingsItemContainer"];

                // Auto, star, Auto: the title and switch take their natural width, and the middle
                // column takes whatever width remains.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                RowDefinition rowDefinition = new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") };
                grid.RowDefinitions.Add(rowDefinition);

                Label titleLabel = new Label { Style = (Style)Application.Current.Resources["SettingsItemTitleBase"] };
                titleLabel.SetBinding(Label.TextProperty, new TemplateBinding("Title"));
                // The title's column is Auto, so binding WidthRequest to TitleWidth lets the
                // templated control set the width of that column.
                titleLabel.SetBinding(VisualElement.WidthRequestProperty, new TemplateBinding("TitleWidth"));
                titleLabel.SetValue(View.HorizontalOptionsProperty, new LayoutOptionsConverter().ConvertFromInvariantString("Start"));
                titleLabel.SetValue(View.VerticalOptionsProperty, new LayoutOptionsConverter().ConvertFromInvariantString("Center"));
                titleLabel.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(titleLabel);

                AnimatedLabel hintLabel = new AnimatedLabel { Style = (Style)Application.Current.Resources["SettingsItemHint"] };
                hintLabel.SetValue(Grid.ColumnProperty, 1);
                // The hint binds IsInputEnabled through the negateConverter resource, while the
                // presenter below binds it directly. With IsInputEnabled false, the hint gets the
                // converted value and the presenter gets false.
                hintLabel.SetBinding(AnimatedLabel.StateVisibleProperty,
                    new TemplateBinding("IsInputEnabled",
                                        converter: (IValueConverter)Application.Current.Resources["negateConverter"]));
                hintLabel.SetBinding(Label.TextProperty, new TemplateBinding("Hint"));
                hintLabel.SetValue(View.VerticalOptionsProperty, new LayoutOptionsConverter().ConvertFromInvariantString("Fill"));
                hintLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                grid.Children.Add(hintLabel);

                var controlContainer = new AnimatedContentPresenter();
                controlContainer.SetValue(Grid.ColumnProperty, 1);
                controlContainer.SetBinding(AnimatedContentPresenter.StateVisibleProperty,
                    new TemplateBinding("IsInputEnabled"));
                controlContainer.SetValue(View.VerticalOptionsProperty, new LayoutOptionsConverter().ConvertFromInvariantString("Fill"));
                grid.Children.Add(controlContainer);

                Switch inputSwitch = new Switch();
                inputSwitch.SetValue(Grid.ColumnProperty, 2);
                inputSwitch.SetValue(View.HorizontalOptionsProperty, new LayoutOptionsConverter().ConvertFromInvariantString("End"));
                // The binding is TwoWay, so toggling the switch writes IsInputEnabled on the
                // templated control. That change re-evaluates both StateVisible bindings above.
                inputSwitch.SetBinding(Switch.IsToggledProperty, new TemplateBinding("IsInputEnabled", BindingMode.TwoWay));
                inputSwitch.SetValue(View.VerticalOptionsProperty, new LayoutOptionsConverter().ConvertFromInvariantString("Center"));
                // The 10-unit left margin keeps the switch apart from the middle column.
                inputSwitch.SetValue(View.MarginProperty, new ThicknessTypeConverter().ConvertFromInvariantString("10,0,0,0"));
                grid.Children.Add(inputSwitch);

                return grid;
            });
        }
    }
}
