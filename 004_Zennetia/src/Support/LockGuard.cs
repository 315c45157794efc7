/*
 * A non-blocking guard that cannot be re-entered. Enter throws a new TException if another thread
 * holds the monitor or the holder enters again. Disposing the result clears the flag and exits the
 * monitor, so it must happen on the entering thread.
 */
using System;

namespace Support
{
	internal class LockGuard<TException> where TException : Exception
	{
		private sealed class LockReleaser : IDisposable {
			private Action releaseAction;
			public LockReleaser(Action releaseAction) {
				this.releaseAction = releaseAction;
			}

			public void Dispose() {
				releaseAction();
			}
		}
		private bool isLocked;

		public bool IsLocked {
			get {
				System.Threading.Thread.MemoryBarrier();
				return isLocked;
			}

			private set {
				isLocked = value;
			}
		}

		public IDisposable Enter()
		{
			if (!System.Threading.Monitor.TryEnter(this))
			{
				throw Activator.CreateInstance<TException>();
			}

			// TryEnter succeeds again for the owning thread, so this flag is what rejects
			// re-entry.
			if (isLocked)
			{
				System.Threading.Monitor.Exit(this);
				throw Activator.CreateInstance<TException>();
			}

			IsLocked = true;
			return new LockReleaser(() =>
			{
				IsLocked = false;
				System.Threading.Monitor.Exit(this);
			});
		}
	}
}
