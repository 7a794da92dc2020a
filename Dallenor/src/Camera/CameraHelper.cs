namespace Dallenor.Camera
{
    /// <summary>
    /// Keeps track of whether the camera is open, so a second Open or Close does nothing and a
    /// sender can see that the page closed the camera mid-transmission.
    /// </summary>
    public class CameraHelper
    {
        readonly ICamera camera;

        public CameraHelper(ICamera camera)
        {
            this.camera = camera;
        }

        public bool IsOpened { get; private set; }

        public bool Open()
        {
            if (!IsOpened)
            {
                IsOpened = camera.Open();
            }
            return IsOpened;
        }

        public void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                camera.Close();
            }
        }

        public void TurnFlashLightOn()
        {
            camera.TurnFlashLightOn();
        }

        public void TurnFlashLightOff()
        {
            camera.TurnFlashLightOff();
        }
    }
}
