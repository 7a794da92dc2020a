/*
 * Holds one characteristic UUID and the bytes to write to it. WriteAsync finds the characteristic
 * with that UUID in the supplied list and writes the bytes. Subclasses override WriteAsync and
 * reuse writeCharacteristicAsync to write other UUIDs or several payloads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dallenor.Bluetooth;
using Dallenor.Utils;

namespace Dallenor.LightProtocol.Commands {

	public class BLECommand {
		readonly string characteristicUuid;
		private byte[] value;

		/// <summary>
		/// The single byte becomes a one-element array.
		/// </summary>
		public BLECommand (string characteristicUuid, byte value) : this(characteristicUuid, new byte[]{value}) {}

		public BLECommand (string characteristicUuid, byte [] value) {
			this.characteristicUuid = characteristicUuid;
			this.value = value;
		}

		public string Uuid { 
			get {
				return characteristicUuid;
			}
		}

		public byte[] Value { 
			get {
				return value;
			}
			protected set {
				this.value = value;
			}
		}

		public virtual Task<bool> WriteAsync (Connection connection, List<ICharacteristic> characteristics) {
			return writeCharacteristicAsync(connection, characteristics, characteristicUuid, value);
		}

		/// <summary>
		/// The first characteristic whose Uuid matches is written and its result is returned. When
		/// none matches, it logs and returns false instead of throwing.
		/// </summary>
		protected async Task<bool> writeCharacteristicAsync(Connection connection, List<ICharacteristic> characteristics, string uuid, byte[] value) {
				foreach (var c in characteristics) {
					if (c.Uuid == uuid) {
						return await c.WriteAsync(value);
					}
				}
				Logger.D("Characteristic with uuid " + uuid + " is not found.");
				return false;
		}
	}
}
