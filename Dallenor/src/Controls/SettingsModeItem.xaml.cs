/*
 * A XAML-built settings row whose Title and Hint properties pass straight through to the text of
 * its named title and hint elements.
 */
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dallenor.Controls
{
	public partial class SettingsModeItem : DisabledGrid
	{
		public SettingsModeItem()
		{
			// Runs first so the title and hint fields exist before either property is used.
			InitializeComponent();
		}

		public string Title
		{
			get => title.Text;
			set => title.Text = value;
		}

		public string Hint
		{
			get => hint.Text;
			set => hint.Text = value;
		}
	}
}
