using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Dallenor.Utils;
using Plugin.BLE.Abstractions;

namespace Dallenor.Bluetooth
{
	/// <summary>
	/// Contains all of the public BLE profile pieces that we are aware of.
	/// </summary>
	public static class BLEProfile
	{
		/// <summary>
		/// SmartHub base service UUID.
		/// </summary>
		public const string SERVICE_SMART_HUB_UUID = "7104db92-7686-466d-a0d1-127a092f410c"; // 128 bit primary service UUID

		/// <summary>
		/// SmartHub service device type.
		/// </summary>
		public const string CHARACTERISTIC_DEVICE_TYPE_UUID = "7104bcec-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service occupancy hold time characteristic.
		/// Defines ranges up to 30 days with granularity of 1 sec.
		/// </summary>
		public const string CHARACTERISTIC_OCCUPANCY_TIME_DELAY_UUID = "71041bbe-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service photocell mode characteristic.
		/// </summary>
		public const string CHARACTERISTIC_PHOTOCELL_MODE_UUID = "710495a8-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service photocell set point 1 characteristic.
		///
		/// This SetPoint relates to the Hemlic ambient light sensor. This characteristic
		/// is Read/Only. Override hypothesis is that the mobile device will have read access to the
		/// light sensor and will therefore be able to determine day mode status on its own and to write
		/// to SetPoint 2 to effect override.
		/// </summary>
		public const string CHARACTERISTIC_PHOTOCELL_SET_POINT_1_UUID = "71048bec-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service photocell set point 2 characteristic.
		///
		/// This characteristic allows use of an optional light sensor that is external
		/// to the SmartHub sensor-switch. This characteristic is write-only.
		/// </summary>
		public const string CHARACTERISTIC_PHOTOCELL_SET_POINT_2_UUID = "7104e8f1-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service dimming range min characteristic.
		/// </summary>
		public const string CHARACTERISTIC_DIMMING_RANGE_MIN_UUID = "7104f6a7-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service dim to off time characteristic. Defines ranges
		/// up to 30 days with granularity of 1 minute.
		/// </summary>
		public const string CHARACTERISTIC_DIM_TO_OFF_TIME_UUID = "7104f3a3-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service on mode characteristic.
		/// </summary>
		public const string CHARACTERISTIC_ON_MODE_UUID = "71048df9-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service test mode characteristic. Defines a time range of 30 minutes
		/// with a granularity of 1 sec.
		/// </summary>
		public const string CHARACTERISTIC_TEST_MODE_UUID = "71047c4f-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service range max characteristic.
		/// </summary>
		public const string CHARACTERISTIC_RANGE_MAX_UUID = "7104447b-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service occupancy characteristic. Used for reading occupancy state.
		/// </summary>
		public const string CHARACTERISTIC_OCCUPANCY_UUID = "71045c66-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service ambient light intensity characteristic. Displayed in FC.
		/// </summary>
		public const string CHARACTERISTIC_AMBIENT_LIGHT_UUID = "7104f04a-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// Smarthub service auto set point characteristic. FF = off, 0xXXYY
		/// where X is lower limit of auto-set point, Y is upper limit of auto-set
		/// point. Values are in FC.
		/// </summary>
		public const string CHARACTERISTIC_AUTO_SET_POINT_UUID = "7104fb5e-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service high temperature set point characteristic.
		/// </summary>
		public const string CHARACTERISTIC_HIGH_TEMPERATURE_SET_POINT_UUID = "7104253c-7686-466d-a0d1-127a092f410c";

		/// <summary>
		///	SmartHub service high temperature detection time.
		///	Defines ranges up to 30 days, with 1 minute granularity.
		/// </summary>
		public const string CHARACTERISTIC_HIGH_TEMPERATURE_TIME_UUID = "71042b29-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service identification mode characteristic. Used when user
		/// needs to identify which individual fixture is communicating with the mobile application.
		/// </summary>
		public const string CHARACTERISTIC_IDENTIFICATION_MODE_UUID = "7104d4b9-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service get fixture temperature characteristic. Reads ambient temperature
		/// of the light fixture in deg. Fahrenheit.
		/// </summary>
		public const string CHARACTERISTIC_FIXTURE_TEMPERATURE_UUID = "7104f759-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service get/set thermal foldback engaged characteristic. Is 1
		/// bit where 0 = DFB not engaged.
		/// </summary>
		public const string CHARACTERISTIC_THERMAL_FOLDBACK_ENGAGED_UUID = "710481f2-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service get lifetime occupancy usage.
		/// </summary>
		public const string CHARACTERISTIC_LIFETIME_USAGE_TOTAL_UUID = "7104a7df-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service get / set security.
		/// </summary>
		public const string CHARACTERISTIC_SMART_HUB_SERVICE_SECURITY = "936e465b-7953-4b79-b535-a56a700084eb";

