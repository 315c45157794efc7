using System;
using System.IO;
using System.Threading;

namespace Support
{
    /// <summary>
    /// Runs a file operation again when it fails with an IOException (a file held open by another
    /// process, a share that is briefly away), up to MaxAttempts times with a short pause between
    /// attempts. onRetry hears of each failed attempt that is tried again; onFailure of the last
    /// one, with the number of attempts made, and the operation then gives up quietly. Other
    /// exceptions are not caught.
    /// </summary>
    internal static class RetryRunner
    {
        internal const int MaxAttempts = 4;

        private const int PauseMilliseconds = 100;

        internal static void Run(Action action, Action<IOException> onRetry, Action<IOException, int> onFailure)
        {
            Retry<object>(() => { action(); return null; }, onRetry, onFailure);
        }

        internal static void Retry(Action action, Action<IOException> onRetry, Action<IOException, int> onFailure)
        {
            Run(action, onRetry, onFailure);
        }

        internal static T Retry<T>(Func<T> function, Action<IOException> onRetry, Action<IOException, int> onFailure)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return function();
                }
                catch (IOException exception)
                {
                    if (attempt >= MaxAttempts)
                    {
                        if (onFailure != null)
                            onFailure(exception, attempt);
                        return default(T);
                    }
                    if (onRetry != null)
                        onRetry(exception);
                    Thread.Sleep(PauseMilliseconds);
                }
            }
        }
    }
}
