using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// The names under which callers reach the current repository and ask what kind it is.
    /// </summary>
    public abstract partial class Repository
    {
        public static Repository DefaultRepository { get { return Default; } }

        /// <summary>The repository set on this thread itself, null when it uses the default.</summary>
        internal static Repository RawCurrentThreadRepository { get { return ThreadRepositoryValue; } }
        internal static Repository ThreadLocalRepository { get { return ThreadRepositoryValue; } }

        internal static RegexOptions DefaultRegexOptions { get { return RegexDefaultOptions; } }

        /// <summary>Whether the current thread works against a remote GeoStream server.</summary>
        internal static bool CurrentThreadIsRemote { get { return CurrentThreadRepository is GeoStreamRepository; } }
        internal static bool ThreadIsRemote { get { return CurrentThreadIsRemote; } }
        internal static bool IsGeoStream { get { return CurrentThreadIsRemote; } }
        internal static bool InGeoStreamMode { get { return CurrentThreadIsRemote; } }
        internal static bool IsGeoStreamMode { get { return CurrentThreadIsRemote; } }
        internal static bool IsOnline { get { return CurrentThreadIsRemote; } }

        /// <summary>Whether the current repository is gone, so nothing built from it can be used.</summary>
        internal static bool Disposed
        {
            get
            {
                var repository = CurrentThreadRepository;
                return repository == null || repository.IsDisposed;
            }
        }

        public string GetDatasetHash(BoundingBox bounds)
        {
            return ComputeBoundingBoxHash(bounds);
        }

        /// <summary>This repository and every repository it is made of.</summary>
        internal IEnumerable<Repository> GetReferencedRepositories()
        {
            return EnumerateSelf();
        }

        internal void ForAllRepositories(Action<Repository> action)
        {
            ApplyAction(action);
        }

        /// <summary>Runs the action against this repository with it as the thread's current one.</summary>
        internal virtual void InvokeWith(Action<Repository> action)
        {
            using (new WithRepository(this))
                action(this);
        }
    }
}
