using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dallenor.Bluetooth.PluginBLE;
using Dallenor.Utils;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Exceptions;

namespace Dallenor.Bluetooth
{
	/// <summary>
	/// Takes care of device connection and passes 
	/// data to BLE characteristics.
	/// </summary>
	internal abstract class BaseConnection<TResult, TInput> : Connection
	{
		/// <summary>
		/// Traffic passes through unchanged until an encryption object is assigned. It is read on
		/// every characteristic read, write and notification.
		/// </summary>
		public IEncryption Encryption { get; set; } = new EncryptionDisabled();

		protected readonly IDevice device;
		private readonly ErrorCallback<IDevice> callback;

		public event Action DisconnectedEvent;

		private bool errorNotified;
		private bool destroyed;

		/// <summary>
		/// Kicks off the command execution.
		/// </summary>
		protected abstract Task<TResult> onExecute(List<ICharacteristic> characteristics, TInput input);

		/// <summary>
		/// Initializes a connection to BLE device.
		/// </summary>
		/// <param name="device">Device.</param>
		/// <param name="callback">Callback to execute if an error occurs.</param>
		public BaseConnection(IDevice device, ErrorCallback<IDevice> callback)
		{
			this.device = device;
			this.callback = callback;
		}

		/// <summary>
		/// Gets a value indicating whether this instance has error.
		/// </summary>
		/// <value><c>true</c> if is error; otherwise, <c>false</c>.</value>
		public bool IsError
		{
			get { return errorNotified; }
		}

		/// <summary>
		/// Destroys the connection.
		/// </summary>
		public async void DestroyAsync()
		{
			// Set before disconnecting, so a failing attempt returns the default result instead of
			// retrying or reporting an error.
			destroyed = true;
			await device.DisconnectAsync();
		}

		/// <summary>
		/// Connects to the device and executes the connection with the given input.
		/// </summary>
		public Task<TResult> Execute(TInput input)
		{
			// Runs off the caller's thread. Plugin calls are moved back to the main thread by the
			// wrappers below.
			return Task.Run(async () =>
			{
				int connectAttempt = 0;
				// Up to three full connect-and-execute cycles, each one reconnecting from scratch.
				while (connectAttempt < 3)
				{
					try
					{
						Logger.D("Connect attempt #" + connectAttempt);
						return await executeImpl(input);
					}
					catch (Exception e)
					{
						if (destroyed)
						{
							return default(TResult); // cancelled
						}

						// A wrong password is never retried, so a bad PIN is not sent three times.
						// Errors are reported once, and the caller only sees a default result.
						if (e is BLEWrongPasswordException || connectAttempt + 1 >= 3)
						{
							onError(e);
							return default(TResult); // return on wrong password or attempts exhausted
						}
					}
					connectAttempt++;
				}
				// Reached only if the loop ends without returning. Callers must treat
				// default(TResult) as failure.
				return default(TResult);
			});
		}

		private async Task<TResult> executeImpl(TInput input)
		{
			// Subscribed before connecting so a loss during setup still raises DisconnectedEvent.
			registerEvents();
			bool connected = false;
			try
			{
				if (!await device.ConnectAsync())
				{
					throw new Exception("Connection failed");
				}
				connected = true;
				// Checked after connecting so the finally block still disconnects the link just
				// opened.
				if (destroyed)
				{
					throw new Exception("connection was destroyed");
				}
				var service = await device.GetServiceAsync(BLEProfile.SERVICE_SMART_HUB_UUID);
				if (service == null)
				{
					throw new Exception("smart hub service is not available");
				}
				var characteristics = await service.GetCharacteristicsAsync(this);
				if (characteristics == null)
				{
					throw new Exception("no characteristics available");
				}
				return await onExecute(characteristics, input);
			}
			finally
			{
				// Always unsubscribed and disconnected, even on success, so each Execute leaves no
				// link open.
				unregisterEvents();
				if (connected)
				{
					await disconnectDeviceAsync();
				}
			}
		}

		private async Task disconnectDeviceAsync()
		{
			await device.DisconnectAsync();
		}

		/// <summary>
		/// Only reacts to loss of this connection's device. It fires DisconnectedEvent so pending
		/// stop-notification waits can finish.
		/// </summary>
		private async void Instance_DeviceConnectionLostEvent(IDevice device)
		{
			if (this.device == device)
			{
				DisconnectedEvent?.Invoke();
				await disconnectDeviceAsync();
			}
		}

		private void onError(Exception e)
		{
			if (!errorNotified)
			{
				errorNotified = true;
				unregisterEvents();
				// The error callback runs at most once per connection and always on the UI thread.
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => callback(device, e));
			}
		}

		private void registerEvents()
		{
			BluetoothAdapter.Instance.DeviceConnectionLostEvent += Instance_DeviceConnectionLostEvent;
		}

