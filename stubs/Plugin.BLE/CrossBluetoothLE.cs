// Stand-in for Plugin.BLE's CrossBluetoothLE and its adapter: the phone's Bluetooth, always on, whose
// scans find the simulated fixtures of fixtures.json (see SimulatedFixture.cs).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new BluetoothLE();
    }

    internal class BluetoothLE : IBluetoothLE
    {
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
        /// <summary>
        /// Fixed at On, and StateChanged is never raised, unlike the real plugin, which follows the
        /// phone's Bluetooth.
        /// </summary>
        public BluetoothState State => BluetoothState.On;
        public bool IsOn => State == BluetoothState.On;
        public IAdapter Adapter { get; } = new Adapter(SimulatedFixture.Load());
    }

    internal class Adapter : IAdapter
    {
        private readonly List<SimulatedFixture> fixtures;
        private CancellationTokenSource scan;

        public Adapter(List<SimulatedFixture> fixtures)
        {
            this.fixtures = fixtures;
        }

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public bool IsScanning => scan != null;
        public int ScanTimeout { get; set; } = 10000;
        public IList<IDevice> ConnectedDevices { get; } = new List<IDevice>();

        /// <summary>
        /// Each fixture in range is heard shortly after the other; the task ends when the scan
        /// times out or is stopped.
        /// </summary>
        public async Task StartScanningForDevicesAsync()
        {
            var mine = scan = new CancellationTokenSource();
            try
            {
                foreach (var fixture in fixtures)
                {
                    await Task.Delay(200, mine.Token);
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = fixture });
                }
                await Task.Delay(ScanTimeout, mine.Token);
            }
            catch (OperationCanceledException)
            {
            }
            if (scan == mine)
            {
                scan = null;
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            scan?.Cancel();
            scan = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Never fails and never raises DeviceConnectionLost, and any IDevice that is not a
        /// SimulatedFixture gives an InvalidCastException.
        /// </summary>
        public async Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters)
        {
            await Task.Delay(100);
            ((SimulatedFixture)device).Connect();
            ConnectedDevices.Add(device);
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            if (ConnectedDevices.Remove(device))
            {
                ((SimulatedFixture)device).Disconnect();
            }
            return Task.CompletedTask;
        }
    }
}
