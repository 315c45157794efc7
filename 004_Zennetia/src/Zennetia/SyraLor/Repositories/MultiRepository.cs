using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Support;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Transactional;

namespace Zennetia.SyraLor.Repositories
{
    /// <summary>
    /// A class which wraps a native multi repository.
    /// It holds a list of C# LocalRepository objects.
    /// The achitecture of this class is that multiple repositories
    /// can be abstracted to one repository at a time. 
    /// All commands relating to a repository can be executed on this class.
    /// When it is disposed, all repositories in the
    /// multi repository are removed from it.
    /// </summary>
    public class MultiRepository : LocalRepository, IDisposable, IEnumerable, IEnumerable<LocalRepository>
    {
        /// <summary>
        /// This adopts a natively created MultiRepository.
        /// </summary>
        /// <param name="nat">The NativeObject for the MultiRepository.</param>
        protected internal MultiRepository(IntPtr nat) : base(nat)
        {
            // Takes a reference on the adopted native object for this wrapper.
            SyraLorNative2.ReposAddRef(Native);

            int count = SyraLorNative2.ReposGetRepositoryCount(Native);

            var n = new List<LocalRepository>();
            var n2 = new Set<string>();
            bool global = false;

            // Must exist before the loop, since CheckRegions reads Regions and HasGlobalData,
            // which walk this list.
            _list = new List<LocalRepository>();

            // Stores are checked in native order against those already accepted, so the earlier
            // store wins. For example, with A(germany) and then B(germany, france), A is kept and
            // B is rejected with {germany}.
            for (int i = 0; i < count; ++i)
            {
                LocalRepository repo = LocalRepository.GetRepositoryByPtr(SyraLorNative2.ReposGetRepository(Native, i));
                lock (LocalRepository.padlock)
                {
                    repo.IncrementMultiUsage();
                }
                try
                {
                    CheckRegions(repo);
                    _list.Add(repo);
                }
                catch (OverlappingRegionsException e)
                {
                    n.Add(repo);
                    global = global || e.GlobalOverlap;
                    foreach (string r in e.Regions)
                    {
                        n2.Add(r);
                    }
                }
            }

            // Rejected stores were never put in the list; this detaches them from the native
            // object before the exception is thrown.
            foreach (LocalRepository repo in n)
            {
                RemoveRepository(repo);
            }

            if (n.Count > 0)
                throw new OverlappingRegionsException(global, n2);
            
            // This is reached only when no store overlapped. It maps the native pointer back to
            // this wrapper without keeping the wrapper alive.
            lock (LocalRepository.padlock)
            {
                LocalRepository.nativeRepositories[Native] = new WeakReference(this);
            }
        }

        /// <summary>
        /// Constructor for class MultiRepository.
        /// </summary>
        /// <param name="repository">A list of LocalRepositories to add upon class construction</param>
        /// <seealso cref="Zennetia.SyraLor.LocalRepository"/>
        public MultiRepository(params LocalRepository[] repository) : this()
        {
            // Each store goes through the overlap check; if one throws, the stores before it stay
            // added.
            foreach (LocalRepository repo in repository)
            {
                AddRepository(repo);
            }
        }

        /// <summary>
        /// Constructor for class MultiRepository.  This constructor just creates an empty repository.
        /// </summary> 
        public MultiRepository() : this(SyraLorNative2.ReposConstruct())
        {
        }

        /// <summary>
        /// Any overlapping stores in the folder make the adopting constructor throw
        /// OverlappingRegionsException.
        /// </summary>
        public MultiRepository(string path) : this(SyraLorNative2.ReposLoadFolder(path))
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            string comma = "";
            for (int i = 0; i < _list.Count; ++i)
            {
                sb.Append(comma + _list[i]);
                comma = ", ";
            }
            sb.Append("]");
            return sb.ToString();
        }

        /// <summary>
        /// This finds all the countries in a bounding box.
        /// </summary>
        /// <param name="bb">The bounding box to examine.</param>
        /// <returns>A list of Zennetia::SyraLor::Country that intersect with the bounding box.</returns>
        /// <seealso cref="Zennetia.SyraLor.Country"/>
        public override Country[] GetCountriesIn(BoundingBox bb)
        {
            Set<Country> ret = new Set<Country>();
            foreach (LocalRepository repos in _list)
            {
                ret.AddRange(repos.GetCountriesIn(bb));
            }

            return ret.ToArray();
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// This gets the repository at the specified index within the MultiRepository.
        /// 
        /// </summary>
        /// <param name="index">Index of the repository in the multi repository to retrieve, zero based.</param>
        /// <returns>LocalRepository at the index specified.</returns>
        /// <seealso cref="Zennetia.SyraLor.LocalRepository"/>

        public LocalRepository this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        /// <summary>
        /// IEnumerable wrapper so you are able to enumerate the repositories inside this class.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _list.Count; i++)
            {
                yield return _list[i];
            }
        }

