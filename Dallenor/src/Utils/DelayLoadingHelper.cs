/*
 * Runs a page's heavy initialization once at most: at construction when no delay is configured,
 * otherwise on first appearance after a loading view has been shown for the configured number of
 * milliseconds.
 */
using System.Threading.Tasks;
using Dallenor.Config;
using Dallenor.Controls;
using Xamarin.Forms;

namespace Dallenor.Utils
{
	public abstract class DelayLoadingHelper
	{
		private bool inflated;

		public abstract void attachLoadingView(View loadingView);

		public abstract void continueInitializing();

		public void OnConstruct()
		{
			if (inflated)
			{
				return;
			}

			IConfig config = DependencyService.Get<IConfig>();

			if (config == null || config.DelayBeforeInflatingHeavyActivities <= 0)
			{
				continueInitializing();
				inflated = true;
			}
		}

		public async void OnAppearing()
		{
			if (inflated)
			{
				return;
			}

			// Set before the await so an Appearing raised during the delay does not start a second
			// load.
			inflated = true;

			IConfig config = DependencyService.Get<IConfig>();
			if (config == null || config.DelayBeforeInflatingHeavyActivities <= 0)
			{
				continueInitializing();
				inflated = true;
			}
			else {
				attachLoadingView(createLoadingView());
				await Task.Delay(config.DelayBeforeInflatingHeavyActivities);
				continueInitializing();
			}
		}

		protected View createLoadingView()
		{
			return new LoadingView();
		}

		/// <summary>
		/// True only when a config exists and its delay is positive.
		/// </summary>
		public static bool DoesPlatformNeedLoading()
		{
			IConfig config = DependencyService.Get<IConfig>();
			return config != null && config.DelayBeforeInflatingHeavyActivities > 0;
		}
	}
}