		/// <summary>
		/// SmartHub service restore parameters to their default values.
		/// </summary>
		public const string CHARACTERISTIC_SMART_HUB_SERVICE_RESTORE_DEFAULT_PARAMETERS = "7104e873-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service firmware version.
		/// </summary>
		public const string CHARACTERISTIC_SMART_HUB_SERVICE_FIRMWARE_VERSION = "7104146b-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service Bluetooth chipset (SoC) version.
		/// </summary>
		public const string CHARACTERISTIC_SMART_HUB_SERVICE_BLE_SOC_FIRMWARE_VERSION = "7104b675-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service sensor system (SoC) firmware version.
		/// </summary>
		public const string CHARACTERISTIC_SMART_HUB_SERVICE_SENSOR_FIRMWARE_VERSION = "71044b53-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service hardware part number.
		/// </summary>
		public const string CHARACTERISTIC_SMART_HUB_SERVICE_HARDWARE_PART_NUMBER = "7104f6ed-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// SmartHub service sensor hardware part number.
		/// </summary>
		public const string CHARACTERISTIC_SMART_HUB_SERVICE_SENSOR_HW_PART_NUMBER = "71049994-7686-466d-a0d1-127a092f410c";

		/// <summary>
		/// Public key characteristic.
		/// </summary>
		public const string CHARACTERISTIC_PUBLIC_KEY = "eacfd0d7-0556-4dec-99a3-a86f213e093d";

		/// <summary>
		/// Writable device name characteristic.
		/// </summary>
		public const string CHARACTERISTIC_DEVICE_NAME_WRITABLE = "58feaad1-d0b0-4585-8cb8-6a09031cce2d";

		/// <summary>
		/// Notification value sent when the password is refused.
		/// </summary>
		public const byte NOTIFICATION_PASSWORD_REFUSED = 0x80;

		/// <summary>
		/// Notification value sent when the password is accepted.
		/// </summary>
		public const byte NOTIFICATION_PASSWORD_ACCEPTED = 0x00;

		/// <summary>
		/// Notification value sent when the new password is accepted.
		/// </summary>
		public const byte NOTIFICATION_NEW_PASSWORD_ACCEPTED = 0x01;

		/// <summary>
		/// Notification value sent when the new password is refused.
		/// </summary>
		public const byte NOTIFICATION_NEW_PASSWORD_REFUSED = 0x81;

		/// <summary>
		/// Manufacturer specific data header.
		/// </summary>
		public static byte[] ADVERTISEMENT_MANUFACTURER_SPECIFIC_DATA = new byte[]
		{
			0xA0, 0x00,
			(byte)'s', (byte)'m', (byte)'h', (byte)'u', (byte)'b'
		};



		/// <summary>
		/// Gets the device information object from its name and advertising packet.
		/// </summary>
		/// <returns>The device info.</returns>
		/// <param name="deviceName">Device name.</param>
		/// <param name="advertisementRecords">Advertisement records.</param>
		public static DeviceInfo GetDeviceInfo(string deviceName, IList<AdvertisementRecord> advertisementRecords)
		{
			// A null or empty name never matches, even if the advertisement carries the
			// manufacturer header.
			if (string.IsNullOrEmpty(deviceName))
			{
				return null;
			}

			// Parse the advertisement packet
			if (advertisementRecords != null)
			{
				// The last matching record of each type wins if the packet repeats a record type.
				bool matchesProfile = false;
				string localName = null;
				foreach (var record in advertisementRecords)
				{
					if (record.Type == AdvertisementRecordType.ManufacturerSpecificData)
					{
						// The whole manufacturer data must equal the header byte for byte, so
						// extra trailing bytes fail the match.
						matchesProfile = BytesUtils.Compare(record.Data, ADVERTISEMENT_MANUFACTURER_SPECIFIC_DATA);
					}
					else if (record.Type == AdvertisementRecordType.CompleteLocalName)
					{
						// The complete local name is decoded as UTF-8 and may differ from the name
						// the platform reports.
						localName = System.Text.Encoding.UTF8.GetString(record.Data, 0, record.Data.Length);
					}
				}

				// Read the local name over the device name
				if (matchesProfile)
				{
					// The advertised local name wins over the platform name only when it is
					// present and not empty.
					if (!string.IsNullOrEmpty(localName))
					{
						deviceName = localName;
					}
					// Any name ending in five digits matches. For example, "Lobby-12345" gives
					// group 2 = "12345" and original name "SensorSwitch12345".
					var matches = new Regex(NEW_FIRMWARE_NAME_PATTERN, RegexOptions.IgnoreCase).Match(deviceName);
					if (matches.Success)
					{
						var number = matches.Groups[2].Value;
						var originalName = NEW_FIRMWARE_ORIGINAL_NAME + number;
						return new DeviceInfo(originalName, deviceName, true);
					}

					// Without a five-digit suffix, the same name is used as both original and
					// custom name.
					return new DeviceInfo(deviceName, deviceName, true);
				}
			}

			// Fall back to checking the device name
			var regex = new Regex(@"(^SmartHub|^SensorSwitch)(\d{5})$", RegexOptions.IgnoreCase);
			var match = regex.Match(deviceName);

			if (match.Success)
			{
				// Device name is matching the exact pattern
				// Convert the 5 digits to int
				int number = int.Parse(match.Groups[2].Value);
				// Five digits can reach 99999, so values above 65535 are rejected. For example,
				// "SmartHub70000" returns null.
				if (number >= 0 && number <= UInt16.MaxValue)
				{
					return new DeviceInfo(deviceName, null, false);
				}	
			}

			// Null means the device is not one of ours, and discovery drops it.
			return null;
		}

