// Stand-in for Plugin.BLE's abstractions (Plugin.BLE.Abstractions and its sub-namespaces): the contracts,
// records, enums and event arguments the app uses; CrossBluetoothLE.cs and SimulatedFixture.cs implement them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    public enum BluetoothState { Unknown, Unavailable, Unauthorized, TurningOn, On, TurningOff, Off }

    /// <summary>Values are the advertising data types of the Bluetooth assigned numbers.</summary>
    public enum AdvertisementRecordType { CompleteLocalName = 0x09, ManufacturerSpecificData = 0xFF }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdvertisementRecordType Type { get; }
        public byte[] Data { get; }
    }

    public struct ConnectParameters
    {
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        event EventHandler<BluetoothStateChangedArgs> StateChanged;
        BluetoothState State { get; }
        bool IsOn { get; }
        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        bool IsScanning { get; }
        int ScanTimeout { get; set; }
        IList<IDevice> ConnectedDevices { get; }
        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        string Name { get; }
        int Rssi { get; }
        IList<AdvertisementRecord> AdvertisementRecords { get; }
        Task<IService> GetServiceAsync(Guid id);
    }

    public interface IService
    {
        string Name { get; }
        Task<IList<ICharacteristic>> GetCharacteristicsAsync();
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        string Name { get; }
        string Uuid { get; }
        /// <summary>The last value read or notified, as it came over the air.</summary>
        byte[] Value { get; }
        Task<byte[]> ReadAsync();
        Task<bool> WriteAsync(byte[] data);
        Task StartUpdatesAsync();
        Task StopUpdatesAsync();
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class DeviceErrorEventArgs : DeviceEventArgs
    {
    }

    public class BluetoothStateChangedArgs : System.EventArgs
    {
        public BluetoothState NewState { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    /// <summary>A read the fixture refused (it is locked until its PIN is given).</summary>
    internal class CharacteristicReadException : Exception
    {
        public CharacteristicReadException(string message) : base(message) { }
    }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    internal static class ByteArrayExtensions
    {
        /// <summary>Bytes as decimal numbers, for the fixtures' printout.</summary>
        public static string ToText(this byte[] bytes) => string.Join(",", bytes);
    }
}
