/*
 * Helpers for ReaderWriterLock: TryUpgradeAndCheck checks a condition under a reader lock,
 * upgrades, and checks again; ReaderLockReleaser releases the lock on Dispose.
 */
using System;
using System.Threading;

namespace Support
{
    static class UpgradeLockHelper
    {
        internal static bool TryUpgradeAndCheck(ReaderWriterLock rwl, Zennetia.SyraLor.Util.Function<bool> alt)
        {
            var lc = new LockCookie();
            return TryUpgradeAndCheck(rwl, alt, ref lc);
        }

        internal static bool TryUpgradeAndCheck(ReaderWriterLock rwl, Zennetia.SyraLor.Util.Function<bool> alt, ref LockCookie lc)
        {
            rwl.AcquireReaderLock(-1);

            // Returning false here still leaves the reader lock held.
            if (!alt.Invoke()) return false;

            lc = rwl.UpgradeToWriterLock(-1);

            // Rechecked because another writer may run during the upgrade; true leaves the writer
            // lock held, with its cookie in lc.
            if (alt.Invoke()) 
                return true;

            rwl.DowngradeFromWriterLock(ref lc);
            return false;
        }
    }

    class ReaderLockReleaser : IDisposable
    {
        private ReaderWriterLock _rwl;

        internal ReaderLockReleaser(ReaderWriterLock rwl)
        {
            _rwl = rwl;
        }

        ~ReaderLockReleaser()
        {
            // never destroy the lock.
        }

        public void Dispose()
        {
            _rwl.ReleaseLock();
            _rwl = null;
        }
    }
}
