/*
 * Describes a platform-independent Bluetooth stack. The adapter scans for devices and reports
 * state changes, discovered devices and lost connections through events. Devices connect and
 * expose services looked up by UUID. Characteristics read, write and push value updates. A
 * service's characteristics are fetched with a Connection, which also carries an IEncryption and
 * raises an event on disconnection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dallenor.Bluetooth
{
    public delegate void DeviceDiscovered(IDevice device);

    public delegate void DeviceConnectionLost(IDevice device);

    /// <summary>
    /// Generic error callback that pairs caller-defined context with the exception.
    /// </summary>
    public delegate void ErrorCallback<TExtras>(TExtras extras, System.Exception e);

    public interface IBluetoothAdapterImpl
    {
        bool IsAvailable { get; }

        event StateChanged StateEvent;
        event DeviceDiscovered DeviceDiscoveredEvent;
        event DeviceConnectionLost DeviceConnectionLostEvent;

        State State { get; }
        bool IsScanningDevices { get; }

        Task StartScanningDevicesAsync();
        Task StopScanningForDevicesAsync();
    }

    public interface IDevice
    {
        string Name { get; }
        string DisplayName { get; set; }
        double Rssi { get; }
        bool IsNameChangingSupported { get; }
        /// <summary>
        /// Resolves to whether the connection attempt succeeded.
        /// </summary>
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        /// <summary>
        /// The uuid string selects which service of the device is returned.
        /// </summary>
        Task<IBluetoothService> GetServiceAsync(string uuid);
    }

    public interface IBluetoothService
    {
        string Name { get; }
        Task<List<ICharacteristic>> GetCharacteristicsAsync(Connection connection);
    }

    public interface ICharacteristic
    {
        string Name { get; }
        string Uuid { get; }
        byte[] Value { get; }

        /// <summary>
        /// Writes the characteristic's value.
        /// </summary>
        /// <param name="data">Data to be written.</param>
        /// <returns>True on success, otherwise false.</returns>
        Task<bool> WriteAsync(byte[] data);

        /// <summary>
        /// Reads the characteristic's value.
        /// </summary>
        /// <returns>Value output</returns>
        Task<byte[]> ReadAsync();

        ///Callback invoked when the characteristic gets updated.
        event ValueUpdatedEvent ValueUpdated;

        Task StartUpdatesAsync();
        Task StopUpdatesAsync();
    }

    public enum State
	{
        Unavailable,
        Unauthorized,
        On,
        Off,
        TurningOn,
        TurningOff,
        Unknown
	}
	
    public delegate void StateChanged(State state);

    public delegate void ValueUpdatedEvent(ValueUpdatedEventArgs args);
    
    public interface Connection
    {
        event System.Action DisconnectedEvent;
        void DestroyAsync();
        /// <summary>
        /// Settable, so an encryption scheme can be attached to a connection that already exists.
        /// </summary>
        IEncryption Encryption { get; set; }
    }
    
    /// <summary>
    /// An interface-based alternative to the StateChanged delegate for receiving adapter state
    /// changes.
    /// </summary>
    public interface StateListener
    {
        void onBluetoothStateChanged(State state);
    }
}
