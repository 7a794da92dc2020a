namespace Dallenor.LightProtocol.Commands
{
    /// <summary>
    /// Unlocks the sensor with its PIN so it accepts the commands that follow. Laid out like a
    /// four-byte command: the code 0xF0 (above every parameter number) and its complement, then
    /// the PIN high byte first.
    /// </summary>
    public class VLPUnlockCommand : VLPCommand
    {
        public VLPUnlockCommand(short pin)
        {
            Data = new byte[] { 0xF0, 0x0F, (byte)(pin >> 8), (byte)pin };
        }

        public byte[] Data { get; }
    }
}
