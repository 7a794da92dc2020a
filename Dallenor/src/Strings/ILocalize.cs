/*
 * Declares reading and setting the app's current culture for localization.
 */
using System.Globalization;

namespace Dallenor.Strings
{
	public interface ILocalize
	{
		CultureInfo GetCurrentCultureInfo ();
		void SetLocale (CultureInfo ci);
	}
}
