using System;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    public static class Patterns
    {
        /// <summary>
        /// Runs the action until it succeeds. After each failure onError is asked: true runs it
        /// again, false gives up with an OperationCanceledException holding the failure.
        /// </summary>
        public static async Task<T> OptionalRetryAsync<T>(Func<Task<T>> action, Func<Exception, bool> onError)
        {
            while (true)
            {
                try
                {
                    return await action();
                }
                catch (Exception e)
                {
                    if (!onError(e))
                        throw new OperationCanceledException("Not retried after an error.", e);
                }
            }
        }

        public static Task OptionalRetryAsync(Func<Task> action, Func<Exception, bool> onError)
        {
            return OptionalRetryAsync<object>(async () =>
            {
                await action();
                return null;
            }, onError);
        }
    }
}
