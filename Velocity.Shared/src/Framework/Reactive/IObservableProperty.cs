/*
 * An observable that also exposes its current value through Value.
 */
using System;

namespace Velocity.Shared.Framework.Reactive
{
    public interface IObservableProperty<out TResult> : IObservable<TResult>
    {
        TResult Value { get; }
    }
}
