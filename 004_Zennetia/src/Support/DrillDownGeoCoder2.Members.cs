namespace Support
{
	using System.Collections.Generic;
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Database;

	/// <summary>
	/// The members DrillDownGeoCoder, RegionData, Region2, MultiRepository and AddressMatcher call
	/// on an address file's store, under the names they use.
	/// </summary>
	internal partial class DrillDownGeoCoder2
	{
		private PreparedStatement countAtLevelStatement;

		/// <summary>The store's place in the order the repositories listed it.</summary>
		internal int OldPosition;

		public int NumRegionLevels
		{
			get { return this.RegionLevels; }
		}

		/// <summary>The levels below the regions: the subregion levels.</summary>
		public int AdditionalLevels
		{
			get { return this.SubregionLevels; }
		}

		/// <summary>The deepest subregion level a region search descends to, counted down from 0.</summary>
		internal int MaxDescendLevel
		{
			get { return this.SubregionLevels; }
		}

		public bool SearchNeighbours
		{
			get { return this.ExtendedSearch; }
			set { this.ExtendedSearch = value; }
		}

		/// <summary>Whether a search at a level also takes the levels below it (suburbs with cities).</summary>
		public bool MixSuburbsAndCities
		{
			get { return this.IncludeLowerLevels; }
			set { this.IncludeLowerLevels = value; }
		}

		internal RegionData[] SearchRegions(int level, Region2 parent, string name, Step step, uint maxResults, out SearchResult result, GeocodeContext.CancelFlag cancel)
		{
			return this.FindRegionsAtLevel(level, parent, name, step, maxResults, out result, cancel);
		}

		internal RegionData[] SearchRegions(int level, Region2 parent, string name, Step step, uint maxResults, out SearchResult result)
		{
			return this.FindRegionsAtLevel(level, parent, name, step, maxResults, out result);
		}

		internal RegionData[] SearchCountry(string name, uint maxResults, Step step, GeocodeContext.CancelFlag cancel)
		{
			return this.FindRegions(name, maxResults, step, cancel);
		}

		internal SearchResult SearchStreet(string name, int maxResults, GeocodeContext.CancelFlag cancel, List<StreetData> streets, List<Region2> regions, string qualifier, bool matchAddress, string postcode)
		{
			return this.FindStreets(name, maxResults, cancel, streets, regions, qualifier, matchAddress, postcode);
		}

		internal SearchResult SearchForStreetsInPostCode(string name, List<StreetData> streets, bool inRegion, uint[] zipIds, int maxResults, GeocodeContext.CancelFlag cancel, string qualifier, bool matchAddress, string postcode)
		{
			return this.FindStreetsInZips(name, streets, inRegion, zipIds, maxResults, cancel, qualifier, matchAddress, postcode);
		}

		internal bool ContainsPostcode(string postcode)
		{
			return this.HasLookupResults(postcode);
		}

		/// <summary>Collapses the spaces of an address built from its parts.</summary>
		internal static string NormalizeAddress(string address)
		{
			return TrimSpaces(address.Trim());
		}

		/// <summary>The number of regions at a level.</summary>
		internal int CountRegionsAtLevel(int level)
		{
			this.CheckDisposed();
			if (this.countAtLevelStatement == null)
			{
				this.countAtLevelStatement = this.Prepare("SELECT count(*) FROM regions WHERE level = @level");
			}

			this.countAtLevelStatement.Bind("level", level);
			this.countAtLevelStatement.Read();
			int count = this.countAtLevelStatement.ReadInt(0);
			this.countAtLevelStatement.Reset();
			return count;
		}
	}
}
