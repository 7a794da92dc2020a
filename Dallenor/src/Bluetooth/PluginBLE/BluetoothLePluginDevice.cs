using System;
using System.Linq;
using System.Threading.Tasks;
using Dallenor.Utils;
using Plugin.BLE.Abstractions;

namespace Dallenor.Bluetooth.PluginBLE
{
	/// <summary>
	/// Implementation of IDevice for BLE plugin.
	/// </summary>
	internal class BluetoothLePluginDevice : IDevice
	{
		private BluetoothLePluginAdapter adapterImpl;
		private Plugin.BLE.Abstractions.Contracts.IDevice device;
		private string name;

		/// <summary>
		/// Initializes a new instance of the <see cref="BluetoothLePluginDevice"/> class.
		/// </summary>
		/// <param name="adapterImpl">BLE plugin adapter instance.</param>
		/// <param name="device">BLE plugin device info.</param>
		/// <param name="originalName">Original name.</param>
		/// <param name="nameChangingSupported">Name changing supported.</param>
		public BluetoothLePluginDevice(BluetoothLePluginAdapter adapterImpl, Plugin.BLE.Abstractions.Contracts.IDevice device, string originalName, bool nameChangingSupported)
		{
			this.adapterImpl = adapterImpl;
			this.device = device;
			this.name = originalName;
			this.IsNameChangingSupported = nameChangingSupported;
		}

		private bool isConnected()
		{
			var devices = adapterImpl.PluginAdapter.ConnectedDevices;
			// A device counts as connected only if the plugin lists it and Bluetooth is still on.
			return devices != null && devices.Contains(device) && adapterImpl.PluginBLE.IsOn;
		}

		/// <summary>
		/// Gets the device info.
		/// </summary>
		/// <value>The device info.</value>
		public Plugin.BLE.Abstractions.Contracts.IDevice PluginDevice
		{
			get { return device; }
		}

		public string DisplayName { get; set; }
		public bool IsNameChangingSupported { get; private set; }

		/// <summary>
		/// Device name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Received signal strength indicator.
		/// </summary>
		public double Rssi
		{
			get { return device.Rssi; }
		}

		/// <summary>
		/// Connects to the device asynchronously.
		/// </summary>
		/// <returns>The connected device.</returns>
		public async Task<bool> ConnectAsync()
		{
			// When Bluetooth is off, this returns false with no connect attempt and no exception.
			if (adapterImpl.PluginBLE.IsOn)
			{
				var parameters = new ConnectParameters();
				Task connectTask = TaskUtils.AwaitTaskOnMainThreadAsync(adapterImpl.PluginAdapter.ConnectToDeviceAsync(device, parameters));

				// Wait for the connect task or timeout
				if (await TaskUtils.TaskWithTimeout(connectTask, 5000) != connectTask)
				{
					// Connect has timed out. An exception will be thrown if we don't 
					// disconnect the other perpetual connect attempt.
					await TaskUtils.AwaitTaskOnMainThreadAsync(
						adapterImpl.PluginAdapter.DisconnectDeviceAsync(device));
					throw new Exception("connect timeout");
				}

				if (isConnected())
				{
					// Registered only after the plugin confirms the link, so loss events can find
					// this wrapper.
					adapterImpl.OnDeviceConnected(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Disconnects from the device asynchronously.
		/// </summary>
		public async Task DisconnectAsync()
		{
			try
			{
				await TaskUtils.AwaitTaskOnMainThreadAsync(
					adapterImpl.PluginAdapter.DisconnectDeviceAsync(device));
			}
			catch (Exception e)
			{
				Logger.W("Disconnecting device failed: " + e.Message);
			}
			// Always deregistered, even if the plugin disconnect throws.
			adapterImpl.OnDeviceDisconnected(this);
		}

		/// <summary>
		/// Gets an service with the specified UUID.
		/// </summary>
		/// <returns>The service.</returns>
		/// <param name="uuid">Uuid.</param>
		public async Task<IBluetoothService> GetServiceAsync(string uuid)
		{
			if (!isConnected())
			{
				return null;
			}
			var getServiceTask = TaskUtils.AwaitTaskOnMainThreadAsync(device.GetServiceAsync(new Guid(uuid)));
			// A lookup that takes longer than 6 seconds returns null, which callers treat as the
			// service being absent.
			if (await TaskUtils.TaskWithTimeout(getServiceTask, 6000) == getServiceTask)
			{
				var plugService = getServiceTask.Result;
				if (plugService != null)
				{
					return new BluetoothLePluginService(plugService);
				}
			}
			return null;
		}
	}
}
