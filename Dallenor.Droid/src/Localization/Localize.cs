using System;
using System.Globalization;
using System.Threading;
using Dallenor.Strings;
using Java.Util;

namespace Dallenor.Droid.Localization {
  public class Localize : ILocalize {
    /// <summary>
    /// Sets both cultures so number/date formatting and resource lookup agree.
    /// </summary>
    public void SetLocale (CultureInfo ci) {
      Thread.CurrentThread.CurrentCulture = ci;
      Thread.CurrentThread.CurrentUICulture = ci;
    }

    public CultureInfo GetCurrentCultureInfo () {
      var netLanguage = "en";
      var androidLocale = Java.Util.Locale.Default;
#pragma warning disable CS0618 // ignore obsolete warning
      // Java locales use underscores ("en_US"), .NET names use hyphens ("en-US"), so the separator
      // is swapped before mapping.
      netLanguage = AndroidToDotnetLanguage (androidLocale.ToString ().Replace ("_", "-"));
      CultureInfo ci = null;
      // Two fallbacks: the bare language code, then English; the method never returns null.
      try {
        ci = new CultureInfo (netLanguage);
      } catch (CultureNotFoundException) {
        // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
        // fallback to first characters, in this case "en"
        try {
          var fallback = ToDotnetFallbackLanguage (new PlatformCulture (netLanguage));
          ci = new CultureInfo (fallback);
        } catch (CultureNotFoundException) {
          // Android language not valid .NET culture, falling back to English
          ci = new CultureInfo ("en");
        }
      }
      return ci;
    }

    /// <summary>
    /// Maps Android locale names that .NET does not accept to a .NET name; anything unlisted passes
    /// through unchanged.
    /// </summary>
    private string AndroidToDotnetLanguage (string androidLanguage) {
      var netLanguage = androidLanguage;
      switch (androidLanguage) {
        case "ms-BN":
        case "ms-MY":
        case "ms-SG":
          netLanguage = "ms";
          break;
        case "in-ID":
          netLanguage = "id-ID";
          break;
        case "gsw-CH":
          netLanguage = "de-CH";
          break;
      }
      return netLanguage;
    }

    /// <summary>
    /// Used only after the full name failed; "gsw" has no bare .NET culture here, so it maps to
    /// Swiss German.
    /// </summary>
    private string ToDotnetFallbackLanguage (PlatformCulture platCulture) {
      var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
      switch (platCulture.LanguageCode) {
        case "gsw":
          netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
          break;
      }
      return netLanguage;
    }

  }
}
