/*
 * Debug helpers: the current thread name from the platform's IDebugUtils service, and hyphenated
 * hex text for byte arrays.
 */
using System;

using Xamarin.Forms;

using Dallenor.Impl;

namespace Dallenor.Utils
{
	public class DebugUtils
	{

        public static string GetCurrentThreadName()
        {
            IDebugUtils debugUtils = DependencyService.Get<IDebugUtils>();
            if (debugUtils != null)
                return debugUtils.GetCurrentThreadName();

            // Null when no platform implementation is registered.
            return null;
        }

		// display output of byte[] in a nice way 
		public static string GetString(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
			{
                return "null or empty";
			}

			// For example, {0x01, 0x0A} gives "01-0A".
			return BitConverter.ToString(bytes);
		}
	}
}
