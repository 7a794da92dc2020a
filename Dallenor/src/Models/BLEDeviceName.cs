/*
 * Pairs a device's original name with a custom name chosen for it, with a string Id identifying
 * the record.
 */
using System;
namespace Dallenor.Models
{
	public class BLEDeviceName
	{
		public String Id { get; set; }
		public String OriginalName { get; set; }
		public String CustomName { get; set; }


		public BLEDeviceName()
		{}

		public BLEDeviceName(String originalName, String customName)
		{
			OriginalName = originalName;
			CustomName = customName;
		}
	}
}