        /// <summary>
        /// Yields this first, then every store depth first, including the stores inside nested
        /// multi repositories.
        /// </summary>
        internal override IEnumerable<Repository> EnumerateSelf()
        {
            yield return this;

            foreach (var repository in _list)
            {
                foreach (var subRepository in repository.EnumerateSelf())
                {
                    yield return subRepository;
                }
            }
        }

        public override List<SimpleRepository> GetRepositoriesForCountry(Country Country)
        {
            var ret = new List<SimpleRepository>();
            foreach (LocalRepository repos in _list)
            {
                ret.AddRange(repos.GetRepositoriesForCountry(Country));
            }
            return ret;
        }

        /// <summary>
        /// Numbers every entry by its index in the merged list, including entries that were already
        /// in the list before this call.
        /// </summary>
        internal override void AppendCountryEntries(List<DrillDownGeoCoder2> list, Country Country)
        {
            foreach (var repo in _list)
            {
                repo.AppendCountryEntries(list, Country);
            }

            // make a copy of the order that they came in.
            for (var i = 0; i < list.Count; i++)
            {
                list[i].OldPosition = i;
            }
        }

        /// <summary>
        /// This collects the entries of all local repositories for the specified country.
        /// </summary>
        /// <param name="Country">The Country that we are wanting to work with.</param>
        internal override RegionLookup[] GetCountryBlocks(Country Country)
        {
            var ret = new List<RegionLookup>();
            foreach (LocalRepository repos in _list)
            {
                ret.AddRange(repos.GetCountryBlocks(Country));
            }
            return ret.ToArray();
        }

        internal override Transactional.TransactionalRepository[] OpenTransactionalRepositories(string TableName, bool ReadOnly, Country[] Countries, BoundingBox BBox)
        {
            var ret = new List<Transactional.TransactionalRepository>();
            foreach (LocalRepository repos in _list)
            {
                ret.AddRange(repos.OpenTransactionalRepositories(TableName, ReadOnly, Countries, BBox));
            }
            return ret.ToArray();
        }

        /// <summary>
        /// The first store in list order that has a geocoder wins; returns null when none has one
        /// or the list is empty.
        /// </summary>
        internal override IGeoCoder GetGeoCoder(Country Country)
        {
            foreach (LocalRepository repos in _list)
            {
                var geo = repos.GetGeoCoder(Country);
                if (geo != null)
                    return geo;
            }
            return null;
        }
        
        /// <summary>
        /// This specifies if the repository is a global or only regional repository.
        /// </summary>

