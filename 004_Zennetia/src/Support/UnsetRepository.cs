/*
 * Overrides every shown RepositoryBase query, lookup, load and property so that each one throws
 * RepositoryNotSetException. No call on this object returns data or an empty result. It fails at
 * once instead, so callers must be ready for that exception from any member. A single shared
 * object of this type is created when the type is initialized and exposed as Instance.
 */
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Support
{
    internal class UnsetRepository : RepositoryBase
    {
        public static UnsetRepository Instance = new UnsetRepository();

        // Data retrieval
        public override IEnumerable<GISObject> QueryObjects(TableQuery tableQuery, BoundingBox bb)
        { throw new RepositoryNotSetException(); }

        /// <summary>
        /// The exception is thrown before radius is written, so a caller's radius variable keeps
        /// the value it passed in.
        /// </summary>
        public override IEnumerable<GISObject> QueryNearest(TableQuery query, LatLon ll, ref double radius)
        {throw new RepositoryNotSetException(); }

        public override Country[] GetCountriesIn(BoundingBox bb)
        {throw new RepositoryNotSetException(); }

        internal override bool CountryHasData(Country Country)
        {throw new RepositoryNotSetException(); }

        public override List<SimpleRepository> GetRepositoriesForCountry(Country Country)
        {throw new RepositoryNotSetException(); }

        internal override bool CountryHasRepositories(Country Country)
        {throw new RepositoryNotSetException(); }

        internal override RegionLookup[] GetRepositoryInfos(Country Country)
        {throw new RepositoryNotSetException(); }

        internal override IGeoCoder GetGeoCoder(Country country)
        {throw new RepositoryNotSetException(); }

        internal override void LoadRepositories(List<DrillDownGeoCoder2> openedGeoFiles, Country Country)
        {throw new RepositoryNotSetException(); }

        /// <summary>
        /// Opening transactional repositories fails the same way, whatever oncoId, ignoreCache,
        /// countries or bounding box are passed.
        /// </summary>
        internal override Zennetia.SyraLor.Transactional.TransactionalRepository[] OpenTransactionalRepositories(string oncoId, bool ignoreCache, Country[] cs, BoundingBox bb)
        {throw new RepositoryNotSetException(); }

        public override bool HasGlobalData { get { throw new RepositoryNotSetException(); } }
        public override string CopyrightString { get { throw new RepositoryNotSetException(); } }
        public override Country[] Countries { get { throw new RepositoryNotSetException(); } }
        public override string[] Regions { get { throw new RepositoryNotSetException(); } }
    }
}
