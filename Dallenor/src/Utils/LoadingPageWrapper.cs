/*
 * Placeholder page that swaps itself for a lazily built target page when it first appears, after
 * the configured loading delay when there is one; the target is either pushed onto the navigation
 * stack in place of the placeholder or made the application's main page.
 */
using System;
using Dallenor.Config;
using Dallenor.Controls;
using Xamarin.Forms;

namespace Dallenor.Utils
{
	class LoadingPageWrapper : DallenorContentPage
	{
		LoadHelper loadHelper;

		public delegate void PageInitialize(Page page);

		public LoadingPageWrapper(Func<Page> targetPageGetter, bool stack, PageInitialize pageInitialize)
		{
			loadHelper = new LoadHelper(this, targetPageGetter, stack, pageInitialize);

			Appearing += LoadingPageWrapper_Appearing;
		}

		void LoadingPageWrapper_Appearing(object sender, EventArgs e)
		{
			loadHelper.OnAppearing();
		}

		public static bool DoesPlatformNeedLoading()
		{
			IConfig config = DependencyService.Get<IConfig>();
			return config != null && config.DelayBeforeInflatingHeavyActivities > 0;
		}

		class LoadHelper : DelayLoadingHelper
		{
			ContentPage loadingPage;
			Func<Page> targetPageGetter;
			bool stack;

			public LoadHelper(ContentPage loadingPage, Func<Page> targetPageGetter, bool stack, PageInitialize pageInitalize)
			{
				this.loadingPage = loadingPage;
				this.targetPageGetter = targetPageGetter;
				this.stack = stack;

				// The optional callback configures the placeholder page, not the target.
				if (pageInitalize != null)
				{
					pageInitalize(loadingPage);
				}
			}

			public override void attachLoadingView(View loadingView)
			{
				loadingPage.Content = loadingView;
			}

			public async override void continueInitializing()
			{
				if (stack)
				{
					// Pushing before removing keeps the placeholder or the target on the stack at
					// every moment; the push is not animated.
					await loadingPage.Navigation.PushAsync(targetPageGetter(), false);
					loadingPage.Navigation.RemovePage(loadingPage);
				}
				else {
					App.Current.MainPage = targetPageGetter();
				}
			}
		}
	}
}