		// New Firmware is using the device name that have the pattern "SensorSwitchXXXXX-ffff" with both letter case and dash insensitive
		// where the XXXXX is 5 decimal digit representing number between 00000 to 65535 and ffff is the condensed fixtureID.
		const string NEW_FIRMWARE_NAME_PATTERN = @"(.+)(\d{5})$"; // "(.+)(\d{5})$"

		// The Custom name (which is "SensorSwitch") length limit should be within 11 letter
		public const int NEW_FIRMARE_CUSTOM_NAME_LENGTH_LIMIT = 11;

		// Since the new firmware only accept dash and number and alphabet the space is going to automatically remove before device rename
		public const string NEW_FIRMWARE_ORIGINAL_NAME = "SensorSwitch"; // (^SensorSwitch)(\d{5})

		/// <summary>
		/// Strips the five-digit suffix. A custom name also loses its last character, which is the
		/// dash joined by FormatNewFirmwareName. For example, "Lobby-12345" becomes "Lobby".
		/// </summary>
		public static string GetNewFirmwareNameWithoutDigits(string name)
		{
			var matches = new Regex(NEW_FIRMWARE_NAME_PATTERN, RegexOptions.IgnoreCase).Match(name);
			if (matches.Success)
			{
				name = matches.Groups[1].Value;
				// SensorSwitch have no need to be shorten
				if (string.Equals(name, NEW_FIRMWARE_ORIGINAL_NAME, StringComparison.OrdinalIgnoreCase))
				{
					return name;
				}
				else
				{
					return name.Substring(0, name.Length - 1); //shorten the name by 1
				}
			}
			// Names without the suffix come back unchanged.
			return name;
		}

	    /// <summary>
	    /// Builds the name to write. The custom part is cut to 11 characters, then the previous
	    /// name's five-digit suffix is added after a dash. "SensorSwitch" takes the suffix back
	    /// with no dash, which is the fixture's original name.
	    /// </summary>
	    public static string FormatNewFirmwareName(string previousName, string newName)
	    {
			// SensorSwitch takes back the previous name's digits; if SensorSwitchXXXXX then don't touch
			if (newName == NEW_FIRMWARE_ORIGINAL_NAME) newName += new Regex(NEW_FIRMWARE_NAME_PATTERN).Match(previousName).Groups[2].Value;
		    if (new Regex(@"(^SensorSwitch)(\d{5})$", RegexOptions.IgnoreCase).Match(newName).Success)
		    {
			    return newName;
		    }
		    // shorten the name
		    if (newName.Length > NEW_FIRMARE_CUSTOM_NAME_LENGTH_LIMIT)
		    {
				// For example, "ConferenceRoomA" is cut to "ConferenceR". With previous name
				// "SensorSwitch00042" the result is "ConferenceR-00042".
				newName = newName.Substring(0, NEW_FIRMARE_CUSTOM_NAME_LENGTH_LIMIT);
		    }

		    var matches = new Regex(NEW_FIRMWARE_NAME_PATTERN, RegexOptions.IgnoreCase).Match(previousName);
			if (matches.Success)
			{
				// has the number suffix
				var number = matches.Groups[2].Value;				
				return newName + "-" + number;
			}

			// If the previous name has no numeric suffix, the truncated name is returned without a
			// dash.
			return newName;
		}

	}

	/// <summary>
	/// Encapsulates device information that is parsed from its advertising packet.
	/// </summary>
	public class DeviceInfo
	{
		/// <summary>
		/// Gets or sets the original name. (For CrucibleV1, the factory name)
		/// </summary>
		/// <value>The original name.</value>
		public string OriginalName { get; private set; }

		/// <summary>
		/// Gets or sets the custom name.
		/// </summary>
		/// <value>The custom name.</value>
		public string CustomName { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is name changing supported.
		/// </summary>
		/// <value><c>true</c> if this instance is name changing supported; otherwise, <c>false</c>.</value>
		public bool IsNameChangingSupported { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Dallenor.Bluetooth.DeviceInfo"/> class.
		/// </summary>
		/// <param name="originalName">Original device name.</param>
		/// <param name="customName">Custom device name.</param>
		/// <param name="nameChangingSupported">If set to <c>true</c> name changing supported.</param>
		public DeviceInfo(string originalName, string customName, bool nameChangingSupported)
		{
			OriginalName = originalName;
			CustomName = customName;
			IsNameChangingSupported = nameChangingSupported;
		}
	}
}
