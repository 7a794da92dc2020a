/*
 * Command contract that exposes its payload as raw bytes.
 */
namespace Dallenor.LightProtocol.Commands
{
    public interface VLPCommand
    {
        byte[] Data { get; }
    }
}
