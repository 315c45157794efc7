/*
 * Records which global vendor and which vendor–country pairs a data set uses, then turns them into
 * a repository on demand. AddCountry and SetGlobal only store state, and CreateRepository reads
 * it. That method asks a RepositoryDiscoverer for global repositories first, then for each
 * country's data in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Server
{
	[JSONSerializable]
	class DataServerDataSet : DataSet
	{
		#region Members

		#region Private

		private bool m_hasGlobal;
		private string m_globalVendor;
		/// <summary>
		/// Duplicate pairs are kept, and list order sets the order in which repositories are
		/// appended.
		/// </summary>
		private List<Pair<string, Country>> m_countryList = new List<Pair<string,Country>>();

		#endregion

		#endregion

		#region Constructors

		#region Private

		private DataServerDataSet()
			: base()
		{
		}

		#endregion

		internal DataServerDataSet(string name)
			: base(name)
		{
		}

		#endregion

		#region Methods

		#region Internal

		#region Methods

		internal void AddCountry(string vendor, Country country)
		{
			m_countryList.Add(new Pair<string, Country>(vendor, country));
		}

		internal void SetGlobal(string vendor)
		{
			m_hasGlobal = true;
			// A later call replaces the vendor; the flag stays set.
			m_globalVendor = vendor;
		}

		#endregion

		#endregion

		#region Protected Internals

		#region Methods

		protected internal override Zennetia.SyraLor.Repositories.Repository CreateRepository()
		{
			// With nothing configured, this returns an empty MultiRepository rather than null.
			if (!m_hasGlobal && m_countryList.Count <= 0)
				return new MultiRepository((LocalRepository[])null);

			RepositoryDiscoverer discoverer = new RepositoryDiscoverer();
			List<LocalRepository> repositories = new List<LocalRepository>();

			if (m_hasGlobal)
			{
				LocalRepository[] global = discoverer.FindGlobal(m_globalVendor);

				if (global != null)
					repositories.AddRange(global);
			}

			foreach (Pair<string, Country> country in m_countryList)
			{
				LocalRepository[] data = discoverer.FindData(country.second, country.first);

				if (data != null)
					repositories.AddRange(data);
			}

			// A single match is returned unwrapped.
			if (repositories.Count == 1)
				return repositories[0];  // Return just the one

			// This is also reached when discovery found nothing, giving a MultiRepository over an
			// empty array.
			return new MultiRepository(repositories.ToArray());
		}

		#endregion

		#endregion

		#endregion
	}
}
