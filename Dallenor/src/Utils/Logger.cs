/*
 * Thin wrappers over debug output: W writes without a newline, D with one.
 */
using System;

namespace Dallenor.Utils
{
	public static class Logger
	{
		public static void W(String message)
		{
			System.Diagnostics.Debug.Write(message);
		}

		public static void D(String message)
		{
			System.Diagnostics.Debug.WriteLine(message);
		}
	}
}
