/*
 * Groups other data sets and serves them as one combined MultiRepository. The combined repository
 * is built lazily on first use. It is rebuilt whenever a dynamic member reports that a refresh is
 * available, after refreshing those members.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.GeoStream.Server
{
    [JSONSerializable]
    class DataFolder : DataSet
    {
        private List<DataSet> _subsets;
        private IList<DynamicDataSet> _dynamicDataSets;
        private MultiRepository _repository;
        private readonly object _lock = new object();
        private string _folder;

        internal DataFolder(string name, string folder, IEnumerable<DataSet> subsets) : base(name)
        {
            _folder = folder;
            _subsets = new List<DataSet>(subsets);
            // Only the dynamic members are kept here, because they are the only ones polled for
            // refreshes.
            _dynamicDataSets = ArrayUtils.OfType<DynamicDataSet>(subsets);
        }

        protected internal override Zennetia.SyraLor.Repositories.Repository Repository
        {
            get
            {
                // The unlocked check lets the common case, a built repository with nothing to
                // refresh, return without taking _lock.
                var needsRefresh = ArrayUtils.Any(_dynamicDataSets, dataSet => dataSet.IsRefreshAvailable());

                if (needsRefresh || _repository == null)
                    lock (_lock)
                        if (needsRefresh || _repository == null)
                        {
                            // Each member is asked again, and only those that still report a
                            // refresh are refreshed.
                            ArrayUtils.ForEach(_dynamicDataSets, dataSet =>
                                                     {
                                                         if (dataSet.IsRefreshAvailable())
                                                         {
                                                             dataSet.Refresh();
                                                         }
                                                     });

                            // Members whose repository is not a LocalRepository are left out of
                            // the combined repository.
                            var repositories = new List<LocalRepository>(_subsets.Count);
                            foreach (var dataSet in _subsets)
                            {
                                var localDataSet = dataSet.Repository as LocalRepository;
                                if (localDataSet != null)
                                    repositories.Add(localDataSet);
                            }

                            _repository = new MultiRepository(repositories.ToArray());
                        }
                return _repository;
            }
        }

        private DataFolder()
        {
        }

        /// <summary>
        /// A folder has no repository of its own; the Repository getter assembles one from the
        /// subsets instead.
        /// </summary>
        protected internal override Repository CreateRepository()
        {
            throw new NotSupportedException();
        }
    }
}
