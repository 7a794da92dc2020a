/*
 * Declares Android hooks to finish an activity and to check or open the location settings.
 */
namespace Dallenor.AndroidImpl
{
    public interface IAndroidActivity
    {
		void Finish();
	}

    public interface IAndroidLocation
    {
        bool IsLocationEnabled { get; }
        void OpenLocationSettings();
    }
}
