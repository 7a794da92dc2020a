using Dallenor.Backend;
using Dallenor.Models;
using Dallenor.Utilities.Connectivity;
using Dallenor.ViewModels.Messages;
using Dallenor.Controls;
using System;
using Xamarin.Forms;

namespace Dallenor.Views
{
	/// <summary>Content page of all sensors</summary>
	public partial class SensorList : EditContentPage
	{
		/// <summary>
		/// Subscribes to the cancelling sync messages and constructs the view
		/// </summary>
		public SensorList()
		{
			// Content is cast to LoadableListTemplate<Sensor> with a direct cast, so a different
			// Content type throws when the cancel message arrives.
			MessagingCenter.Subscribe<DallenorApi, string>(this, MessageCenterKeys.CancellingSync,
				(sender, arg) => ((LoadableListTemplate<Sensor>)Content).IsLoading = false);
		}
	}
}
