namespace Dallenor.LightProtocol.Commands
{
    /// <summary>
    /// Sets the PIN as a lock. Same layout as VLPUnlockCommand with the code 0xF1.
    /// </summary>
    public class VLPLockCommand : VLPCommand
    {
        public VLPLockCommand(short pin)
        {
            Data = new byte[] { 0xF1, 0x0E, (byte)(pin >> 8), (byte)pin };
        }

        public byte[] Data { get; }
    }
}
