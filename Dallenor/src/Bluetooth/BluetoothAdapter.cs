/*
 * Lazily creates one shared adapter that wraps a plugin-backed implementation made in its private
 * constructor, and passes state, scanning and event subscriptions straight through to it. Event
 * add and remove go to the inner adapter, so handlers are stored there. Starting a scan while one
 * runs first stops the running scan.
 */
using System;
using System.Threading.Tasks;
using Dallenor.Bluetooth.PluginBLE;

namespace Dallenor.Bluetooth
{
	/// <summary>
	/// Provides interface for communication with other BLE devices.
	/// </summary>
	public class BluetoothAdapter : IBluetoothAdapterImpl
	{
		private static BluetoothAdapter instance;
		/// <summary>
		/// Gets shared instance of BluetoothAdapter.
		/// </summary>
		/// <value>The instance.</value>
		public static BluetoothAdapter Instance
		{
			get
			{
				// The shared adapter is built on the first read of Instance and reused after that.
				if (instance == null)
				{
					instance = new BluetoothAdapter();
				}
				return instance;
			}
		}

		private IBluetoothAdapterImpl impl;

		private BluetoothAdapter()
		{
			impl = new BluetoothLePluginAdapter();
		}

		public State State
		{
			get
			{
				return impl.State;
			}
		}

		public bool IsScanningDevices
		{
			get
			{
				return impl.IsScanningDevices;
			}
		}

		public bool IsAvailable
		{
			get
			{
				// Unlike State and IsScanningDevices, this checks impl for null before reading it.
				return impl != null && impl.IsAvailable;
			}
		}

		public event StateChanged StateEvent
		{
			add
			{
				impl.StateEvent += value;
			}
			remove
			{
				impl.StateEvent -= value;
			}
		}

		public event DeviceDiscovered DeviceDiscoveredEvent
		{
			add
			{
				impl.DeviceDiscoveredEvent += value;
			}
			remove
			{
				impl.DeviceDiscoveredEvent -= value;
			}
		}

		public event DeviceConnectionLost DeviceConnectionLostEvent
		{
			add
			{
				impl.DeviceConnectionLostEvent += value;
			}
			remove
			{
				impl.DeviceConnectionLostEvent -= value;
			}
		}

		public async Task StartScanningDevicesAsync()
		{
			// Stopping first means a start during a running scan begins a fresh scan instead of
			// leaving the old one going.
			if (impl.IsScanningDevices)
			{
				await impl.StopScanningForDevicesAsync();
			}
			await impl.StartScanningDevicesAsync();
		}

		public async Task StopScanningForDevicesAsync()
		{
			await impl.StopScanningForDevicesAsync();
		}
	}
}
