/*
 * Names four kinds of Azure-related data: profiles, sensor order, sensor settings order and BLE
 * device name.
 */
using Dallenor.Models;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Dallenor.Azure
{
	public enum AzureDataType
	{
		PROFILES,
        SENSORS_ORDER,
        SENSORS_SETTINGS_ORDER,
        BLE_DEVICE_NAME
	}
}
