/*
 * Pairs a background activity view model with a disposable, exposing the activity and forwarding
 * Dispose to that disposable alone.
 */
using System;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Services
{
    public sealed class BackgroundActivityScope : IDisposable
    {
        private readonly BackgroundActivityViewModel _activity;
        private readonly IDisposable _disposable;

        public BackgroundActivityScope(BackgroundActivityViewModel activity, IDisposable disposable)
        {
            _activity = activity;
            _disposable = disposable;
        }

        public BackgroundActivityViewModel Activity
        {
            get { return _activity; }
        }

        public void Dispose()
        {
            // Nothing on the activity is called here; ending the scope is whatever the given
            // disposable does.
            _disposable.Dispose();
        }
    }
}
