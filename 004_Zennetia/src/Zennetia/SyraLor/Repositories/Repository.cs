using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Transactional;
using Support;

namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// A Repository is the source of geographic data. It is typically built
    /// from a map CD.
    /// </summary>
    public abstract partial class Repository : IDisposable
    {
        // To the outside world, there is only one repository.
        //
        // Threads without any repositories registered use this Repository:
        //     defaultRepo
        // Threads with a repository registered for their thread use this repository:
        //     [ThreadStatic] threadRepository

        [ThreadStatic]
        private static Repository currentThreadRepository;

        /// <summary>
        /// Shared across threads and read without a lock. Volatile makes a value written by one
        /// thread visible to the next read on another. The thread-static field above starts null on
        /// every thread.
        /// </summary>
        private static volatile Repository defaultRepo;

        // Disposed property implementation

        /// <summary>
        /// Track whether <see cref="Dispose(bool)"></see> has been called.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Regexes built with these options are compiled only in a 32-bit process. In a 64-bit
        /// process they are interpreted.
        /// </summary>
        internal static readonly RegexOptions RegexDefaultOptions =
            IntPtr.Size == 4
            ? RegexOptions.Compiled
            : RegexOptions.None;

        /// <summary>
        /// Yields just this instance. Because this is virtual, a subclass that groups other
        /// repositories can yield its members instead.
        /// </summary>
        internal virtual IEnumerable<Repository> EnumerateSelf()
        {
            yield return this;
        }

        internal static bool IsCurrentThreadGeoStream
        {
            get
            {
                // Resolves through CurrentThreadRepository, so on a thread with nothing registered
                // this tests the default repository.
                return CurrentThreadRepository is GeoStreamRepository;
            }
        }

        const string Comma = ",";

        private static void SetDefault(Repository repository)
        {
        }

        // ---------------------------------------- //
        // PROPERTIES
        // ---------------------------------------- //

        /// <summary>
        /// Gets the default Repository. If the SetDefaultRepository has been called, then that
        /// repository is returned. If a repository is currently in a transaction block
        /// then that repository is returned.
        /// </summary>
        public static Repository Default
        {
            get
            {
                // Lazily wraps the native default handle. Two threads may both see null here and
                // both look it up; the last write wins.
                if(defaultRepo == null)
                {
                    defaultRepo = LocalRepository.GetRepositoryByPtr(
                        SyraLorNative2.ReposGetDefault());
                }
                return defaultRepo;
            }

            set
            {
                // Assigning the current default again makes no native call.
                if(ReferenceEquals(defaultRepo, value))
                {
                    return;
                }

                var local = value as LocalRepository;
                // Only a LocalRepository has a native handle to hand over. Any other value, null
                // included, clears the native default, but only when a managed default was already
                // set.
                if(local != null)
                {
                    SetDefault(value);
                    SyraLorNative2.ReposSetDefault(local.Native);
                }
                else if(defaultRepo != null)
                {
                    SyraLorNative2.ReposSetDefault(IntPtr.Zero);
                }

                // Stored after the native call, so if that call throws, the managed default keeps
                // its old value.
                defaultRepo = value;
            }
        }

        /// <summary>
        /// Gets the repository registered for the current thread, without
        /// falling back to <see cref="Default"/>.
        /// </summary>
        internal static Repository ThreadRepositoryValue
        {
            get
            {
                return currentThreadRepository;
            }
        }

        /// <summary>
        /// Gets and sets the current thread's repository.
        /// Can be null (in which case <see cref="Default"/> is used).
        /// When set it becomes the default repository for subsequent calls on that thread.
        /// </summary>
        public static Repository CurrentThreadRepository
        {
            get
            {
                // Falls back on every read, so a thread with nothing registered follows later
                // changes to Default.
                return currentThreadRepository ?? Default;
            }

            set
            {
                if(value != currentThreadRepository)
                {
                    // Null is allowed and means fall back to Default. A disposed repository is
                    // refused before any state changes.
                    if(value != null && value.IsDisposed)
                    {
                        throw new ObjectDisposedException(
                            "Repository has been disposed");
                    }

                    currentThreadRepository = value;

                    var local = value as LocalRepository;
                    // A LocalRepository becomes the native current for this thread. Any other
                    // value, null included, clears the native thread current.
                    if(local != null)
                    {
                        SetDefault(value);
                        local.ActivateOnThread();
                    }
                    else
                    {
                        SyraLorNative2.ReposSetThreadCurrent(IntPtr.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a string representation of the data set in hex. For example 1DF00978.
        /// </summary>
        public string DatasetHashCodeString
        {
            get
            {
                // Format "X" is upper-case hex with no padding: 0x1DF00978 gives "1DF00978",
                // 0x00ABCDEF gives "ABCDEF", and a negative code gives all eight digits.
                return DatasetHashCode.ToString("X");
            }
        }

        /// <summary>
        /// An array of all the bounding boxes of the map data.
        /// </summary>
        public virtual BoundingBox[] BoundingBoxes
        {
            get
            {
                return new BoundingBox[]{};
            }
        }

        /// <summary>
        /// An array of all the bounding boxes of the map data. Has the names and
        /// data hash for the data the bounding boxes represent.
        /// </summary>
        public virtual RepositoryBoundingBoxData[] BoundingBoxData
        {
            get
            {
                // By default this is one entry for the whole repository. Subclasses holding
                // several data sets can return one entry each.
                return new RepositoryBoundingBoxData[]
                {
                    new RepositoryBoundingBoxData
                    {
                        Name=ToString(),
                        Hash=DatasetHashCodeString,
                        BoundingBoxes=BoundingBoxes
                    }
                };
            }
        }

        /// <summary>
        /// Returns a hash of the repositories that have data in the provided boundingbox.
        /// </summary>
        /// <param name="boundingbox"></param>
        /// <returns></returns>
        internal string ComputeBoundingBoxHash(BoundingBox boundingbox)
        {
            // The result depends only on the set of hashes, not their order. Hashes "B" and "A"
            // always join as "A,B" before hashing. With no intersecting data, the empty join is
            // still hashed. Two entries with the same hash both appear in the join.
            var repoBoundingData = GetIntersectingBoundingboxData(boundingbox);

            var hashCodes = new List<string>();
            repoBoundingData.ForEach(rbd => hashCodes.Add(rbd.Hash));
            hashCodes.Sort();

            var joinedHashCodes = string.Join(Comma, hashCodes.ToArray());
            // MD5 gives 32 hex characters and only the first 10 are kept, so distinct sets can
            // share a result.
            return GetMd5HashString(joinedHashCodes).Substring(0, 10);
        }

        private List<RepositoryBoundingBoxData> GetIntersectingBoundingboxData(BoundingBox boundingbox)
        {
            var data = new List<RepositoryBoundingBoxData>();
            foreach(var repo in BoundingBoxData)
            {
                foreach(var box in repo.BoundingBoxes)
                {
                    // The break adds each repository at most once, however many of its boxes
                    // intersect.
                    if(box.Intersects(boundingbox))
                    {
                        data.Add(repo);
                        break;
                    }
                }
            }

            return data;
        }

        private static string GetMd5HashString(string input)
        {
            // Use input string to calculate MD5 hash
            using(var md5 = System.Security.Cryptography.MD5.Create())
            {
                // ASCII maps every non-ASCII character to '?', so inputs differing only in such
                // characters hash alike.
                var inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                var hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                var sb = new System.Text.StringBuilder();
                foreach(var t in hashBytes)
                {
                    // Two upper-case digits per byte, so the 16 MD5 bytes give 32 characters.
                    sb.Append(t.ToString("X2"));
                }
                return sb.ToString();
            }
        }

        // ---------------------------------------- //
        // PUBLIC METHODS
        // ---------------------------------------- //

        /// <summary>
        /// A string representation of the Repositories Copyright.
        /// </summary>
        public abstract string CopyrightString
        {
            get;
        }

        /// <summary>
        /// Returns the countries that this repository has data for.
        /// </summary>
        public abstract Country[] Countries
        {
            get;
        }

        /// <summary>
        /// The unique regions in the countries in this repository.
        /// </summary>
        public abstract string[] Regions
        {
            get;
        }

        /// <summary>
        /// Does this repository contain data for the specified country.
        /// </summary>
        /// <param name="country">The Country to test</param>
        /// <returns>True if exists, otherwise false.</returns>
        public abstract bool HasCountry(Country country);

        /// <summary>
        /// Gets a unique identifier for this repository.
        /// </summary>
        public abstract int DatasetHashCode
        {
            get;
        }

        /// <summary>
        /// True if HasCountry(Country.World) is true.
        /// </summary>
        public abstract bool HasGlobalData
        {
            get;
        }

        #region Disposal

        /// <summary>
        /// Finalizer
        /// </summary>
        ~Repository()
        {
            // The finalizer passes false so overrides can skip work that touches other managed
            // objects.
            Dispose(false);
        }

        /// <summary>
        /// SyraLor repositories should always be disposed by calling this method (or the overload).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Only reached when Dispose(true) returns normally. If it throws, the finalizer still
            // runs later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The dispose pattern from MSDN. Marks this repository as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Sets the flag only. LocalRepository releases its handle before calling this.
            disposed=true;
        }

        /// <summary>
        /// Gets a value indicating whether this dispose method has yet been called.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return disposed;
            }
        }

        #endregion

        // ---------------------------------------- //
        // OTHER
        // ---------------------------------------- //

        /// <summary>
        /// Invokes the given action with this repository.
        /// </summary>
        internal virtual void ApplyAction(Action<Repository> action)
        {
            action(this);
        }
    }
}
