using System;
using System.Collections.Generic;
using System.Text;

namespace Dallenor.Models
{
    /// <summary>
    /// Decodes raw BLE diagnostic characteristic values, keyed by characteristic UUID string.
    /// </summary>
    internal class BLEDiagnosticsProperties
    {
        /// <summary>
        /// These UUIDs must stay in step with the keys read in the constructor.
        /// </summary>
        public static List<string> CreateDiagnosticsCharacteristics()
        {
            return new List<string>
            {
                "7104a7df-7686-466d-a0d1-127a092f410c", // AcqLifetimeUsageSensor
                "7104f759-7686-466d-a0d1-127a092f410c", // AcqThermalTempFixtureSensor
                "710481f2-7686-466d-a0d1-127a092f410c", // AcqThermalFoldbackEngaged
                "7104146b-7686-466d-a0d1-127a092f410c", // AcqRenMcuVersion
                "7104b675-7686-466d-a0d1-127a092f410c", // AcqBleSysInfoBleProfchipmodelnumber
                "71044b53-7686-466d-a0d1-127a092f410c", // AcqRenMcuCurrentVersion
                "7104f6ed-7686-466d-a0d1-127a092f410c", // AcqBleSysInfoHwchipmodelnumber
                "71049994-7686-466d-a0d1-127a092f410c" // AcqRenMcuPartNum
            };
        }

        public BLEDiagnosticsProperties(Dictionary<string, byte[]> values)
        {
            // A null map leaves every property null, the same as a device that reported nothing.
            if (values != null)
            {
                LifetimeUsage = readIntBytes(values, "7104a7df-7686-466d-a0d1-127a092f410c"); // AcqLifetimeUsageSensor
                CurrentFixtureTemperature = readByte(values, "7104f759-7686-466d-a0d1-127a092f410c"); // AcqThermalTempFixtureSensor
                TermalFoldbackEngaged = readByte(values, "710481f2-7686-466d-a0d1-127a092f410c"); // AcqThermalFoldbackEngaged
                FirmwareRenesasMcu = readVersion4Bytes(values, "7104146b-7686-466d-a0d1-127a092f410c"); // AcqRenMcuVersion -- hardware
                FirmwareBleModule = readAsciiBytes(values, "7104b675-7686-466d-a0d1-127a092f410c"); // AcqBleSysInfoBleProfchipserial
                FirmwareSensor = readVersion4Bytes(values, "71044b53-7686-466d-a0d1-127a092f410c"); // AcqRenMcuCurrentVersion
                HardwarePartSmartHub = readAsciiBytes(values, "7104f6ed-7686-466d-a0d1-127a092f410c"); // AcqBleSysInfoHwchipmodelnumber
                HardwarePartSensor = readAsciiBytes(values, "71049994-7686-466d-a0d1-127a092f410c"); // AcqRenMcuPartNum
            }
        }

        public int? LifetimeUsage { get; }
        public int? CurrentFixtureTemperature { get; }
        public int? TermalFoldbackEngaged { get; }

        public string FirmwareRenesasMcu { get; }
        public string FirmwareBleModule { get; }
        public string FirmwareSensor { get; }

        public string HardwarePartSmartHub { get; }
        public string HardwarePartSensor { get; }

        /// <summary>
        /// A missing key or null bytes give null. Any present array gives a number.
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
                    int intValue = Utils.BytesUtils.ConverFromLittleEndian(bytes);
                    return intValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Only a value of exactly one byte is accepted. Longer or empty arrays give null.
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
                        int byteValue = bytes[0];
                        return byteValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An empty array gives null rather than an empty string.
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
                        string utf8String = Encoding.GetEncoding("ASCII").GetString(bytes, 0, bytes.Length);
                        return utf8String;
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
                    // An empty array gives null instead of an empty version string.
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
