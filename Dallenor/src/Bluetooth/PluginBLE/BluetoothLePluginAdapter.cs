using System.Collections.Generic;
using Dallenor.Bluetooth.PluginBLE;
using Dallenor.Utils;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using System;
using System.Threading.Tasks;

namespace Dallenor.Bluetooth.PluginBLE
{
	/// <summary>
	/// Bluetooth LE (BLE) adapter for sci-fire/Plugin.BLE library.
	/// </summary>
	internal class BluetoothLePluginAdapter : IBluetoothAdapterImpl
	{
		/// <summary>
		/// Occurs when a nearby BLE device is discovered.
		/// </summary>
		public event DeviceDiscovered DeviceDiscoveredEvent;

		/// <summary>
		/// Occurs when the bluetooth state changes.
		/// </summary>
		public event StateChanged StateEvent;

		/// <summary>
		/// Occurs when a BLE device is disconnected unexpectedly.
		/// </summary>
		public event DeviceConnectionLost DeviceConnectionLostEvent;

		/// <summary>
		/// Holds only devices whose connect succeeded. It is used to map plugin loss events back to
		/// our wrappers.
		/// </summary>
		private List<BluetoothLePluginDevice> connectedDevices = new List<BluetoothLePluginDevice>();

		private IAdapter adapter;
		/// <summary>
		/// Gets the plugin adapter instance.
		/// </summary>
		/// <value>The plugin adapter instance.</value>
		public IAdapter PluginAdapter
		{
			get { return adapter; }
		}

		private IBluetoothLE ble;
		/// <summary>
		/// Gets the plugin bluetooth LE instance.
		/// </summary>
		/// <value>The plugin bluetooth LE instance.</value>
		public IBluetoothLE PluginBLE
		{
			get { return ble; }
		}

		/// <summary>
		/// Gets a value indicating whether a bluetooth adapter is available.
		/// </summary>
		/// <value><c>true</c> if is available; otherwise, <c>false</c>.</value>
		public bool IsAvailable
		{
			get { return adapter != null && ble != null; }
		}

		/// <summary>
		/// Gets a value indicating whether adapter is scanning devices.
		/// </summary>
		/// <value><c>true</c> if is scanning devices; otherwise, <c>false</c>.</value>
		public bool IsScanningDevices
		{
			get { return adapter.IsScanning; }
		}

		/// <summary>
		/// Gets the current bluetooth state.
		/// </summary>
		/// <value>The state.</value>
		public State State
		{
			get
			{
				return mapState(ble.State);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BluetoothLePluginAdapter" /> class.
		/// </summary>
		public BluetoothLePluginAdapter()
		{
			this.adapter = CrossBluetoothLE.Current.Adapter;
			this.ble = CrossBluetoothLE.Current;
			// Each scan stops on its own after 20 seconds.
			adapter.ScanTimeout = 20000;
			adapter.DeviceDiscovered += onDeviceDiscovered;
			adapter.DeviceConnectionLost += onDeviceConnectionLost;
			ble.StateChanged += onStateChanged;
		}

		/// <summary>
		/// Sets adapter to scan devices.
		/// </summary>
		public async Task StartScanningDevicesAsync()
		{
			await TaskUtils.AwaitTaskOnMainThreadAsync(adapter.StartScanningForDevicesAsync());
		}

		/// <summary>
		/// Stops scanning devices.
		/// </summary>
		public async Task StopScanningForDevicesAsync()
		{
			await TaskUtils.AwaitTaskOnMainThreadAsync(adapter.StopScanningForDevicesAsync());
		}

		/// <summary>
		/// Called when a device is connected.
		/// </summary>
		/// <param name="device">Device info.</param>
		public void OnDeviceConnected(BluetoothLePluginDevice device)
		{
			connectedDevices.Add(device);
		}

		/// <summary>
		/// Called when a device is disconnected.
		/// </summary>
		/// <param name="device">Device info.</param>
		public void OnDeviceDisconnected(BluetoothLePluginDevice device)
		{
			connectedDevices.Remove(device);
		}

		/// <summary>
		/// Called when an advertising BLE device is discovered.
		/// </summary>
		private async void onDeviceDiscovered(object sender, DeviceEventArgs e)
		{
			var deviceInfo = BLEProfile.GetDeviceInfo(e.Device.Name, e.Device.AdvertisementRecords);
			if (deviceInfo != null)
			{
				// The wrapper is built before the display name is set, so the name is filled in
				// before the event fires.
				var device = new BluetoothLePluginDevice(this, e.Device, deviceInfo.OriginalName, deviceInfo.IsNameChangingSupported);

				// Load custom name from database
				if (string.IsNullOrEmpty(deviceInfo.CustomName))
				{
					try
					{
						// async void handler: events may be raised out of discovery order while
						// lookups are pending.
						device.DisplayName = await DataManager.DefaultManager.GetBLEDeviceCustomName(device.Name);
					}
					catch
					{
						Logger.W("Couldn't get display name for " + device.Name);
						device.DisplayName = deviceInfo.OriginalName;
					}
				}
				else
				{
					device.DisplayName = deviceInfo.CustomName;
				}

				DeviceDiscoveredEvent?.Invoke(device);
			}
		}

		/// <summary>
		/// Called when a BLE device is disconnected unexpectedly.
		/// </summary>
		private void onDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
		{
			Plugin.BLE.Abstractions.Contracts.IDevice device = e.Device;
			// Walks backwards so entries can be removed while iterating. Every wrapper for the
			// lost device is removed and reported.
			for (int i = connectedDevices.Count - 1; i >= 0; i--)
			{
				if (connectedDevices[i].PluginDevice == device)
				{
					var deviceCopy = connectedDevices[i];
					connectedDevices.RemoveAt(i);
					DeviceConnectionLostEvent?.Invoke(deviceCopy);
				}
			}
		}

		/// <summary>
		/// Called when bluetooth state changes.
		/// </summary>
		private void onStateChanged(object sender, BluetoothStateChangedArgs e)
		{
			StateEvent?.Invoke(mapState(e.NewState));
		}

		/// <summary>
		/// Maps plugin bluetooth state to library bluetooth state.
		/// </summary>
		/// <returns>Library state.</returns>
		/// <param name="state">Plugin state.</param>
		private State mapState(BluetoothState state)
		{
			switch (state)
			{
				case BluetoothState.Unavailable:
					return State.Unavailable;
				case BluetoothState.Unauthorized:
					return State.Unauthorized;
				case BluetoothState.TurningOn:
					return State.TurningOn;
				case BluetoothState.On:
					return State.On;
				case BluetoothState.TurningOff:
					return State.TurningOff;
				case BluetoothState.Off:
					return State.Off;
            }
			// Plugin states not listed here map to Unknown.
			return State.Unknown;
		}
	}
}
