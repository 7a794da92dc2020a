/*
 * Declares a receiver for broadcast messages delivered as strings.
 */
namespace Dallenor.Models
{
    public interface BroadcastReceiver
    {
        void OnBroadcastReceived(string message);
    }
}
