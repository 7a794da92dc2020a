using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dallenor.Bluetooth;
using Dallenor.Exceptions;
using Dallenor.Utils;

namespace Dallenor.LightProtocol.Commands {
	/// <summary>
	/// Runs the key exchange of BLEEncryptCommand, then writes the PIN (its digits as UTF-8) to the
	/// security characteristic, encrypted, and waits up to 15 s for the answer by notification. A
	/// refused PIN throws BLEWrongPasswordException; no answer returns false.
	/// </summary>
	internal class BLEUnlockAndEncryptCommand : BLECommand {
		readonly BLEEncryptCommand encryptCommand = new BLEEncryptCommand();
		CancellationTokenSource notificationWaitToken;
		byte? answer;

		public BLEUnlockAndEncryptCommand (string pin) : base(BLEProfile.CHARACTERISTIC_SMART_HUB_SERVICE_SECURITY, Encoding.UTF8.GetBytes(pin)) {}

		public override async Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics) {
			// A retry reconnects to a fixture that has forgotten the old key, so the exchange
			// starts again in plain text.
			connection.Encryption = new EncryptionDisabled();
			if (!await encryptCommand.WriteAsync(connection, characteristics)) {
				return false;
			}
			foreach (var c in characteristics) {
				if (c.Uuid == Uuid) {
					answer = null;
					try {
						c.ValueUpdated += C_ValueUpdated;
						await c.StartUpdatesAsync();
						notificationWaitToken = new CancellationTokenSource();
						if (!await c.WriteAsync(Value)) {
							return false;
						}
						try {
							await Task.Delay(15000, notificationWaitToken.Token);
						} catch {
						}
					} finally {
						c.ValueUpdated -= C_ValueUpdated;
						try {
							await c.StopUpdatesAsync();
						} catch {
						}
					}
					if (answer == BLEProfile.NOTIFICATION_PASSWORD_REFUSED || answer == BLEProfile.NOTIFICATION_NEW_PASSWORD_REFUSED) {
						throw new BLEWrongPasswordException();
					}
					return answer == BLEProfile.NOTIFICATION_PASSWORD_ACCEPTED || answer == BLEProfile.NOTIFICATION_NEW_PASSWORD_ACCEPTED;
				}
			}
			return false;
		}

		private void C_ValueUpdated(ValueUpdatedEventArgs args) {
			if (args.Value != null && args.Value.Length == 1) {
				answer = args.Value[0];
			}
			Logger.D("BLEUnlockAndEncryptCommand security notification: " + DebugUtils.GetString(args.Value));
			notificationWaitToken?.Cancel();
		}
	}
}
