/*
 * Sets up link encryption through an elliptic-curve key exchange on the public-key characteristic.
 * WriteAsync subscribes to notifications on that characteristic and sends the local public key
 * package in frames. It then waits up to 15 seconds. C_ValueUpdated derives the shared key from a
 * 64-byte reply and cancels that wait through the shared token. A non-null shared key becomes an
 * EncryptionCTR on the connection; otherwise WriteAsync throws.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dallenor.Bluetooth;
using Dallenor.Utils;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace Dallenor.LightProtocol.Commands {
	internal class BLEEncryptCommand : BLECommand {
		CancellationTokenSource notificationWaitToken;

        BLEAuthentication bleAuth;
        AsymmetricCipherKeyPair keyPair;
		byte[] sharedKey;

		public BLEEncryptCommand () : base(BLEProfile.CHARACTERISTIC_PUBLIC_KEY, null) {
			bleAuth = new BLEAuthentication();
		}

		public override async Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics) {
            // The key pair and its package are made once per instance, so a repeated WriteAsync
            // sends the same public key.
            if (keyPair == null) {
                keyPair = bleAuth.GenerateKeyPair();
                Value = bleAuth.GeneratePublicKeyDataPackage((ECPublicKeyParameters) keyPair.Public);
			}
			if(Value == null) {
				throw new System.Exception("BLEEncryptCommand value is null");
			}
			foreach (var c in characteristics) {
				if (c.Uuid == BLEProfile.CHARACTERISTIC_PUBLIC_KEY) {
                    try {
                        // Subscribes and starts updates before writing any frame, so the reply
                        // notification has a handler ready.
                        c.ValueUpdated += C_ValueUpdated;
                        await c.StartUpdatesAsync();
                        notificationWaitToken = new CancellationTokenSource();
                        var dataPackages = bleAuth.GenerateFrames(Value, 118);
                        foreach (var package in dataPackages) {
                            // Each frame goes to the same characteristic in order. A failed write
                            // returns false at once, and the finally block still unsubscribes.
                            if (!await writeCharacteristicAsync(connection, characteristics, c.Uuid, package)) {
                                return false;
                            }
                        }
                        Logger.D("BLEEncryptCommand Wait for notification");
                        try {
                            // The handler cancelling the token ends the delay early with an
                            // exception, which is swallowed here. A 15-second timeout also just
                            // falls through to the check below.
                            await Task.Delay(15000, notificationWaitToken.Token);
                        } catch {
                        }
                        // Stays null if no notification came or if the reply was not exactly 64
                        // bytes.
                        if (sharedKey != null) {
                            Logger.D("BLEEncryptCommand setup connection encryption");
                            connection.Encryption = new EncryptionCTR(bleAuth, sharedKey);
                        } else {
                            throw new System.Exception("BLEEncryptCommand encryption can't be established (shared key is null). Characteristic value: " + DebugUtils.GetString(c.Value));
                        }
                        return true;
                    } finally {
                        c.ValueUpdated -= C_ValueUpdated;
                        try {
                            await c.StopUpdatesAsync();
                        } catch {

                        }
                    }
				}
			}
			// Reached only when the list has no public-key characteristic.
			return false;
		}

		private void C_ValueUpdated(ValueUpdatedEventArgs args) {
            var data = args.Value;
            // A reply of any other length still cancels the wait below, so WriteAsync stops
            // waiting and then throws because sharedKey is null.
            if (data.Length == 64) {
                sharedKey = bleAuth.GenerateSharedKey(keyPair, data);
            }
            Logger.D("BLEEncryptCommand notifications received, remotePublicKey: " + DebugUtils.GetString(data) + "\nShared key established: " + (sharedKey != null));
			notificationWaitToken?.Cancel();
		}

	}
}
