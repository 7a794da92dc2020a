/*
 * Declares a settable flag for whether animations are enabled on iOS.
 */
namespace Dallenor.iOSImpl
{
    public interface IiOSUtils
    {
        bool AnimationsEnabled { get; set; }
    }
}
