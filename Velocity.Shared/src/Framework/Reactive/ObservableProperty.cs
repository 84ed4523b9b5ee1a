/*
 * Exposes one property of an INotifyPropertyChanged object as an observable, built from the
 * property's name and compiled getter.
 */
namespace Velocity.Shared.Framework.Reactive
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    public sealed class ObservableProperty<T, TResult> : IObservable<TResult>
        where T : class, INotifyPropertyChanged
    {
        private readonly Func<T, TResult> _func;
        private readonly IObservable<TResult> _observable;
        private readonly T _initialSource;

        public ObservableProperty(T initialSource, MetaProperty<T, TResult> property)
        {
            _func = property.GetFunc;
            _observable = initialSource.ObservableOnPropertyChanged(property.Name, _func);
            _initialSource = initialSource;
        }

        public IDisposable Subscribe(IObserver<TResult> observer)
        {
            // Each subscriber gets the current value synchronously, before it is attached to the
            // change-driven sequence, so it never starts without a value.
            observer.OnNext(_func(_initialSource));
            return _observable.Subscribe(observer);
        }
    }
}
