/*
 * List view that recycles row cells on Android, retains them on other platforms, and takes its
 * background from the WindowBackground resource.
 */
namespace Dallenor.Controls
{
	using Xamarin.Forms;
     
	public class RecycleListView : ListView
	{
		public RecycleListView() : base(Device.OS == TargetPlatform.Android 
			? ListViewCachingStrategy.RecycleElement : ListViewCachingStrategy.RetainElement)
		{
			BackgroundColor = (Color)Application.Current.Resources["WindowBackground"];
		}
	}
}
