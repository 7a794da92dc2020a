using System;

namespace Dallenor.Droid.Localization {
  /// <summary>
  /// A culture name split at its first hyphen or underscore: "en-ES" gives the language code "en".
  /// </summary>
  public class PlatformCulture {
    public PlatformCulture (string platformCultureString) {
      if (string.IsNullOrEmpty (platformCultureString)) {
        throw new ArgumentException ("Expected culture identifier", nameof (platformCultureString));
      }
      LanguageCode = platformCultureString.Replace ("_", "-").Split ('-')[0];
    }

    public string LanguageCode { get; private set; }
  }
}
