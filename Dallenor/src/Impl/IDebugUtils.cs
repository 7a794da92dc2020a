/*
 * Declares a debug helper that returns the current thread's name.
 */
namespace Dallenor.Impl
{
    public interface IDebugUtils
    {
        string GetCurrentThreadName();
    }
}
