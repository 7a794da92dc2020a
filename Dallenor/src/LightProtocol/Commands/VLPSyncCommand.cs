namespace Dallenor.LightProtocol.Commands
{
    /// <summary>
    /// Opens every flash stream with one byte 0x55: sent
    /// least significant bit first it alternates long and short flashes, starting long, which lets
    /// the receiver learn both durations before the first frame.
    /// </summary>
    public class VLPSyncCommand : VLPCommand
    {
        public byte[] Data { get; } = { 0x55 };
    }
}
