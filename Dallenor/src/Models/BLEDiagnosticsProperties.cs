/*
 * Decodes raw diagnostics values read from a BLE device into typed properties.
 * CreateDiagnosticsCharacteristics lists the characteristic keys to read. The caller collects
 * their bytes in a dictionary keyed by those same UUIDs and passes it to the constructor, which
 * decodes each entry with one of four readers. A property stays null when the dictionary is null,
 * its key is missing or its value is null. The byte, text and version readers also give null when
 * the length doesn't fit them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dallenor.Bluetooth;

namespace Dallenor.Models
{
    internal class BLEDiagnosticsProperties
    {
        /// <summary>
        /// Builds a new list on each call, so a caller can change it freely. The entries are the
        /// same keys the constructor decodes.
        /// </summary>
        public static List<string> CreateDiagnosticsCharacteristics()
        {
            return new List<string>
            {
                BLEProfile.CHARACTERISTIC_LIFETIME_USAGE_TOTAL_UUID, // AcqLifetimeUsageSensor
                BLEProfile.CHARACTERISTIC_FIXTURE_TEMPERATURE_UUID, // AcqThermalTempFixtureSensor
                BLEProfile.CHARACTERISTIC_THERMAL_FOLDBACK_ENGAGED_UUID, // AcqThermalFoldbackEngaged
                BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_FIRMWARE_VERSION, // AcqRenMcuVersion
                BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_BLE_SOC_FIRMWARE_VERSION, // AcqBleSysInfoBleProfchipmodelnumber
                BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_SENSOR_FIRMWARE_VERSION, // AcqRenMcuCurrentVersion
                BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_HARDWARE_PART_NUMBER, // AcqBleSysInfoHwchipmodelnumber
                BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_SENSOR_HW_PART_NUMBER // AcqRenMcuPartNum
            };
        }

        /// <summary>
        /// A null dictionary leaves every property null instead of throwing.
        /// </summary>
        public BLEDiagnosticsProperties(Dictionary<string, byte[]> values)
        {
            if (values != null)
            {
                LifetimeUsage = readIntBytes(values, BLEProfile.CHARACTERISTIC_LIFETIME_USAGE_TOTAL_UUID); // AcqLifetimeUsageSensor
                CurrentFixtureTemperature = readByte(values, BLEProfile.CHARACTERISTIC_FIXTURE_TEMPERATURE_UUID); // AcqThermalTempFixtureSensor
                TermalFoldbackEngaged = readByte(values, BLEProfile.CHARACTERISTIC_THERMAL_FOLDBACK_ENGAGED_UUID); // AcqThermalFoldbackEngaged
                FirmwareRenesasMcu = readVersion4Bytes(values, BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_FIRMWARE_VERSION); // AcqRenMcuVersion -- hardware
                FirmwareBleModule = readAsciiBytes(values, BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_BLE_SOC_FIRMWARE_VERSION); // AcqBleSysInfoBleProfchipserial
                FirmwareSensor = readVersion4Bytes(values, BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_SENSOR_FIRMWARE_VERSION); // AcqRenMcuCurrentVersion
                HardwarePartSmartHub = readAsciiBytes(values, BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_HARDWARE_PART_NUMBER); // AcqBleSysInfoHwchipmodelnumber
                HardwarePartSensor = readAsciiBytes(values, BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_SENSOR_HW_PART_NUMBER); // AcqRenMcuPartNum
            }
        }

        /// <summary>
        /// Null when the characteristic was absent or its bytes could not be decoded by the
        /// matching reader.
        /// </summary>
        public int? LifetimeUsage { get; }
        public int? CurrentFixtureTemperature { get; }
        public int? TermalFoldbackEngaged { get; }

        /// <summary>
        /// FirmwareRenesasMcu and FirmwareSensor hold dot-joined byte numbers, while
        /// FirmwareBleModule and the part numbers below hold ASCII text.
        /// </summary>
        public string FirmwareRenesasMcu { get; }
        public string FirmwareBleModule { get; }
        public string FirmwareSensor { get; }

        public string HardwarePartSmartHub { get; }
        public string HardwarePartSensor { get; }

        /// <summary>
        /// Widens short arrays to four bytes by appending zeros before conversion. An empty array
        /// becomes four zero bytes and so yields a value, not null. Arrays longer than four bytes
        /// are passed on unchanged.
        /// </summary>
        private int? readIntBytes(Dictionary<string, byte[]> values, string key)
        {
            if (values.ContainsKey(key))
            {
                byte[] bytes = values[key];
                if (bytes != null)
                {
                    // Little-endian, so a shorter value is padded with zeros at the high end.
                    Array.Resize(ref bytes, Math.Max(bytes.Length, 4));
                    return Utils.BytesUtils.ConverFromLittleEndian(bytes);
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts only a value of exactly one byte, returned unsigned in the range 0 to 255. Any
        /// other length gives null.
        /// </summary>
        private int? readByte(Dictionary<string, byte[]> values, string key)
        {
            if (values.ContainsKey(key))
            {
                byte[] bytes = values[key];
                if (bytes != null)
                {
                    if (bytes.Length == 1)
                    {
                        return bytes[0];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Decodes the whole array as ASCII, where .NET turns bytes above 0x7F into '?'. An empty
        /// array gives null rather than an empty string.
        /// </summary>
        private string readAsciiBytes(Dictionary<string, byte[]> values, string key)
        {
            if (values.ContainsKey(key))
            {
                byte[] bytes = values[key];
                if (bytes != null)
                {
                    if (bytes.Length > 0)
                    {
                        return Encoding.GetEncoding("ASCII").GetString(bytes, 0, bytes.Length);
                    }
                }
            }
            return null;
        }

        private string readVersion4Bytes(Dictionary<string, byte[]> values, string key)
        {
            if (values.ContainsKey(key))
            {
                byte[] bytes = values[key];
                if (bytes != null)
                {
                    if (bytes.Length > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            builder.Append(bytes[i]);
                            if (i < bytes.Length - 1)
                            {
                                builder.Append(".");
                            }
                        }
                        return builder.ToString();
                    }
                }
            }
            return null;
        }
    }
}
