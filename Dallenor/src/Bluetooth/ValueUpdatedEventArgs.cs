namespace Dallenor.Bluetooth
{
    /// <summary>
    /// Provides read data from BLE device.
    /// </summary>
    public class ValueUpdatedEventArgs
    {
        /// <summary>
        /// Read data as a byte array.
        /// </summary>
        /// <value>The value.</value>
        public byte[] Value { get; }

        /// <summary>
        /// The value holds bytes that have already been decrypted.
        /// </summary>
        public ValueUpdatedEventArgs(byte[] value)
        {
            Value = value;
        }
    }
}
