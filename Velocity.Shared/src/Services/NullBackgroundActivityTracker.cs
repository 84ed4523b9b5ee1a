/*
 * Tracker that records nothing: each BeginActivity returns a scope over a fresh view model and an
 * empty disposable.
 */
using System.Reactive.Disposables;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Services
{
	public class NullBackgroundActivityTracker : IBackgroundActivityTracker
	{
		public BackgroundActivityScope BeginActivity(string status)
		{
			return new BackgroundActivityScope(new BackgroundActivityViewModel(), Disposable.Empty);
		}
	}
}
