/*
 * Runs a cloud operation and retries it once after re-authenticating when the server rejects the
 * current token. Either a 401 response or a push cancelled by an authentication error triggers a
 * fresh login; any other failure of those two exception types is rethrown. The delegate receives
 * false on the first run and true on the retry, so it can tell that the token was just renewed.
 */
using Dallenor.Models;
using Dallenor.Views;
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dallenor.Azure
{
	public class AzureOperationRunner
	{
	    public AzureOperation operation;

		public delegate Task AzureOperation(bool isNewAuthToken);

		public AzureOperationRunner(AzureOperation operation) {
		    this.operation = operation;
		}

		public async Task ExecuteAsync()
		{
			var invalidTokenError = false;
			try
			{
				await operation(false);
			}
			catch (MobileServiceInvalidOperationException e)
			{
				var response = e.Response;
				// Both catch blocks only set this flag; re-authentication happens after them.
				if (response != null && response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					invalidTokenError = true;
				}
				else
				{
					throw e;
				}
			}
			catch (MobileServicePushFailedException e) {
				if (e.PushResult?.Status == MobileServicePushStatus.CancelledByAuthenticationError) {
					invalidTokenError = true;
				} else {
					throw e;
				}
			}

			if (invalidTokenError)
			{
				var dataManager = DataManager.DefaultManager;
				string userId = dataManager.User?.Id;
				var authResult = await dataManager.AuthenticateLoginAsync(false);
				if (authResult.Success)
				{
					//If user changed, clear user database                
					string newId = dataManager.User?.Id;
					// A previous id of null never clears data; for example, user A replaced by
					// user B clears the database before the retry.
					if (userId != null && userId != newId)
					{
						await dataManager.ClearUserDatabase();
					}

					// An exception from this second attempt is not caught here and reaches the
					// caller.
					await operation(true);
				}
				else
				{
					// A failed login signs out and switches to the login landing page unless it is
					// already the main page.
					await dataManager.LogOut();
					if (!(Application.Current.MainPage is LoginLanding))
					{
						Application.Current.MainPage = NavigationFactory.CreateLoginLanding();
					}
				}
			}
		}
	}
}
