/*
 * Exposes the process-wide .NET DNS refresh timeout as a read-write property, passing reads and
 * writes straight through.
 */
using Dallenor.Azure;

namespace Dallenor.Droid.Azure
{
	class ServicePointManager : IServicePointManager
	{
		public int DnsRefreshTimeout
		{
			get
			{
				return System.Net.ServicePointManager.DnsRefreshTimeout;
			}

			set
			{
                System.Net.ServicePointManager.DnsRefreshTimeout = value;
			}
		}
	}
}
