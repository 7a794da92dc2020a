/*
 * Delivers string messages to receivers held only by weak reference, through one shared instance;
 * each send is posted to the UI thread and prunes receivers that have been collected.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Dallenor.Models;

namespace Dallenor.Utils
{
	public class BroadcastManager
	{
		static BroadcastManager instance = new BroadcastManager();
		public static BroadcastManager Instance
		{
			get
			{
				return instance;
			}
		}

		private BroadcastManager()
		{
		}

		private List<WeakReference<BroadcastReceiver>> receivers = new List<WeakReference<BroadcastReceiver>>();

		/// <summary>
		/// There is no duplicate check, so a receiver registered twice is notified twice.
		/// </summary>
		public void RegisterWeak(BroadcastReceiver receiver)
		{
			receivers.Add(new WeakReference<BroadcastReceiver>(receiver));
		}

		public void SendMessage(String message)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Walking backwards lets RemoveAt drop dead entries without skipping any.
				for (int i = receivers.Count - 1; i >= 0; --i)
				{
					BroadcastReceiver receiver;
					if (receivers[i].TryGetTarget(out receiver))
					{
						receiver.OnBroadcastReceived(message);
					}
					else {
						receivers.RemoveAt(i);
					}
				}
			});
		}

	}
}
