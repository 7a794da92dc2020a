/*
 * Declares camera access: Open reports success as a bool, plus flashlight on and off.
 */
namespace Dallenor.Camera
{
    public interface ICamera
	{
        bool Open();
		void Close();
		void TurnFlashLightOn();
		void TurnFlashLightOff();
	}
}
