namespace Dallenor.LightProtocol.Commands
{
    /// <summary>
    /// Sets one sensor parameter. The four bytes are the parameter number, its complement, the
    /// value and its complement (as in the NEC infrared frame), e.g. parameter 4, value 3 gives
    /// 04 FB 03 FC.
    /// </summary>
    public class VLPFourByteCommand : VLPCommand
    {
        public VLPFourByteCommand(int param, byte value)
        {
            Data = new byte[] { (byte)param, (byte)~param, value, (byte)~value };
        }

        public byte[] Data { get; }
    }
}
