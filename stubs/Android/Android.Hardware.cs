// Stands in for Android.Hardware.Camera (the legacy camera API) and Android.Hardware.Camera2's
// CameraManager: one back camera with a flash. Whenever the torch goes on or off, the light sensor
// watching it (StandIn.LightSensor) is told.
using System.Collections.Generic;
using StandIn;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        Camera() { }
        public static Camera Open() => new Camera();
        public void StartPreview() { }
        public void StopPreview() { }
        public void Release() => LightSensor.Torch(false);
        public void SetPreviewTexture(Android.Graphics.SurfaceTexture surfaceTexture) { }
        public Parameters GetParameters() => new Parameters { FlashMode = "off" };
        public void SetParameters(Parameters parameters) => LightSensor.Torch(parameters.FlashMode == "torch");

        public class Parameters : Java.Lang.Object
        {
            public string FlashMode { get; set; }
            public IList<string> SupportedFlashModes { get; } = new List<string> { "off", "on", "auto", "torch" };
        }
    }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object
    {
        internal static readonly CameraManager Current = new CameraManager();
        public string[] GetCameraIdList() => new[] { "0" };
        public CameraCharacteristics GetCameraCharacteristics(string cameraId) => new CameraCharacteristics();

        public void SetTorchMode(string cameraId, bool enabled)
        {
            if (cameraId != "0") throw new System.ArgumentException("no camera " + cameraId);
            LightSensor.Torch(enabled);
        }

        // Hidden framework method, reached only through Java reflection.
        bool supportsCamera2ApiLocked(string cameraId) => true;
    }

    public class CameraCharacteristics : Java.Lang.Object
    {
        public static readonly Key FlashInfoAvailable = new Key();
        public Java.Lang.Object Get(Key key) => new Java.Lang.Boolean(key == FlashInfoAvailable);

        public class Key : Java.Lang.Object { }
    }
}
