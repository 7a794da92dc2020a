/*
 * Implements IHockeyApp by opening the HockeyApp SDK's feedback activity, started from the
 * application context rather than from an activity.
 */
using Dallenor.Impl;
using Dallenor.Views;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Views;
using HockeyApp.Android;
#pragma warning disable CS0618 // ignore obsolete warning

namespace Dallenor.Droid.Impl {
  class HockeyAppImpl : IHockeyApp {
    public void ShowFeedback () {
      FeedbackManager.ShowFeedbackActivity (Android.App.Application.Context);
    }
  }
}
