/*
 * Builds one row of the sensor list in code: a view cell whose view is a vertical stack with
 * reordering controls above a five-row, three-column grid holding an image, name, description, a
 * type line and an arrow. Bindings draw on two sources: the cell's BindingContext, which is the
 * row item, and the BindingContext of the element named "ParentPage", found in the parents' name
 * scopes. Styles, colors and converters are looked up in the parents' resources first, then the
 * application's. parentValues must be filled before LoadDataTemplate runs, because both lookups
 * iterate it.
 */
using Dallenor.Controls;
using Dallenor.Strings;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Dallenor.Views
{
    public partial class SensorList : EditContentPage {
        private sealed partial class SensorRowTemplate {
            /// <summary>
            /// Parent objects searched in array order by FindByName and FindResource; a null array
            /// makes either lookup throw on its foreach.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a new cell, a new set of controls and a new name scope, so no two
            /// rows share an element.
            /// </summary>
            internal object LoadDataTemplate() {
                var scope = new NameScope();
                // Null when no parent scope knows the name; the bindings below that use parentPage
                // read page-level state and commands rather than the row item.
                var parentPage = FindByName("ParentPage");

                var cell = new SensorViewCell();
                cell.SetBinding(SensorViewCell.EditModeEnabledProperty, new Binding("BindingContext.IsEditModeEnabled", source: parentPage));

                var stack = new SensorStackLayout {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0d
                };
                // Tracks the cell's BindingContext, so the stack's item changes whenever the cell
                // is given a different row item.
                stack.SetBinding(SensorStackLayout.ItemProperty, new Binding("BindingContext", source: cell));

                var reorderingControls = new ReorderingControls {
                    Padding = new Thickness(0, 20, 5, 0)
                };
                // Visibility, command and list come from the page, while the item and its first,
                // last and visible flags come from the row, so the controls can act on this item
                // within the page's list.
                reorderingControls.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsEditModeEnabled", source: parentPage));
                reorderingControls.SetBinding(ReorderingControls.OrderCommandProperty, new Binding("BindingContext.OrderCommand", source: parentPage));
                reorderingControls.SetBinding(ReorderingControls.ListProperty, new Binding("BindingContext.UIElements", source: parentPage));
                reorderingControls.SetBinding(ReorderingControls.ItemProperty, new Binding("BindingContext", source: cell));
                reorderingControls.SetBinding(ReorderingControls.UIIsVisibleProperty, new Binding("BindingContext.UIIsVisible", source: cell));
                reorderingControls.SetBinding(ReorderingControls.UIIsLastItemProperty, new Binding("BindingContext.UIIsLastItem", source: cell));
                reorderingControls.SetBinding(ReorderingControls.UIIsFirstItemProperty, new Binding("BindingContext.UIIsFirstItem", source: cell));
                stack.Children.Add(reorderingControls);

                var grid = new DisabledGrid {
                    RowSpacing = 0d,
                    ColumnSpacing = 0d,
                    Padding = new Thickness(15, 0, 15, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(grid, 1);
                // Has no explicit source, so it resolves against the BindingContext the grid
                // inherits as part of the cell's view, which is the row item.
                grid.SetBinding(DisabledGrid.StateVisibleProperty, new Binding("UIIsVisible"));
                // The unboxing cast throws if the resource is missing, because FindResource then
                // returns null.
                grid.BackgroundColor = (Color)FindResource("SensorListBackground");

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ItemTappedCommand", source: parentPage));
                // The "." path hands the row item itself to the page's ItemTappedCommand.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                // Fixed 75-unit image column, a star text column taking the leftover width, and a
                // fixed 20-unit arrow column.
                var firstColumn = new ColumnDefinition { Width = new GridLength(75) };
                var secondColumn = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                var thirdColumn = new ColumnDefinition { Width = new GridLength(20) };
                grid.ColumnDefinitions.Add(firstColumn);
                grid.ColumnDefinitions.Add(secondColumn);
                grid.ColumnDefinitions.Add(thirdColumn);

                // The star rows at the top and bottom split the leftover height, which centres
                // rows 1 to 3 vertically. For example, a 100-unit grid with a 16-unit type row
                // leaves 100 - 21 - 18 - 16 = 45, so each padding row gets 22.5.
                var firstRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                var nameRow = new RowDefinition { Height = new GridLength(21) };
                var descriptionRow = new RowDefinition { Height = new GridLength(18) };
                var typeRow = new RowDefinition { Height = GridLength.Auto };
                var lastRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                grid.RowDefinitions.Add(firstRow);
                grid.RowDefinitions.Add(nameRow);
                grid.RowDefinitions.Add(descriptionRow);
                grid.RowDefinitions.Add(typeRow);
                grid.RowDefinitions.Add(lastRow);

                var sensorImage = new CachedImage {
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 57d,
                    HeightRequest = 54d
                };
                sensorImage.SetBinding(CachedImage.SourceProperty, new Binding("Image"));
                Grid.SetColumn(sensorImage, 0);
                Grid.SetRow(sensorImage, 1);
                // Spans the name, description and type rows, so the image sits beside all three.
                Grid.SetRowSpan(sensorImage, 3);
                grid.Children.Add(sensorImage);

                var nameLabel = new Label {
                    Style = (Style)FindResource("SensorListName"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 1);
                grid.Children.Add(nameLabel);

                var descriptionLabel = new Label {
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetColumn(descriptionLabel, 1);
                Grid.SetRow(descriptionLabel, 2);
                grid.Children.Add(descriptionLabel);

                // Occupies grid row 3, the same cell as bleStack; which one shows depends on
                // IsBLE.
                var vlpStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 4d
                };
                Grid.SetColumn(vlpStack, 1);
                Grid.SetRow(vlpStack, 3);
                // Visibility comes from IsBLE passed through the "negateConverter" resource,
                // whereas bleStack binds IsBLE directly.
                vlpStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBLE", converter: (IValueConverter)FindResource("negateConverter")));

                var vlpImage = new CachedImage {
                    WidthRequest = 9d,
                    Source = ImageSource.FromFile("ic_bold_list.png")
                };
                vlpStack.Children.Add(vlpImage);

                // The text is resolved once, while the row is built, and does not update later.
                var vlpLabel = new Label {
                    Text = (string)GetLocalizedString("SensorListVlpProgramming"),
                    Style = (Style)FindResource("SensorListType"),
                    VerticalOptions = LayoutOptions.Center
                };
                vlpStack.Children.Add(vlpLabel);
                grid.Children.Add(vlpStack);

                var bleStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 4d
                };
                Grid.SetColumn(bleStack, 1);
                Grid.SetRow(bleStack, 3);
                // Shown when the row item's IsBLE is true; its labels take their text from the
                // page, so every BLE row shows the same wording.
                bleStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBLE"));

                var bleVlpImage = new CachedImage {
                    WidthRequest = 9d,
                    Source = ImageSource.FromFile("ic_bold_list.png")
                };
                bleStack.Children.Add(bleVlpImage);

                var vlpOrProgrammingLabel = new SensorTypeLabel {
                    Style = (Style)FindResource("SensorListType"),
                    VerticalOptions = LayoutOptions.Center
                };
                // The text binds to the page's VlpOrProgrammingText, not to the row item.
                vlpOrProgrammingLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.VlpOrProgrammingText", source: parentPage));
                bleStack.Children.Add(vlpOrProgrammingLabel);

                var bluetoothImage = new CachedImage {
                    WidthRequest = 9d,
                    Source = ImageSource.FromFile("ic_bluetooth_list.png")
                };
                bleStack.Children.Add(bluetoothImage);

                var bleProgrammingLabel = new SensorTypeLabel {
                    Style = (Style)FindResource("SensorListType"),
                    VerticalOptions = LayoutOptions.Center
                };
                bleProgrammingLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.BLEProgrammingText", source: parentPage));
                bleStack.Children.Add(bleProgrammingLabel);

                var diagnosticsImage = new CachedImage {
                    WidthRequest = 9d,
                    Source = ImageSource.FromFile("ic_stethoscope_list.png")
                };
                // The icon and the label below share the page's IsDiagnosticsModeEnabled flag, so
                // they appear and disappear together.
                diagnosticsImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsDiagnosticsModeEnabled", source: parentPage));
                bleStack.Children.Add(diagnosticsImage);

                var diagnosticsLabel = new SensorTypeLabel {
                    Text = (string)GetLocalizedString("SensorListFixtureDiagnostics"),
                    Style = (Style)FindResource("SensorListType"),
                    VerticalOptions = LayoutOptions.Center
                };
                diagnosticsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsDiagnosticsModeEnabled", source: parentPage));
                bleStack.Children.Add(diagnosticsLabel);
                grid.Children.Add(bleStack);

                var arrowImage = new CachedImage {
                    Source = ImageSource.FromFile("ic_list_arrow.png"),
                    WidthRequest = 11d,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(arrowImage, 2);
                Grid.SetRow(arrowImage, 1);
                // Like the sensor image, it spans rows 1 to 3 so the arrow is vertically centred
                // beside the text.
                Grid.SetRowSpan(arrowImage, 3);
                grid.Children.Add(arrowImage);

                stack.Children.Add(grid);

                ((INameScope)scope).RegisterName("cell", cell);
                ((INameScope)scope).RegisterName("reorderingControls", reorderingControls);
                // Gives every element built here the same scope, so a name lookup from any of them
                // finds "cell" and "reorderingControls".
                foreach (var element in new BindableObject[] {
                    cell, stack, reorderingControls, grid, tap,
                    firstColumn, secondColumn, thirdColumn,
                    firstRow, nameRow, descriptionRow, typeRow, lastRow,
                    sensorImage, nameLabel, descriptionLabel,
                    vlpStack, vlpImage, vlpLabel,
                    bleStack, bleVlpImage, vlpOrProgrammingLabel, bluetoothImage, bleProgrammingLabel,
                    diagnosticsImage, diagnosticsLabel, arrowImage }) {
                    NameScope.SetNameScope(element, scope);
                }

                // The stack is attached as the cell's view only after all children and bindings
                // are in place.
                cell.View = stack;
                return cell;
            }

            /// <summary>
            /// Returns the first match in parentValues order. Parents that are not BindableObject,
            /// or that have no name scope, are skipped, and null is returned when nothing matches.
            /// </summary>
            private object FindByName(string name) {
                foreach (var parent in parentValues) {
                    var bindable = parent as BindableObject;
                    if (bindable == null)
                        continue;
                    var parentScope = NameScope.GetNameScope(bindable);
                    if (parentScope == null)
                        continue;
                    var found = parentScope.FindByName(name);
                    if (found != null)
                        return found;
                }
                return null;
            }

            /// <summary>
            /// Only each parent's own Resources is checked, in parentValues order, and then the
            /// current application's. The result is null when no source has the key, so callers
            /// that cast to a value type such as Color will throw.
            /// </summary>
            private object FindResource(string key) {
                object value;
                foreach (var parent in parentValues) {
                    var element = parent as VisualElement;
                    if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                        return value;
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }

            private static object GetLocalizedString(string key) {
                var extension = new GetString { Text = key };
                // Runs the GetString markup extension with a fresh service provider, so the result
                // is whatever GetString produces for the key.
                return ((IMarkupExtension)extension).ProvideValue(new Xamarin.Forms.Xaml.Internals.XamlServiceProvider());
            }
        }
    }
}
