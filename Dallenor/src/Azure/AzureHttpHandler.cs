/*
 * Wraps outgoing HTTP requests to attach the current user's bearer token and to adjust DNS caching
 * after failures. The user comes from the DataManager passed to the constructor. The DNS refresh
 * timeout is read and written through the platform IServicePointManager taken from
 * DependencyService. A name-resolution failure drops that timeout to 1. Any success, or any other
 * WebException, sets it back to 120000.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using Xamarin.Forms;

namespace Dallenor.Azure
{
	class AzureHttpHandler : DelegatingHandler
	{
		private const int DEFAULT_DNS_TIMEOUT = 120000;
		private const int ON_ERROR_DNS_TIMEOUT = 1;

		private DataManager dataManager;
        private IServicePointManager servicePointManager;

		public AzureHttpHandler (DataManager dataManager) {
			this.dataManager = dataManager;
            servicePointManager = DependencyService.Get<IServicePointManager>();
        }

		/// <summary>
		/// Public shortcut for callers holding the handler directly, since the inherited overload
		/// is protected; it sends with no cancellation.
		/// </summary>
		public new Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
		{
			return SendAsync(request, CancellationToken.None);
		}

		protected override async Task<HttpResponseMessage> SendAsync(
	        HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var user = dataManager.User;
			if (user != null)
			{
				// When no user is set, the request goes out without an Authorization header.
				request.Headers.Add("Authorization", "bearer " + user.Token);
			}
			try
			{
				var result = await base.SendAsync(request, cancellationToken);
				restoreDnsTimeout();
				return result;
			}
			catch (WebException e)
			{
				// Only WebException is inspected; any other exception type leaves the DNS timeout
				// as it was.
				if (e.Status == WebExceptionStatus.NameResolutionFailure)
				{
					DisableDnsCache();
				}
				else
				{
					restoreDnsTimeout();
				}
				throw e;
			}
            
		}

		public int DnsRefreshTimeout
        {
            get
            {
                return servicePointManager.DnsRefreshTimeout;
            }
            set
            {
                servicePointManager.DnsRefreshTimeout = value;
            }
        }

		public void DisableDnsCache() {
			servicePointManager.DnsRefreshTimeout = ON_ERROR_DNS_TIMEOUT;
		}

		private void restoreDnsTimeout()
		{
			// Writes only when the value differs, so the usual success path leaves the setting
			// untouched.
			if (servicePointManager.DnsRefreshTimeout != DEFAULT_DNS_TIMEOUT)
			{
				servicePointManager.DnsRefreshTimeout = DEFAULT_DNS_TIMEOUT;
			}
		}
	}
}
