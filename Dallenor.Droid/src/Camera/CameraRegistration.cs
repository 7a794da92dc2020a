/*
 * Chooses which torch implementation the dependency service hands out. The Camera2 version is
 * registered only on API 23 or later when the camera HAL supports Camera2, and the legacy version
 * otherwise.
 */
using Xamarin.Forms;

namespace Dallenor.Droid.Camera
{
    class CameraRegistration
    {
		public static void RegisterCameraAPI()
		{
			if ((int)Android.OS.Build.VERSION.SdkInt >= 23 && IsCameraV2HALAvailable())
			{
				DependencyService.Register<CameraImplentationCamera2>();
			}
			else
			{
				DependencyService.Register<CameraImplentationLegacy>();
			}
		}

		private static bool IsCameraV2HALAvailable()
		{
			try
			{
				Android.Hardware.Camera2.CameraManager cameraManager = (Android.Hardware.Camera2.CameraManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.CameraService);

				// Looks up a private CameraManager method by reflection and makes it callable, so
				// it can later be asked about the torch camera.
				var method = cameraManager.Class.GetDeclaredMethod("supportsCamera2ApiLocked", new Java.Lang.Class[] { new Java.Lang.String().Class });
				method.Accessible = true;

				string cameraId = CameraImplentationCamera2.GetCameraWithTorch(cameraManager);

                // Without any camera that has a flash, the legacy implementation is chosen.
                if (cameraId == null)
                {
                    return false;
                }

                return (bool)method.Invoke(cameraManager, cameraId);
			}
			catch
			{
				// Any failure in the reflection lookup or call counts as Camera2 being available.
				return true;
			}
		}
	}
}