        public override bool HasGlobalData
        {
            get
            {
                // False when the list is empty.
                foreach (LocalRepository repos in _list)
                {
                    if (repos.HasGlobalData)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns a nice copyright string from the repositories.
        /// </summary>
        public override string CopyrightString
        {
            get
            {
                // Add copyright to a lookup set to remove duplicates with different capitalisation.
                var set = new List<string>();

                foreach (LocalRepository repos in _list)
                {
                    string[] ss = repos.CopyrightString.Split(',');
                    foreach (string s in ss)
                    {
                        string t = s.Trim();
                        if (!string.IsNullOrEmpty(t))
                        {
                            string key = t.ToLower(CultureInfo.InvariantCulture);
                            // Linear, case-insensitive search that keeps the first spelling seen;
                            // "zennetia" in any case is always dropped. For example, "Abc, zennetia"
                            // and " ABC ,Xyz" give "Abc, Xyz".
                            if (!set.Exists((string l) => l.ToLower(CultureInfo.InvariantCulture) == key) &&
                                key != "zennetia")
                            {
                                set.Add(t);
                            }
                        }
                    }
                }

                return string.Join(", ", set.ToArray());
            }
        }

        /// <summary>
        /// A list of countries available in all local repositories.
        /// </summary>
        /// <returns>A list of Zennetia::SyraLor::Country</returns>
        /// <seealso cref="Zennetia.SyraLor.Country"/>
        public override Country[] Countries
        {
            get
            {
                List<Country> ret = new List<Country>();

                foreach (LocalRepository repos in _list)
                {
                    foreach (Country c in repos.Countries)
                    {
                        // Contains uses Equals, and first-seen order is kept.
                        if (!ret.Contains(c))
                            ret.Add(c);
                    }
                }

                return ret.ToArray();
            }
        }

        /// <summary>
        /// This gets a list of regions available in all the regional repositories.
        /// </summary>
        /// <returns>A list of region names</returns>
        public override string[] Regions
        {
            get
            {
                var list = new List<string>();
                // Not deduplicated here. CheckRegions stops two stores added through this class
                // from sharing a region, so a repeat can only come from within one store.
                foreach (LocalRepository r in _list)
                {
                    // In some cases there is a Global Repository and
                    // two regional repositories i.e:
                    // germany, france, and global. This can be combined
                    // to produce seamless country data when querying.
                    foreach (string s in r.Regions)
                    {
                        list.Add(s);
                    }
                }
                return list.ToArray();
            }
        }

        public override BoundingBox[] BoundingBoxes
        {
            get
            {
                var list = new List<BoundingBox>();
                foreach (var r in _list)
                    list.AddRange(r.BoundingBoxes);
                return list.ToArray();
            }
        }

        public override RepositoryBoundingBoxData[] BoundingBoxData
        {
            get
            {
                var list = new List<RepositoryBoundingBoxData>();
                foreach (var r in _list)
                    list.AddRange(r.BoundingBoxData);
                return list.ToArray();
            }
        }

        /// <summary>
        /// This function checks to see if a country exists inside OUR repository.
        /// </summary>
        /// <param name="Country">The Country you wish to check if exists in either of our repositories.</param>
        /// <returns>A boolean that answers (yes or no).</returns>
        internal override bool IsCountryAvailable(Country Country)
        {
            foreach (var r in _list)
                if (r.IsCountryAvailable(Country))
                    return true;
            return false;
        }

        internal override bool IsCountryEnabled(Country Country)
        {
            foreach (var r in _list)
                if (r.IsCountryEnabled(Country))
                    return true;
            return false;
        }

        /// <summary>
        /// This will add a repository to our list.
        /// </summary>
        /// <param name="repos">The repository to add.</param>
        /// <seealso cref="Zennetia.SyraLor.LocalRepository"/>
        public void AddRepository(LocalRepository repos)
        {
            // Runs before the lock and throws before any state changes, so a rejected store is
            // left untouched.
            CheckRegions(repos);
            lock (LocalRepository.padlock)
            {
                // The usage count, the managed list and the native list are updated together under
                // the shared lock.
                repos.IncrementMultiUsage();
                _list.Add(repos);
                SyraLorNative2.ReposAddRepository(Native, repos.Native);
            }
        }

        /// <summary>
        /// This will add a repository to our list.
        /// </summary>
        /// <param name="repos">The repository to add.</param>
        /// <seealso cref="Zennetia.SyraLor.LocalRepository"/>
        public void Add(LocalRepository repos)
        {
            // Same steps as AddRepository.
            CheckRegions(repos);
            lock (LocalRepository.padlock)
            {
                repos.IncrementMultiUsage();
                _list.Add(repos);
                SyraLorNative2.ReposAddRepository(Native, repos.Native);
            }
        }

        /// <summary>
        /// Checks the repository to see if it is a global or regional. 
        /// Intended For Internal Use.
        /// </summary>
        /// <param name="repos">Repository to check.</param>
        public void CheckRegions(LocalRepository repos)
        {
            bool global = false;
            Set<string> regions = new Set<string>();

            // A global overlap is reported only when both this repository and the new store carry
            // global data.
            if (this.HasGlobalData && repos.HasGlobalData)
            {
                global = true;
            }

            foreach (string nr in repos.Regions)
            {
                foreach (string r in this.Regions)
                {
                    // Exact, case-sensitive comparison: "germany" and "Germany" do not count as an
                    // overlap.
                    if (nr == r)
                        regions.Add(r);
                }
            }

            if (global || regions.Count > 0)
                throw new OverlappingRegionsException(global, regions);
        }

        /// <summary>
        /// This removes a specified repository from our list.
        /// </summary>
        /// <param name="repos">The LocalRepository that you are wanting to remove.</param>
        /// <seealso cref="Zennetia.SyraLor.LocalRepository"/>

        public void RemoveRepository(LocalRepository repos)
        {
            lock (LocalRepository.padlock)
            {
                _list.Remove(repos);
                SyraLorNative2.ReposRemoveRepository(Native, repos.Native);
                repos.DecrementMultiUsage();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Always takes index 0 because RemoveRepository shrinks the list; a foreach here
                // would throw. Stores are detached before the base releases the native object, and
                // only when disposing, because the finalizer path must not touch other managed
                // objects.
                while (_list.Count > 0)
                {
                    RemoveRepository(_list[0]);
                }
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applied to the stores only, not to this repository itself, unlike EnumerateSelf.
        /// </summary>
        internal override void ApplyAction(Action<Repository> action)
        {
            foreach (var r in _list)
                r.ApplyAction(action);
        }

        /// <summary>
        /// Unlike the non-generic enumerator, this one throws InvalidOperationException if a store
        /// is added or removed during enumeration.
        /// </summary>
        IEnumerator<LocalRepository> IEnumerable<LocalRepository>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        List<LocalRepository> _list;
        bool disposed = false;
    }
}
