/*
 * Bridges IProgress and Rx: every value passed to the explicitly implemented Report is pushed to
 * the current subscribers.
 */
namespace Velocity.Shared.Framework.Reactive
{
    using System;
    using System.Reactive.Subjects;
    
    public sealed class ObservableProgress<T> : IObservable<T>, IProgress<T>
    {
        /// <summary>
        /// Subject keeps no history, so values reported before a subscription never reach it.
        /// </summary>
        private readonly Subject<T> _subject = new Subject<T>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _subject.Subscribe(observer);
        }

        void IProgress<T>.Report(T value)
        {
            _subject.OnNext(value);
        }
    }
}
