/*
 * Closes the current Android activity taken from the Forms context, and does nothing when that
 * context is not an activity.
 */
using Android.App;
using Xamarin.Forms;
using Dallenor.AndroidImpl;

namespace Dallenor.Droid.AndroidImpl
{
    public class AndroidActivity : IAndroidActivity
    {
        public void Finish()
        {
            var activity = Forms.Context as Android.App.Activity;

            activity?.Finish();
        }
    }
}
