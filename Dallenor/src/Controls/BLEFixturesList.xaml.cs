/*
 * Code-behind for a compiled-XAML popup layout that loads its markup and exposes the StackLayout
 * named there.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

using Dallenor.Strings;

namespace Dallenor.Controls
{
  [XamlCompilation (XamlCompilationOptions.Compile)]	
  public partial class BLEFixturesList : PopupLayout
  {
    public BLEFixturesList()
    {
      // Populates the XAML-named fields, so ItemsContainer is non-null once construction finishes.
      InitializeComponent();
    }

    public StackLayout ItemsContainer
    {
      get
      {
        return this.itemsContainer;
      }
    }
  }
}
