using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    /// <summary>
    /// A local repository with no native repository behind it (UnsetRepository stands for "no
    /// repository set"). Its subclasses answer the country questions under these names, which
    /// LocalRepository asks under its own.
    /// </summary>
    internal abstract class RepositoryBase : LocalRepository
    {
        protected RepositoryBase()
            : base(IntPtr.Zero)
        {
        }

        public abstract IEnumerable<GISObject> QueryObjects(TableQuery tableQuery, BoundingBox bb);

        public abstract IEnumerable<GISObject> QueryNearest(TableQuery query, LatLon ll, ref double radius);

        internal abstract bool CountryHasData(Country country);

        internal abstract bool CountryHasRepositories(Country country);

        internal abstract RegionLookup[] GetRepositoryInfos(Country country);

        internal abstract void LoadRepositories(List<DrillDownGeoCoder2> openedGeoFiles, Country country);

        internal sealed override bool IsCountryAvailable(Country country)
        {
            return CountryHasData(country);
        }

        internal sealed override bool IsCountryEnabled(Country country)
        {
            return CountryHasRepositories(country);
        }

        internal sealed override RegionLookup[] GetCountryBlocks(Country country)
        {
            return GetRepositoryInfos(country);
        }

        internal sealed override void AppendCountryEntries(List<DrillDownGeoCoder2> entries, Country country)
        {
            LoadRepositories(entries, country);
        }
    }
}
