using System.Collections.Generic;
using System.Threading.Tasks;
using Dallenor.Bluetooth;
using Dallenor.Utils;

namespace Dallenor.LightProtocol.Commands {
	/// <summary>
	/// Stands for a setting that has no BLE form. Nothing is written, and the command list goes on.
	/// </summary>
	public class BLEUnsupportedCommand : BLECommand {
		public BLEUnsupportedCommand () : base("unsupported", null) {}

		public override Task<bool> WriteAsync (Connection connection, List<ICharacteristic> characteristics) {
			Logger.D("BLEUnsupportedCommand skipped, the setting has no BLE form");
			return Task.FromResult(true);
		}
	}
}
