using Plugin.BLE.Abstractions.EventArgs;
using System.Threading.Tasks;
using System;
using Dallenor.Utils;

namespace Dallenor.Bluetooth.PluginBLE
{
	/// <summary>
	/// Implementation of ICharacteristic for BLE plugin.
	/// </summary>
	internal class BluetoothLePluginCharacteristic : ICharacteristic
	{
		/// <summary>
		/// Occurs when the characteristic value is updated.
		/// </summary>
		public event ValueUpdatedEvent ValueUpdated;

		private Connection connection;
		private Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic;

		/// <summary>
		/// Initializes a new instance of the <see cref="BluetoothLePluginCharacteristic"/> class.
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="characteristic">BLE plugin characteristic.</param>
		public BluetoothLePluginCharacteristic(Connection connection, Plugin.BLE.Abstractions.Contracts.ICharacteristic characteristic)
		{
			this.connection = connection;
			this.characteristic = characteristic;
		}

		/// <summary>
		/// Name of the characteristic.
		/// </summary>
		public string Name
		{
			get { return characteristic.Name; }
		}

		/// <summary>
		/// UUID of the characteristic.
		/// </summary>
		public string Uuid
		{
			get { return characteristic.Uuid; }
		}

		/// <summary>
		/// Raw value of the characteristic.
		/// </summary>
		public byte[] Value
		{
			get { return characteristic.Value; }
		}

		/// <summary>
		/// Reads the characteristic value.
		/// </summary>
		/// <returns>The read async.</returns>
		public async Task<byte[]> ReadAsync()
		{
			Task<byte[]> readTask = TaskUtils.AwaitTaskOnMainThreadAsync(characteristic.ReadAsync());
			// A read that times out after 15 seconds returns null and is not decrypted.
			if (await TaskUtils.TaskWithTimeout(readTask, 15000) == readTask)
			{
				var encryptedBytes = readTask.Result;
				return connection.Encryption.Decrypt(encryptedBytes);
			}
			return null;
		}

		/// <summary>
		/// Starts the notifications.
		/// </summary>
		/// <returns>The updates async.</returns>
		public Task StartUpdatesAsync()
		{
			characteristic.ValueUpdated += Characteristic_ValueUpdated;
			return TaskUtils.TaskWithTimeout(characteristic.StartUpdatesAsync(), 15000);
		}

		/// <summary>
		/// Stops the notifications.
		/// </summary>
		/// <returns>The updates async.</returns>
		public async Task StopUpdatesAsync()
		{
			var tcs = new TaskCompletionSource<object>();
			// Lets a lost connection end the wait, since the plugin stop call may never finish
			// after disconnect.
			Action disconnectedEvent = () => tcs.TrySetResult(null);
			connection.DisconnectedEvent += disconnectedEvent;

			// Unsubscribed before stopping, so no late notifications reach listeners.
			characteristic.ValueUpdated -= Characteristic_ValueUpdated;
			await Task.WhenAny(
				TaskUtils.TaskWithTimeout(characteristic.StopUpdatesAsync(), 15000),
				tcs.Task);

			// The source is cancelled only if the stop finished first; a disconnect that comes
			// after that finds it completed, which TrySetResult allows.
			if (!tcs.Task.IsCompleted)
			{
				tcs.SetCanceled();
			}
			connection.DisconnectedEvent -= disconnectedEvent;
		}

		/// <summary>
		/// Writes the characteristic value.
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="data">Data.</param>
		public async Task<bool> WriteAsync(byte[] data)
		{
			var encryptedBytes = connection.Encryption.Encrypt(data);
			Task<bool> writeTask = TaskUtils.AwaitTaskOnMainThreadAsync(characteristic.WriteAsync(encryptedBytes));
			// A write that times out after 15 seconds counts as failed, and so does a write that
			// returns false.
			return await TaskUtils.TaskWithTimeout(writeTask, 15000) == writeTask && writeTask.Result;
		}

		/// <summary>
		/// Called when the characteristic is updated.
		/// </summary>
		private void Characteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
		{
			var encryptedBytes = e.Characteristic.Value;
			var decryptedBytes = connection.Encryption.Decrypt(encryptedBytes);
			ValueUpdated?.Invoke(new ValueUpdatedEventArgs(decryptedBytes));
		}
	}
}
