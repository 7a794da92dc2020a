namespace Dallenor
{
    /// <summary>
    /// Whether the app is in the foreground, fed by App's lifecycle calls. It starts in the
    /// background until OnStart; each call sets the flag, then raises the event.
    /// </summary>
    public class ApplicationState
    {
        public static ApplicationState Instance { get; } = new ApplicationState();

        public event OnApplicationStateChanged ApplicationStateChangedEvent;

        public bool IsForeground { get; private set; }

        public void OnStart()
        {
            setForeground(true);
        }

        public void OnResume()
        {
            setForeground(true);
        }

        public void OnSleep()
        {
            setForeground(false);
        }

        void setForeground(bool foreground)
        {
            IsForeground = foreground;
            ApplicationStateChangedEvent?.Invoke(foreground);
        }
    }
}
