/*
 * Two ICamera implementations drive the device torch, one through the legacy camera API and one
 * through Camera2. Callers must call Open before switching the light, and Open returns false when
 * no usable flash exists. The legacy class holds the camera open with a running preview and builds
 * two parameter sets in Open, one for off and one for torch. The Camera2 class only finds a camera
 * with a flash and switches its torch mode through the camera manager.
 */
using Dallenor.Camera;
using Android.Graphics;
using System.Collections.Generic;
using Java.IO;
using Android.Hardware.Camera2;
using Android.Support.V4.Content;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.App;

namespace Dallenor.Droid.Camera
{

	public class CameraImplentationLegacy : ICamera
	{
		private Android.Hardware.Camera camera;

		private Android.Hardware.Camera.Parameters parametersOn;

		private Android.Hardware.Camera.Parameters parametersOff;

		public CameraImplentationLegacy()
		{
		}

		public void Close()
		{
			// Does nothing when Open never obtained a camera; the field keeps its reference after
			// release.
			if (camera != null)
			{
				camera.StopPreview();
				camera.Release();
			}
		}

		public bool Open()
		{
			camera = Android.Hardware.Camera.Open();

			if (camera == null)
				return false;

			// A running preview with a dummy texture as target lets the torch stay lit without a
			// visible surface; the texture is set before the preview starts.
			try
			{
				camera.SetPreviewTexture(new SurfaceTexture(0));
			}
			catch (IOException)
			{
				// ignored
			}

			camera.StartPreview();

			Android.Hardware.Camera.Parameters parameters = camera.GetParameters();
			// A null flash mode means this camera has no flash; the camera is released for other
			// apps.
			if (parameters.FlashMode == null)
			{
				Close();
				return false;
			}

			IList<string> supportedFlashModes = parameters.SupportedFlashModes;
			// A flash mode list that is missing, empty, or holds only "off" means torch mode
			// cannot be used, so the camera is released.
			if (supportedFlashModes == null || supportedFlashModes.Count == 0 || supportedFlashModes.Count == 1 && supportedFlashModes[0] == "off")
			{
				Close();
				return false;
			}

			// Fetched twice so that each set carries its own flash mode; the light is switched by
			// applying one set or the other.
			parametersOff = camera.GetParameters();
			parametersOff.FlashMode = "off";
			parametersOn = camera.GetParameters();
			parametersOn.FlashMode = "torch";

            return true;
		}

		public void TurnFlashLightOff()
		{
			// Requires a successful Open, because before it both camera and parametersOff are
			// null.
			camera.SetParameters(parametersOff);
		}

		public void TurnFlashLightOn()
		{
			camera.SetParameters(parametersOn);
		}
	}


	public class CameraImplentationCamera2 : ICamera
	{
		private CameraManager manager;
		private string cameraId = null;

		public CameraImplentationCamera2()
		{
		}

		/// <summary>
		/// Only locates a torch-capable camera and opens no camera device, which is why Close has
		/// nothing to release.
		/// </summary>
		public bool Open()
		{
			manager = (CameraManager)Application.Context.GetSystemService(Context.CameraService);
			cameraId = GetCameraWithTorch(manager);

			if (cameraId == null)
			{
				return false;
			}

			return true;
		}

		public void Close()
		{
		}

		public void TurnFlashLightOff()
		{
			manager.SetTorchMode(cameraId, false);
		}

		public void TurnFlashLightOn()
		{
			manager.SetTorchMode(cameraId, true);
		}

		/// <summary>
		/// Returns the first camera id whose characteristics report an available flash, or null
		/// when none does; CameraRegistration also uses it.
		/// </summary>
		public static string GetCameraWithTorch(CameraManager manager)
		{
			foreach (var id in manager.GetCameraIdList())
			{
				CameraCharacteristics characteristics = manager.GetCameraCharacteristics(id);
				if ((bool)characteristics.Get(CameraCharacteristics.FlashInfoAvailable))
				{
					return id;
				}
			}
			return null;
		}
	}
}
