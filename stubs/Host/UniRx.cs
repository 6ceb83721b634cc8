// Stand-in for UniRx, which NuGet does not serve: the few members the library calls, handed on
// to System.Reactive.
using System;
using System.Reactive.Subjects;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return Rx.Create(subscribe);
        }

        public static IObservable<T> Return<T>(T value)
        {
            return Rx.Return(value);
        }

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source,
            Func<TException, IObservable<T>> errorHandler) where TException : Exception
        {
            return Rx.Catch(source, errorHandler);
        }

        /// <summary>
        /// On a TException calls onError and subscribes again after delay, up to retryCount times,
        /// then passes the error on. Other exceptions pass straight on.
        /// </summary>
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source,
            Action<TException> onError, int retryCount, TimeSpan delay) where TException : Exception
        {
            return Rx.Defer(() =>
            {
                var retries = 0;

                IObservable<T> Attempt()
                {
                    return Rx.Catch(source, (TException ex) =>
                    {
                        onError(ex);
                        if (retries >= retryCount)
                        {
                            return Rx.Throw<T>(ex);
                        }

                        retries++;
                        return Rx.DelaySubscription(Attempt(), delay);
                    });
                }

                return Attempt();
            });
        }

        /// <summary>
        /// Lets an observable be awaited: the last value, or its error.
        /// </summary>
        public static AsyncSubject<T> GetAwaiter<T>(this IObservable<T> source)
        {
            return Rx.GetAwaiter(source);
        }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;
    }
}
