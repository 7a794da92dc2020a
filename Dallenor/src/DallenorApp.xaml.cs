/*
 * Declares the callback signature for foreground and background changes of the app.
 */
namespace Dallenor
{
    public delegate void OnApplicationStateChanged(bool foreground);
}
