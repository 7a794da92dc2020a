using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Dallenor.Utils;

namespace Dallenor.Bluetooth.PluginBLE
{
	/// <summary>
	/// Implementation of IService for BLE plugin.
	/// </summary>
	internal class BluetoothLePluginService : IBluetoothService
	{
		private IService service;

		/// <summary>
		/// Initializes a new instance of the <see cref="BluetoothLePluginService"/> class.
		/// </summary>
		/// <param name="service">BLE plugin service.</param>
		public BluetoothLePluginService(IService service)
		{
			this.service = service;
		}

		public string Name
		{
			get { return service.Name; }
		}

		/// <summary>
		/// Each wrapper keeps the connection so reads and writes use that connection's current
		/// encryption.
		/// </summary>
		public async Task<List<ICharacteristic>> GetCharacteristicsAsync(Connection connection)
		{
			var plugCharacteristics = await TaskUtils.AwaitTaskOnMainThreadAsync(service.GetCharacteristicsAsync());
			var characteristics = new List<ICharacteristic>();
			foreach (var plugCharacteristic in plugCharacteristics)
			{
				characteristics.Add(new BluetoothLePluginCharacteristic(connection, plugCharacteristic));
			}
			return characteristics;
		}
	}
}
