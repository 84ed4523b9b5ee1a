/*
 * Turns PropertyChanged and CollectionChanged events into Rx observables. Each expression overload
 * converts its lambda with MetaProperty.From and passes it to the matching MetaProperty overload.
 * For a single object, that overload wraps it in an ObservableProperty. For a stream of objects,
 * it builds one per arriving object and follows only the latest. ObservableOnPropertyChanged is
 * the building block that filters the raw event by property name.
 */
namespace Velocity.Shared.Framework.Reactive
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reactive.Linq;

    public static class ObservablePropertyExtensions
    {
        public static IObservable<TResult> WatchProperty<T, TResult>(this T source, Expression<Func<T, TResult>> exprProp)
            where T : class, INotifyPropertyChanged
        {
            return source.WatchProperty(MetaProperty.From(exprProp));
        }

        public static IObservable<TResult> WatchProperty<T, TResult>(this T source, MetaProperty<T, TResult> metaProp)
            where T : class, INotifyPropertyChanged
        {
            return new ObservableProperty<T, TResult>(source, metaProp);
        }

        /// <summary>
        /// Use this overload for a chain such as a.B.C, where B can be replaced, so the watch moves
        /// to the new B.
        /// </summary>
        public static IObservable<TResult> WatchProperty<T, TResult>(this IObservable<T> observable, Expression<Func<T, TResult>> exprProp)
            where T : class, INotifyPropertyChanged
        {
            return observable.WatchProperty(MetaProperty.From(exprProp));
        }

        public static IObservable<TResult> WatchProperty<T, TResult>(this IObservable<T> observable, MetaProperty<T, TResult> metaProp)
            where T : class, INotifyPropertyChanged
        {
            // Switches to each new source as it arrives and drops the one before. A null source
            // yields default(TResult).
            return observable.Select(a => a != null ? new ObservableProperty<T, TResult>(a, metaProp) : Observable.Return(default(TResult))).Switch();
        }

        /// <summary>
        /// The handler is attached to PropertyChanged when subscribed and removed on dispose. func
        /// reads the current state of source on each event rather than using the event's data.
        /// </summary>
        internal static IObservable<TResult> ObservableOnPropertyChanged<T, TResult>(this T source, string propertyName, Func<T, TResult> func)
            where T : class, INotifyPropertyChanged
        {
            // Emits func(source) each time the named property changes. An event with a null or
            // empty name, meaning all properties, is not matched.
            return Observable.Select(
                   Observable.Where(
                       Observable.FromEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                           h => (s,e) => h(e),
                           h => source.PropertyChanged += h,
                           h => source.PropertyChanged -= h),
                       a => a.PropertyName == propertyName),
                       a => func(source));
        }

        /// <summary>
        /// Each item carries both sender and args, so subscribers can tell which collection
        /// changed; the handler is removed when the subscription is disposed.
        /// </summary>
        public static IObservable<System.Reactive.EventPattern<NotifyCollectionChangedEventArgs>> WatchCollection(this INotifyCollectionChanged source)
        {
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                h => source.CollectionChanged += h,
                h => source.CollectionChanged -= h
                );
        }
    }
}
