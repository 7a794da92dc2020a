// Stands in for the smaller parts of Mono.Android the head calls: Android.Graphics (+ .Drawables),
// Android.Util, Android.Text (+ .Method), Android.Runtime, Android.Provider (secure settings kept by
// the phone), Android.Webkit's cookie managers, the framework's Android.Resource ids; and for
// HockeyApp.Android's FeedbackManager and MSAL's Android PlatformParameters.
// Android.Net, Android.Support.V4.Content, .V4.View and .V7.App are named by the head's usings only.
using System;
using Android.Content;
using StandIn;

namespace Android
{
    /// <summary>Framework resource ids.</summary>
    public static class Resource
    {
        public static class String { public const int Cancel = 0x01040000, Ok = 0x0104000a; }
        public static class Color { public const int Transparent = 0x0106000d; }
        public static class Attribute { public const int SelectableItemBackground = 0x0101030e; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public byte R, G, B, A;
        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        public static readonly Typeface Default = new Typeface(), DefaultBold = new Typeface();
    }

    public class SurfaceTexture : Java.Lang.Object { public SurfaceTexture(int texName) { } }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public float Density { get; set; }
    }

    public interface IAttributeSet { }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, MaskClass = 0xf, MaskVariation = 0xff0,
        TextVariationUri = 0x10, NumberVariationPassword = 0x10, TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80,
        NumberFlagDecimal = 0x2000, TextFlagCapSentences = 0x4000, TextFlagNoSuggestions = 0x80000
    }

    public interface ISpanned : Java.Lang.ICharSequence { }

    public interface IInputFilter
    {
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class SpannedString : Java.Lang.String, ISpanned { public SpannedString(string text) : base(text) { } }

    /// <summary>Keeps the text to at most Max characters: what would pass it is cut off.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // Unlike Android's InputFilter.LengthFilter, the cut is not moved back when the last
            // kept character is a high surrogate, so a surrogate pair can be split; the kept part
            // is a new plain string, not a sub-sequence of the source.
            var keep = Max - (dest.Length() - (dend - dstart));
            if (keep >= end - start) return null;
            return new Java.Lang.String(keep <= 0 ? "" : source.ToString().Substring(start, keep));
        }
    }

    public static class TextUtils
    {
        public enum TruncateAt { End }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod { }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    /// <summary>Names the app's generated Resource class.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class Secure
        {
            public const string LocationMode = "location_mode", LocationProvidersAllowed = "location_providers_allowed";

            /// <summary>
            /// The resolver is ignored and values come from Phone.SecureSettings; a stored value
            /// that is not an integer throws FormatException from int.Parse here, where Android
            /// throws SettingNotFoundException for it.
            /// </summary>
            public static int GetInt(ContentResolver cr, string name) =>
                Phone.SecureSettings.TryGetValue(name, out var v) ? int.Parse(v) : throw new SettingNotFoundException(name);

            public static string GetString(ContentResolver cr, string name) =>
                Phone.SecureSettings.TryGetValue(name, out var v) ? v : null;
        }

        public class SettingNotFoundException : Exception { public SettingNotFoundException(string name) : base(name) { } }
    }
}

namespace Android.Webkit
{
    public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }

    /// <summary>The phone runs no web view, so there are no cookies to remove.</summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        /// <summary>
        /// The callback runs at once on the calling thread and always gets false; Android calls it
        /// later, with true when any cookie was removed.
        /// </summary>
        public void RemoveAllCookies(IValueCallback callback) => callback?.OnReceiveValue(new Java.Lang.Boolean(false));
        public void RemoveAllCookie() { }
        public void RemoveSessionCookie() { }
        public void Flush() { }
    }

    public class CookieSyncManager : Java.Lang.Object
    {
        public static CookieSyncManager CreateInstance(Context context) => new CookieSyncManager();
        public void StartSync() { }
        public void StopSync() { }
        public void Sync() { }
    }
}

namespace Android.Net { public class Uri : Java.Lang.Object { } }
namespace Android.Support.V4.Content { public static class ContextCompat { } }
namespace Android.Support.V4.View { public static class ViewCompat { } }
namespace Android.Support.V7.App { public class AppCompatActivity : Android.App.Activity { } }

namespace HockeyApp.Android
{
    public static class FeedbackManager
    {
        public static void ShowFeedbackActivity(global::Android.Content.Context context) =>
            Phone.Print("[HockeyApp] feedback screen opened");
    }
}

namespace Microsoft.Identity.Client
{
    public class PlatformParameters : IPlatformParameters
    {
        public PlatformParameters(Android.App.Activity callerActivity) { CallerActivity = callerActivity; }
        public Android.App.Activity CallerActivity { get; }
    }
}