		private void unregisterEvents()
		{
			BluetoothAdapter.Instance.DeviceConnectionLostEvent -= Instance_DeviceConnectionLostEvent;
		}
	}

	/// <summary>
	/// BLE Connection that encrypts/decrypts with CTR handshake.
	/// </summary>
	public class EncryptionCTR : IEncryption
	{
		private readonly BLEAuthentication bleAuth;
		private readonly byte[] sharedKey;

		public EncryptionCTR(BLEAuthentication bleAuth, byte[] sharedKey)
		{
			this.bleAuth = bleAuth;
			this.sharedKey = sharedKey;
		}

		/// <summary>
		/// Decrypt the specified bytes.
		/// </summary>
		/// <param name="encryptedData">Bytes to decrypt.</param>
		public byte[] Decrypt(byte[] encryptedData)
		{
			return bleAuth.Decrypt(sharedKey, encryptedData);
		}

		/// <summary>
		/// Encrypt the specified data.
		/// </summary>
		/// <param name="plainData">Bytes to encrypt.</param>
		public byte[] Encrypt(byte[] plainData)
		{
			return bleAuth.Encrypt(sharedKey, plainData);
		}
	}

	public class EncryptionDisabled : IEncryption
	{
		public byte[] Decrypt(byte[] encryptedData)
		{
			return encryptedData;
		}

		public byte[] Encrypt(byte[] data)
		{
			return data;
		}
    }

    /// <summary>
    ///  Provides instructions for connecting to BLE and reading msp characteristics
    /// </summary>
    internal class ReadCharacteristicsConnection : BaseConnection<Dictionary<string, byte[]>, List<string>>
    {
        private readonly string pinCode;

        /// <summary>
        /// The PIN is sent as an unlock command before any read on every attempt.
        /// </summary>
        public ReadCharacteristicsConnection(IDevice device, ErrorCallback<IDevice> callback, string pinCode) : base(device, callback)
        {
            this.pinCode = pinCode;
        }

        protected override async Task<Dictionary<string, byte[]>> onExecute(List<ICharacteristic> characteristics, List<string> characteristicsUuids)
        {
            // Unlock to send provided command pin
            var unlockCmd = CommandGenerator.GenerateBLEUnlockCommand(pinCode);

            // Reads are not tried if the unlock write fails or times out.
            if (!await unlockCmd.WriteAsync(this, characteristics))
            {
                throw new Exception("Writing to security characteristic failed:\n" + DebugUtils.GetString(unlockCmd.Value));
            }

            Dictionary<string, byte[]> ret = new Dictionary<string, byte[]>();

            bool success = true;
            var errors = new System.Text.StringBuilder();

            foreach (var cUuid in characteristicsUuids)
            {
                foreach (var c in characteristics)
                {
                    // A UUID that is not on the device is silently left out of the result.
                    // Repeating a UUID in the request throws on Add, and that is recorded as a
                    // read error.
                    if (c.Uuid == cUuid)
                    {
                        try
                        {
                            // A timed-out read stores null rather than failing.
                            ret.Add(cUuid, await c.ReadAsync());
                        }
                        catch
                        {
                            errors.AppendLine(c.Uuid);
                            success = false;
                        }
                    }
                }
            }

            // All requested reads are attempted before failing, so the message lists every UUID
            // that failed.
            if (!success)
            {
                throw new Exception("Reading characteristics failed: \n" + errors.ToString());
            }

            return ret;
        }
    }

    /// <summary>
    /// Provides instructions for connecting to BLE and 
    /// passing commands to the smart hub.
    /// </summary>
    internal class SendCommandsConnection : BaseConnection<object, List<BLECommand>>
	{
		public SendCommandsConnection(IDevice device, ErrorCallback<IDevice> callback) : base(device, callback)
		{
		}

		/// <summary>
		/// Sends a single command through the same retry and error handling as a list.
		/// </summary>
		public Task<object> Execute(BLECommand command)
		{
			var commands = new List<BLECommand>(1);
			commands.Add(command);

			return Execute(commands);
		}

		protected override async Task<object> onExecute(List<ICharacteristic> characteristics, List<BLECommand> input)
		{
			bool success = true;
			var errors = new System.Text.StringBuilder();
			foreach (var command in input)
			{
				// Stops at the first failed write. Later commands are not sent, and on retry the
				// whole list is sent again from the start.
				if (!await command.WriteAsync(this, characteristics))
				{
					errors.AppendLine(command.Uuid + " => " + DebugUtils.GetString(command.Value));
					success = false;
					break;
				}
			}
			if (!success)
			{
				throw new Exception("Writing to characteristics failed: \n" + errors.ToString());
			}
			return null;
		}
	}
}
