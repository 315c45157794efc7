/*
 * Answers region, postcode and street lookups for one country's drill-down database. The
 * constructor reads required metadata rows, checks the schema revision, and prepares most queries
 * up front into arrays indexed by region or subregion level and by a bit mask of which ancestor
 * levels get bound; statements made through Prepare are kept in one list that Dispose releases.
 * Region searches go through FindRegionsAtLevel, which either queries the optional metadata
 * connection's regioninfo table and filters by ancestor in memory, or picks a level- and
 * mask-specific statement, binds the parent chain and hands negative levels to FindSubregions.
 * Street searches expand the typed name through the word index and address matcher, then walk a
 * string B-tree by region clusters or query the zip ids of the regions' children, with AddStreet
 * merging duplicates. Transactions begun in the constructor stay open until Dispose.
 */
namespace Support
{
	using System;
	using System.Collections.Generic;
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Addresses;
	using Zennetia.SyraLor.Database;
	using Zennetia.SyraLor.Exceptions;
	using Zennetia.SyraLor.Indexes;
	using Zennetia.SyraLor.Util;
	
	internal partial class DrillDownGeoCoder2 : IDisposable
	{
		private const int MaxRegionResults = 5000;
		
		private const int RegionPageSize = 200;
		
		private const int StreetPageSize = 100;
		
		private const int MaxRegionNames = 200;
		
		private const int MaxStreetResults = 100;
		
		/// <summary>
		/// Passed to the postcode lookup, address matcher and word index, stamped on every
		/// StreetData built here, and used as the file id for the string B-tree and raw street
		/// queries.
		/// </summary>
		internal readonly uint FileId;
		
		internal int Counter;
		
		/// <summary>
		/// When true, FindStreets retries in the siblings' zip ids after an empty child search, and
		/// FindStreetsByMetadata adds streets whose IsNotFound is set instead of skipping them.
		/// </summary>
		public bool ExtendedSearch = true;
		
		private readonly PostcodeLookup postcodeLookup;
		
		private readonly DBConnection connection;
		
		private readonly DBConnection metadataConnection;
		
		private readonly Country country;
		
		private readonly int regionLevels;
		
		private readonly int subregionLevels;
		
		/// <summary>
		/// Caches GetItems results by region id so repeated drill-downs into the same region skip
		/// the query; empty arrays are cached too.
		/// </summary>
		private readonly LookupTable<int, uint[]> itemCache;
		
		internal readonly AddressMatcher StreetMatcher;
		
		internal readonly DrillDownIndex WordIndex;
		
		private bool disposed;
		
		/// <summary>
		/// Null until HasDisplayNames first reads the schema, then holds its answer for the life of
		/// the object.
		/// </summary>
		private bool? hasDisplayNames;
		
		/// <summary>
		/// Every statement prepared through Prepare on the main connection, so Dispose can release
		/// them in one loop; the metadata-connection statements are not in it.
		/// </summary>
		private List<PreparedStatement> statements = new List<PreparedStatement>();
		
		private readonly PreparedStatement postcodeStatement;

		private readonly PreparedStatement boundingBoxStatement;

		private readonly PreparedStatement regionByIdStatement;

		private readonly PreparedStatement regionByIdDisplayStatement;

		private readonly PreparedStatement displayNameStatement;

		/// <summary>
		/// descendantStatements and ancestorStatements have one entry per region level, indexed by
		/// the level itself.
		/// </summary>
		private readonly PreparedStatement[] descendantStatements;

		private readonly PreparedStatement[] ancestorStatements;

		/// <summary>
		/// One statement per region level, or a single one when there is at most one region level.
		/// </summary>
		private readonly PreparedStatement[] chainStatements;

		/// <summary>
		/// First index is a level slot from LevelIndex, second the mask of bound ancestors; slot
		/// LevelIndex(L) holds 2^L statements, so with three levels slot 2 has one, slot 1 two and
		/// slot 0 four. allSearches and exactSearches below share this shape.
		/// </summary>
		private PreparedStatement[][] prefixSearches;

		/// <summary>
		/// Indexed [regionMask][SubregionLevelIndex(level)][subregionMask]: every combination of
		/// bound region levels times the per-subregion-level masks; the all and exact variants
		/// below share this shape.
		/// </summary>
		private PreparedStatement[][][] subregionPrefixSearches;

		private PreparedStatement[][] allSearches;

		private PreparedStatement[][][] subregionAllSearches;

		private PreparedStatement[][] exactSearches;

		private PreparedStatement[][][] subregionExactSearches;

		/// <summary>
		/// regionLevels - 1 entries indexed by level; the top level has none because GetParent
		/// returns null there before using this array.
		/// </summary>
		private PreparedStatement[] parentStatements;

		/// <summary>
		/// One entry per subregion level, indexed by SubregionIndex; stays null when the database
		/// has no subregion levels.
		/// </summary>
		private PreparedStatement[] subregionParentStatements;

		/// <summary>
		/// Per-level statements returning a region's item ids, used by GetItems; the extra and
		/// subregion variants follow the same indexing.
		/// </summary>
		private PreparedStatement[] itemStatements;

		private PreparedStatement[] extraItemStatements;

		private PreparedStatement[] subregionItemStatements;

		private PreparedStatement[] subregionExtraItemStatements;

		/// <summary>
		/// The meta statements run on metadataConnection and are prepared only when it is non-null,
		/// so they stay null otherwise and are reached only behind HasMetadata.
		/// </summary>
		private readonly PreparedStatement metaPrefixSearch;

		private readonly PreparedStatement metaExactSearch;

		private readonly PreparedStatement clusterStatement;

		private readonly PreparedStatement metaAllSearch;

		private readonly PreparedStatement metaRegionById;

		private readonly PreparedStatement metaCountSearch;
		
		/// <summary>
		/// The static delegates below are created on first use and then shared by all instances.
		/// </summary>
		private static Predicate<Region2> acceptAllRegions;
		
		private static Function<RegionData, Region2> toRegionData;
		
		private static Function<string, DrillDownIndex.DrillDownMatch> matchText;
		
		private static Function<string, DrillDownIndex.DrillDownMatch> zipMatchText;
		
		private static Predicate<StreetData> isPlaceholderStreet;
		
		/// <summary>
		/// Read by BindLessThanLevel: when true, a level-0 metadata search also admits rows whose
		/// level is at or below 0.
		/// </summary>
		internal bool IncludeLowerLevels = true;
		
		public Zennetia.SyraLor.Country Country
		{
			get
			{
				return country;
			}
		}
		
		public int RegionLevels
		{
			get
			{
				return this.regionLevels;
			}
		}
		
		public int SubregionLevels
		{
			get
			{
				return this.subregionLevels;
			}
		}
		
		/// <summary>
		/// Chooses, throughout, between the regioninfo path on the metadata connection and the
		/// prepared per-level statement path on the main connection.
		/// </summary>
		private bool HasMetadata
		{
			get
			{
				return this.metadataConnection != null;
			}
		}
		
		/// <summary>
		/// Order matters here: regionLevels and subregionLevels must be read before any statement
		/// array is sized, and HasDisplayNames must work before the search queries are adapted. A
		/// missing Region Levels row or a revision other than SqlQueries.SchemaVersion throws from
		/// here, and Enum.Parse throws ArgumentException for an unknown country name.
		/// </summary>
		public DrillDownGeoCoder2(
					DBConnection connection,
					DBConnection metadataConnection,
					uint fileId)
		{
			this.itemCache = new LookupTable<int, uint[]>(100);
			
			this.FileId = fileId;
			this.connection = connection;
			this.metadataConnection = metadataConnection;
			// The metadata statement starts on the main connection; when a metadata connection
			// exists it is replaced by one on that connection, so the metadata rows are then read
			// from there.
			PreparedStatement metadata = this.connection.Prepare(SqlQueries.MetadataQuery);
			if (this.HasMetadata)
			{
				// In these queries lessthanlevel lets rows at or below that level match alongside
				// the exact level, and a prefix search is the half-open range from rname up to but
				// not including rname2.
				this.metaCountSearch = this.metadataConnection.Prepare("select count(*) from regioninfo where (level = @level or level <= @lessthanlevel) and searchname >= @rname and searchname < @rname2");
				this.metaPrefixSearch = this.metadataConnection.Prepare("select regionid, level, name, parentid from regioninfo where (level = @level or level <= @lessthanlevel) and searchname >= @rname and searchname < @rname2");
				this.metaExactSearch = this.metadataConnection.Prepare("select regionid, level, name, parentid from regioninfo where (level = @level or level <= @lessthanlevel) and searchname = @rname");
				this.metaRegionById = this.metadataConnection.Prepare("select regionid, level, name, parentid from regioninfo where regionid = @id");
				this.metaAllSearch = this.metadataConnection.Prepare("select regionid, level, name, parentid from regioninfo where level = @level or level <= @lessthanlevel");
				this.clusterStatement = this.metadataConnection.Prepare("select clusterid from clusters where regionid = @rid");
				metadata.Dispose();
				metadata = this.metadataConnection.Prepare(SqlQueries.MetadataQuery);
				// A transaction is begun on the metadata connection; the main connection gets its
				// own below.
				metadataConnection.Execute("BEGIN TRANSACTION");
			}
			// Writes on this connection are not synced to disk, and one transaction stays open
			// until Dispose ends it.
			connection.Execute("PRAGMA synchronous = OFF");
			connection.Execute("BEGIN TRANSACTION");
			metadata.Bind("name", "Region Levels");
			// Region Levels is the only row whose absence is checked; the Revision, Country and
			// Postcode Style reads below assume their rows exist.
			if (metadata.Read() == false)
			{
				throw new DataProblemException("Database does not contain all required metadata. Missing field: Region Levels");
			}
			
			this.regionLevels = metadata.ReadInt(0);
			metadata.Reset();
			metadata.Bind(1, "Revision");
			metadata.Read();
			// The stored revision must equal SqlQueries.SchemaVersion exactly, otherwise
			// construction fails.
			if (metadata.ReadText(0) != SqlQueries.SchemaVersion)
			{
				throw new DatabaseVersionMismatchException(string.Format("The Drill-Down Geocoder schema is incompatible. Expected version {0}. Got version {1}", SqlQueries.SchemaVersion, metadata.ReadText(0)));
			}
			
			metadata.Reset();
			metadata.Bind(1, "Country");
			metadata.Read();
			// Parsed case-insensitively, so a stored name differing only in case still maps to a
			// Country value; the country must be known before the postcode lookup is created.
			this.country = (Country)Enum.Parse(typeof(Country), metadata.ReadText(0), true);
			metadata.Reset();
			this.postcodeLookup = new PostcodeLookup((int)fileId, this.country);
			metadata.Bind(1, "Postcode Style");
			metadata.Read();
			string postcodeStyle = metadata.ReadText(0);
			metadata.Reset();
			// Subregion Levels is optional: a missing row means 0, and the subregion arrays below
			// then have no entries; a present row must parse as an integer.
			metadata.Bind("name", "Subregion Levels");
			if (!metadata.Read())
			{
				this.subregionLevels = 0;
			}
			else
			{
				this.subregionLevels = int.Parse(metadata.ReadText(0));
			}
			
			metadata.Reset();
			if (postcodeStyle == "Two Part")
			{
				metadata.Reset();
				metadata.Bind(1, "Postcode Regex");
				metadata.Read();
			}
			
			metadata.Dispose();
			// From here on statements are created through Prepare, which records them for Dispose.
			this.boundingBoxStatement = this.Prepare(SqlQueries.BoundingBoxesQuery);
			this.postcodeStatement = this.Prepare(SqlQueries.PostcodeLocationQuery);
			this.regionByIdStatement = this.Prepare(SqlQueries.RegionByIdQuery);
			this.displayNameStatement = null;
			// The display-name statements exist only when the schema has a displayname column;
			// otherwise regionByIdDisplayStatement stays null and GetParent uses
			// regionByIdStatement.
			if (this.HasDisplayNames())
			{
				this.displayNameStatement = this.Prepare(SqlQueries.DisplayNameQuery);
				this.regionByIdDisplayStatement = this.Prepare(SqlQueries.RegionByIdWithDisplayNameQuery);
			}
			
			this.descendantStatements = new PreparedStatement[this.regionLevels];
			this.ancestorStatements = new PreparedStatement[this.regionLevels];
			// With more than one level, each level's chain statement comes from three
			// substitutions: levels 1 to top, the level itself, and the top level.
			if (this.regionLevels > 1)
			{
				this.chainStatements = new PreparedStatement[this.regionLevels];
				for (int level = 0; level < this.regionLevels; level++)
				{
					string query = SqlQueries.RegionChainQuery;
					query = StringUtil.Substitute(query, 1, this.regionLevels - 1, false);
					query = StringUtil.Substitute(query, level, level, false);
					query = StringUtil.Substitute(query, this.regionLevels - 1, this.regionLevels - 1, false);
					this.chainStatements[level] = this.Prepare(query);
				}
			}
			else
			{
				string query = SqlQueries.RegionChainQuery;
				this.chainStatements = new PreparedStatement[1];
				query = StringUtil.Substitute(query);
				query = StringUtil.Substitute(query, 0, 0, false);
				query = StringUtil.Substitute(query, 0, 0, false);
				this.chainStatements[0] = this.Prepare(query);
			}
			
			// For each level the ancestors query (display-name variant when available) and the
			// descendants query are specialised and stored at that level's index.
			for (int level = 0; level < this.regionLevels; level++)
			{
				string query = SqlQueries.RegionAncestorsQuery;
				if (this.HasDisplayNames())
				{
					query = SqlQueries.RegionAncestorsWithDisplayNameQuery;
				}
				
				query = StringUtil.Substitute(query, level, level, false);
				// This loop always leaves upper equal to level + 1: with three levels and level 0
				// it counts 2, 1, 0 and then steps back to 1; for the top level 2 it starts at 2
				// and becomes 3.
				int upper = this.regionLevels - 1;
				for (; upper >= level; upper--)
				{
					if (upper == level)
					{
						upper++;
						break;
					}
				}
				
				query = StringUtil.Substitute(query, this.regionLevels - 1, upper, true);
				this.ancestorStatements[level] = this.Prepare(query);
				query = SqlQueries.RegionDescendantsQuery;
				query = StringUtil.Substitute(query, this.regionLevels - 1);
				// The top level takes the argument-less substitution; every other level passes the
				// range from regionLevels - 2 down to itself.
				if (this.regionLevels - 1 == level)
				{
					query = StringUtil.Substitute(query);
				}
				else
				{
					query = StringUtil.Substitute(query, this.regionLevels - 2, level, true);
				}
				
				query = StringUtil.Substitute(query);
				this.descendantStatements[level] = this.Prepare(query);
			}
			
			// The matcher and word index serve street searches; the remaining statement families
			// come last because they need the level counts and the display-name check.
			this.StreetMatcher = new AddressMatcher(fileId, this.country);
			this.WordIndex = new DrillDownIndex(fileId, this.country);
			this.PrepareRegionSearches();
			this.PrepareSubregionSearches();
			this.PrepareParentStatements();
			this.PrepareSubregionParentStatements();
			this.PrepareItemStatements();
		}
		
		/// <summary>
		/// Guards the methods that call it: once Dispose(true) sets the flag their statements are
		/// released, so they throw ObjectDisposedException instead.
		/// </summary>
		private void CheckDisposed()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException("IndividualDrillDownGeoCoder");
			}
		}
		
		/// <summary>
		/// Turns a mask into query arguments: each bit MathUtil.ForEachBit visits adds its index as
		/// a string when set or null when clear, and the list is then reversed. If bits are visited
		/// lowest first up to the highest set bit, mask 5 (binary 101) yields "0", null, "2", and
		/// after reversal "2", null, "0".
		/// </summary>
		private static object[] GetBitPositions(uint mask)
		{
			List<string> positions = new List<string>();
			int index = 0;
			// The delegate captures index, so positions count every visited bit, set or clear.
			Action<bool> addBit = delegate(bool isSet)
			{
				if (isSet)
				{
					positions.Add(index.ToString());
				}
				else
				{
					positions.Add(null);
				}
				
				index++;
			};
			MathUtil.ForEachBit(addBit, mask);
			positions.Reverse();
			return positions.ToArray();
		}
		
		/// <summary>
		/// Builds the per-level item and extra-item statements for regions and subregions; the
		/// region extra query takes the level in two substitutions, the subregion one in one.
		/// </summary>
		private void PrepareItemStatements()
		{
			this.itemStatements = new PreparedStatement[this.regionLevels];
			this.extraItemStatements = new PreparedStatement[this.regionLevels];
			for (int level = 0; level < this.regionLevels; level++)
			{
				string query = SqlQueries.RegionItemsQuery;
				string extraQuery = SqlQueries.RegionExtraItemsQuery;
				query = StringUtil.Substitute(query, level);
				extraQuery = StringUtil.Substitute(extraQuery, level);
				extraQuery = StringUtil.Substitute(extraQuery, level);
				this.itemStatements[level] = this.Prepare(query);
				this.extraItemStatements[level] = this.Prepare(extraQuery);
			}
			
			this.subregionItemStatements = new PreparedStatement[this.subregionLevels];
			this.subregionExtraItemStatements = new PreparedStatement[this.subregionLevels];
			for (int level = 0; level < this.subregionLevels; level++)
			{
				string query = SqlQueries.SubregionItemsQuery;
				string extraQuery = SqlQueries.SubregionExtraItemsQuery;
				query = StringUtil.Substitute(query, level);
				extraQuery = StringUtil.Substitute(extraQuery, level);
				this.subregionItemStatements[level] = this.Prepare(query);
				this.subregionExtraItemStatements[level] = this.Prepare(extraQuery);
			}
		}
		
		/// <summary>
		/// For each region level, prepares one prefix, all and exact search per mask of bound
		/// ancestors. With three levels, level 1 maps to slot 1 and gets masks 0 and 1;
		/// GetLevelArgs(1, 1) turns bit 0 into "2", so mask 1 binds the top level 2 as an ancestor.
		/// </summary>
		private void PrepareRegionSearches()
		{
			this.prefixSearches = new PreparedStatement[this.regionLevels][];
			this.allSearches = new PreparedStatement[this.regionLevels][];
			this.exactSearches = new PreparedStatement[this.regionLevels][];
			for (int level = 0; level < this.regionLevels; level++)
			{
				int count = 1 << level;
				this.prefixSearches[this.LevelIndex(level)] = new PreparedStatement[count];
				this.allSearches[this.LevelIndex(level)] = new PreparedStatement[count];
				this.exactSearches[this.LevelIndex(level)] = new PreparedStatement[count];
				for (uint mask = 0; mask < count; mask++)
				{
					object[] args = this.GetLevelArgs(mask, this.LevelIndex(level));
					string query = SqlQueries.RegionPrefixSearch;
					// Each variant is built the same way: name column adapted, level slot
					// substituted, then the ancestor arguments from the mask.
					query = this.AdaptNameColumn(query);
					query = StringUtil.Substitute(query, this.LevelIndex(level));
					query = StringUtil.Substitute(query, args);
					this.prefixSearches[this.LevelIndex(level)][mask] = this.Prepare(query);
					query = SqlQueries.RegionAllSearch;
					query = this.AdaptNameColumn(query);
					query = StringUtil.Substitute(query, this.LevelIndex(level));
					query = StringUtil.Substitute(query, args);
					this.allSearches[this.LevelIndex(level)][mask] = this.Prepare(query);
					query = SqlQueries.RegionExactSearch;
					query = this.AdaptNameColumn(query);
					query = StringUtil.Substitute(query, this.LevelIndex(level));
					query = StringUtil.Substitute(query, args);
					this.exactSearches[this.LevelIndex(level)][mask] = this.Prepare(query);
				}
			}
		}
		
		/// <summary>
		/// Prepares the subregion searches for every mask of bound region levels; GetLevelArgs with
		/// level -1 leaves bit positions unchanged (bit + -1 + 1). With three region and two
		/// subregion levels this is 8 region masks times 1 + 2 subregion masks, 24 statements per
		/// kind and 72 in all.
		/// </summary>
		private void PrepareSubregionSearches()
		{
			int regionMasks = 1 << this.regionLevels;
			this.subregionPrefixSearches = new PreparedStatement[regionMasks][][];
			this.subregionAllSearches = new PreparedStatement[regionMasks][][];
			this.subregionExactSearches = new PreparedStatement[regionMasks][][];
			for (uint regionMask = 0; regionMask < regionMasks; regionMask++)
			{
				object[] regionArgs = this.GetLevelArgs(regionMask, -1);
				this.subregionPrefixSearches[regionMask] = new PreparedStatement[this.subregionLevels][];
				this.subregionAllSearches[regionMask] = new PreparedStatement[this.subregionLevels][];
				this.subregionExactSearches[regionMask] = new PreparedStatement[this.subregionLevels][];
				for (int level = 0; level < this.subregionLevels; level++)
				{
					int count = 1 << level;
					this.subregionPrefixSearches[regionMask][this.SubregionLevelIndex(level)] = new PreparedStatement[count];
					this.subregionAllSearches[regionMask][this.SubregionLevelIndex(level)] = new PreparedStatement[count];
					this.subregionExactSearches[regionMask][this.SubregionLevelIndex(level)] = new PreparedStatement[count];
					for (uint mask = 0; mask < count; mask++)
					{
						object[] subregionArgs = this.GetLevelArgs(mask, this.SubregionLevelIndex(level));
						string query = SqlQueries.SubregionPrefixSearch;
						query = this.AdaptNameColumn(query);
						query = StringUtil.Substitute(query, this.SubregionLevelIndex(level));
						query = StringUtil.Substitute(query, regionArgs);
						query = StringUtil.Substitute(query, subregionArgs);
						this.subregionPrefixSearches[regionMask][this.SubregionLevelIndex(level)][mask] = this.Prepare(query);
						query = SqlQueries.SubregionAllSearch;
						query = this.AdaptNameColumn(query);
						query = StringUtil.Substitute(query, this.SubregionLevelIndex(level));
						query = StringUtil.Substitute(query, regionArgs);
						query = StringUtil.Substitute(query, subregionArgs);
						this.subregionAllSearches[regionMask][this.SubregionLevelIndex(level)][mask] = this.Prepare(query);
						query = SqlQueries.SubregionExactSearch;
						query = this.AdaptNameColumn(query);
						query = StringUtil.Substitute(query, this.SubregionLevelIndex(level));
						query = StringUtil.Substitute(query, regionArgs);
						query = StringUtil.Substitute(query, subregionArgs);
						this.subregionExactSearches[regionMask][this.SubregionLevelIndex(level)][mask] = this.Prepare(query);
					}
				}
			}
		}
		
		/// <summary>
		/// Without a displayname column every occurrence of "displayname" in the query becomes
		/// "name", so one query text serves both schemas.
		/// </summary>
		private string AdaptNameColumn(string query)
		{
			if (this.HasDisplayNames() == false)
			{
				query = query.Replace("displayname", "name");
			}
			
			return query;
		}
		
		/// <summary>
		/// Shifts each set bit position from GetBitPositions by level + 1, leaving nulls as they
		/// are: with level 1, position "0" becomes "2"; with level -1 positions stay as they were.
		/// </summary>
		private object[] GetLevelArgs(uint mask, int level)
		{
			object[] args = GetBitPositions(mask);
			args = ArrayUtils.ConvertAll<object, object>(args, new Function<object, object>(delegate(object bit)
			{
				if (bit != null)
				{
					bit = (int.Parse(bit.ToString()) + level + 1).ToString();
				}
				
				return bit;
			}));
			return args;
		}
		
		/// <summary>
		/// Parent-id statements for levels 0 to regionLevels - 2; each substitutes the parent level
		/// (level + 1) and then the level.
		/// </summary>
		private void PrepareParentStatements()
		{
			int count = this.regionLevels - 1;
			this.parentStatements = new PreparedStatement[count];
			for (int level = 0; level < count; level++)
			{
				string query = SqlQueries.ParentIdQuery;
				query = StringUtil.Substitute(query, level + 1);
				query = StringUtil.Substitute(query, level);
				this.parentStatements[level] = this.Prepare(query);
			}
		}
		
		/// <summary>
		/// The last slot, used for subregion level -1, is built with its own substitutions; the
		/// others substitute level + 1 and level like the region parent statements. Nothing is
		/// prepared when there are no subregion levels.
		/// </summary>
		private void PrepareSubregionParentStatements()
		{
			if (this.subregionLevels == 0)
			{
				return;
			}
			
			string query = SqlQueries.SubregionParentIdQuery;
			int count = this.subregionLevels;
			int last = this.subregionLevels - 1;
			this.subregionParentStatements = new PreparedStatement[count];
			query = StringUtil.Substitute(query, 0, 0, true);
			query = StringUtil.Substitute(query);
			query = StringUtil.Substitute(query, last, last, false);
			this.subregionParentStatements[last] = this.Prepare(query);
			for (int level = 0; level < last; level++)
			{
				// query is refilled from the template on every pass, since the substitutions
				// consume it.
				query = SqlQueries.SubregionParentIdQuery;
				query = StringUtil.Substitute(query);
				query = StringUtil.Substitute(query, level + 1);
				query = StringUtil.Substitute(query, level);
				this.subregionParentStatements[level] = this.Prepare(query);
			}
		}
		
		/// <summary>
		/// Walks region up by the level difference and compares the result with ancestor; a null
		/// ancestor accepts everything. A level-0 region under a level-2 ancestor takes two Parent
		/// steps; when ancestor is not above region the loop does not run and region itself is
		/// compared. A null parent partway stops the walk and gives false.
		/// </summary>
		private bool IsWithin(
				Region2 region, 
				Region2 ancestor)
		{
			if (ancestor == null)
			{
				return true;
			}
			
			int steps = ancestor.Level - region.Level;
			int step = 0;
			while (step < steps && region != null)
			{
				region = region.Parent;
				step++;
			}
			
			return region == ancestor;
		}
		
		/// <summary>
		/// Reads with a filter that accepts every row; the shared delegate is created on first use.
		/// </summary>
		internal Region2[] ReadRegions(
					PreparedStatement statement, 
					uint maxResults, 
					GeocodeContext.CancelFlag cancel, 
					out SearchResult result)
		{ 
			if (acceptAllRegions == null)
			{
				acceptAllRegions = new Predicate<Region2>(AcceptAll);
			}
			
			return this.ReadRegions(statement, maxResults, acceptAllRegions, cancel, out result);
		}
		
		/// <summary>
		/// Regions are collected by Id, so a repeated id keeps the last row read; the array follows
		/// the dictionary's order, not the query's.
		/// </summary>
		internal Region2[] ReadRegions(
					PreparedStatement statement, 
					uint maxResults, 
					Predicate<Region2> filter, 
					GeocodeContext.CancelFlag cancel, 
					out SearchResult result)
		{
			this.CheckDisposed();
			Dictionary<int, Region2> found = new Dictionary<int, Region2>();
			result = this.ReadRegionsInto(statement, maxResults, filter, cancel, found);
			return ArrayUtils.ToArray<Region2>(found.Values);
		}
		
		/// <summary>
		/// Reads rows until the statement is exhausted, cancel is set, or maxResults regions have
		/// passed the filter; rejected rows do not count. Only an early stop resets the statement
		/// here. With maxResults 0 the loop never runs and the result is TooManyResults.
		/// </summary>
		private SearchResult ReadRegionsInto(
					PreparedStatement statement, 
					uint maxResults, 
					Predicate<Region2> filter, 
					GeocodeContext.CancelFlag cancel, 
					Dictionary<int, Region2> found)
		{
			while (cancel.IsCancelled == false && found.Count < maxResults)
			{
				bool hasRow = statement.Read();
				if (hasRow == false)
				{
					return SearchResult.SearchCompleted;
				}
				Region2 region = new Region2(this, statement);
				if (filter.Invoke(region))
				{
					found[region.Id] = region;
				}
				
			}
			statement.Reset();
			if (cancel.IsCancelled == false)
			{
				return SearchResult.TooManyResults;
			}
			return SearchResult.SearchCancelled;
		}
		
		/// <summary>
		/// Keeps only candidates lying under ancestor as IsWithin judges; with a null ancestor
		/// every row passes.
		/// </summary>
		internal Region2[] ReadRegionsWithin(
					PreparedStatement statement, 
					uint maxResults, 
					Region2 ancestor, 
					GeocodeContext.CancelFlag cancel, 
					out SearchResult result)
		{
			return this.ReadRegions(statement, maxResults, (Region2 candidate) => this.IsWithin(candidate, ancestor), cancel, out result);
		}
		
		/// <summary>
		/// Searches the top level without a parent; the SearchResult is discarded, so callers
		/// cannot tell a complete list from a capped one.
		/// </summary>
		internal RegionData[] FindRegions(
					string name, 
					uint maxResults, 
					Step step, 
					GeocodeContext.CancelFlag cancel)
		{
			SearchResult result;
			return this.FindRegionsAtLevel(this.regionLevels - 1, null, name, step, maxResults, out result, cancel);
		}
		
		/// <summary>
		/// Uses a fresh cancel flag that nothing here sets, so only maxResults or running out of
		/// rows ends the read.
		/// </summary>
		internal RegionData[] FindRegionsAtLevel(
				int level, 
				Region2 parent, 
				string name, 
				Step step, 
				uint maxResults, 
				out SearchResult result)
		{
			return this.FindRegionsAtLevel(level, parent, name, step, maxResults, out result, new GeocodeContext().NewCancelFlag());
		}
		
		/// <summary>
		/// On the metadata path Step.Third lists all names, Step.Second matches exactly and any
		/// other step matches by prefix; the parent is passed on as an in-memory ancestor filter.
		/// Without metadata, the parent is first moved up above the target level, negative levels
		/// go to FindSubregions, and the statement chosen by level and parent mask is bound with
		/// the id of every ancestor, so no filtering is needed afterwards.
		/// </summary>
		internal RegionData[] FindRegionsAtLevel(
				int level, 
				Region2 parent, 
				string name, 
				Step step, 
				uint maxResults, 
				out SearchResult result, 
				GeocodeContext.CancelFlag cancel)
		{
			this.CheckDisposed();
			name = StringUtil.Normalize(name);
			PreparedStatement statement;
			RegionData[] regions;
			if (this.HasMetadata)
			{
				switch (step)
				{
					case Step.Third:
						statement = this.metaAllSearch;
						break;
					case Step.Second:
						statement = this.metaExactSearch;
						break;
					default:
						statement = this.metaPrefixSearch;
						break;
				}
				
				statement.Bind("level", level);
				this.BindLessThanLevel(level, statement);
				regions = this.RunRegionSearch(name, maxResults, parent, statement, step, cancel, out result);
				return regions;
			}
			else
			{
				result = SearchResult.SearchCompleted;
				// All region-level bits set; GetParentMask narrows it to the ancestors actually
				// bound.
				uint mask = (1u << this.regionLevels) - 1u;
				if (parent != null)
				{
					// Moves parent up to the first ancestor above level, so a parent at or below
					// the target level is not bound as a filter.
					for (; parent.Level <= level; parent = parent.Parent)
					{
					}
				}
				
				if (level < 0)
				{
					return this.FindSubregions(level, maxResults, parent, name, step, out result);
				}
				
				mask = GetParentMask(level, parent, mask);
				PreparedStatement search = null;
				switch (step)
				{
					case Step.First:
						search = this.prefixSearches[level][mask];
						break;
					case Step.Third:
						search = this.allSearches[level][mask];
						break;
					case Step.Second:
						search = this.exactSearches[level][mask];
						break;
				}
				
				Region2 current = parent;
				while (current != null)
				{
					// Each ancestor binds a parameter named by its level, such as region2 for a
					// level-2 ancestor.
					search.Bind(string.Concat("region", current.Level), current.Id);
					mask >>= 1;
					current = current.Parent;
				}
				
				// Ancestors are already bound in SQL, so no in-memory ancestor filter is passed.
				return this.RunRegionSearch(name, maxResults, null, search, step, cancel, out result);
			}
		}
		
		/// <summary>
		/// Only a level-0 search with IncludeLowerLevels binds lessthanlevel to 0, so rows at
		/// negative levels match too; every other case binds -999, leaving the exact level test
		/// unless levels reach that low.
		/// </summary>
		private void BindLessThanLevel(
				int level, 
				PreparedStatement statement)
		{
			if (this.IncludeLowerLevels)
			{
				if (level == 0)
				{
					statement.Bind("lessthanlevel", level);
					return;
				}
				
				statement.Bind("lessthanlevel", -999);
			}
			else
			{
				statement.Bind("lessthanlevel", -999);
			}
		}
		
		/// <summary>
		/// Without a parent no ancestor is bound and the mask is 0. With one, bits below the
		/// parent's level are cleared and the mask is shifted down by level + 1: with three levels
		/// (mask 7), level 1 and a level-2 parent, 7 &gt;&gt; 2 &lt;&lt; 2 is 4, then 4 &gt;&gt; 2
		/// is 1.
		/// </summary>
		private static uint GetParentMask(
				int level, 
				Region2 parent, 
				uint mask)
		{
			if (parent != null)
			{
				int parentLevel = parent.Level;
				mask = mask >> parentLevel << parentLevel;
				mask >>= level + 1;
			}
			else
			{
				mask = 0u;
			}
			
			return mask;
		}
		
		/// <summary>
		/// Binds the name for prefix and exact steps, then reads rows; Step.Third binds no name and
		/// a null name counts as empty. Without metadata the name is uppercased before binding.
		/// Prefix searches also bind rname2 as LexicalIncrement of the name, which in the metadata
		/// queries closes the half-open range of names starting with it.
		/// </summary>
		private RegionData[] RunRegionSearch(
				string name, 
				uint maxResults, 
				Region2 ancestor, 
				PreparedStatement statement, 
				Step step, 
				GeocodeContext.CancelFlag cancel, 
				out SearchResult result)
		{
			if (name == null)
			{
				name = string.Empty;
			}
			
			if (step != Step.Third)
			{
				string searchName = StringUtil.Normalize(name);
				if (this.HasMetadata == false)
				{
					searchName = searchName.ToUpper();
				}
				
				if (step != Step.Third)
				{
					statement.Bind("rname", searchName);
					if (step != Step.Second)
					{
						statement.Bind("rname2", StringUtil.LexicalIncrement(searchName));
					}
				}
			}
			
			Region2[] regions;
			// On the metadata path the ancestor filter runs here in memory; otherwise ancestor is
			// ignored.
			if (this.HasMetadata)
			{
				regions = this.ReadRegionsWithin(statement, maxResults, ancestor, cancel, out result);
			}
			else
			{
				regions = this.ReadRegions(statement, maxResults, cancel, out result);
			}
			
			if (toRegionData == null)
			{
				toRegionData = new Function<RegionData, Region2>(ToRegionData);
			}
			
			return ArrayUtils.ConvertAll<Region2, RegionData>(regions, toRegionData);
		}
		
		/// <summary>
		/// Valid levels run from -subregionLevels to -1; with two subregion levels, -3 throws
		/// NoMoreRegionsException. With no parent or a region parent the search always targets
		/// subregion level -1 with no subregion ancestors bound. Under a subregion parent all
		/// region bits stay set and the subregion mask keeps levels from the parent up: with two
		/// levels, a level -1 parent and level -2, 3 &gt;&gt; 1 &lt;&lt; 1 is 2, then 2 &gt;&gt; 1
		/// is 1.
		/// </summary>
		internal RegionData[] FindSubregions(
				int level, 
				uint maxResults, 
				Region2 parent, 
				string name, 
				Step step, 
				out SearchResult result)
		{
			this.CheckDisposed();
			if (level < -this.subregionLevels)
			{
				throw new NoMoreRegionsException();
			}
			
			int parentLevel = 0;
			if (parent != null)
			{
				parentLevel = parent.Level;
			}
			
			int subregionLevel = level;
			uint regionMask = (1u << this.regionLevels) - 1u;
			uint subregionMask = (1u << this.subregionLevels) - 1u;
			if (parent == null)
			{
				regionMask = 0u;
			}
			
			if (parentLevel > -1)
			{
				subregionMask = 0u;
				regionMask = regionMask >> parentLevel << parentLevel;
				subregionLevel = -1;
			}
			else
			{
				subregionMask = (subregionMask >> (parentLevel + this.subregionLevels)) << (parentLevel + this.subregionLevels);
				subregionMask >>= this.SubregionIndex(level) + 1;
			}
			
			PreparedStatement search = null;
			switch (step)
			{
				case Step.First:
					search = this.subregionPrefixSearches[regionMask][subregionLevel + this.subregionLevels][subregionMask];
					break;
				case Step.Third:
					search = this.subregionAllSearches[regionMask][subregionLevel + this.subregionLevels][subregionMask];
					break;
				case Step.Second:
					search = this.subregionExactSearches[regionMask][subregionLevel + this.subregionLevels][subregionMask];
					break;
			}
			
			// Subregion ancestors bind parameters named by SubregionIndex, region ancestors
			// parameters named by level.
			Region2 current = parent;
			while (current != null)
			{
				if (current.Level < 0)
				{
					search.Bind(string.Concat("subregion", this.SubregionIndex(current.Level)), current.Id);
				}
				else
				{
					search.Bind(string.Concat("region", current.Level), current.Id);
				}
				
				current = current.Parent;
			}
			
			// Runs with a fresh cancel flag, so subregion searches have no caller cancellation.
			return this.RunRegionSearch(name, maxResults, null, search, step, new GeocodeContext().NewCancelFlag(), out result);
		}
		
		/// <summary>
		/// Maps subregion levels -subregionLevels..-1 to array indexes 0..subregionLevels-1; with
		/// two levels, -2 gives 0 and -1 gives 1.
		/// </summary>
		private int SubregionIndex(int level)
		{
			return level + this.subregionLevels;
		}
		
		/// <summary>
		/// The top region level and a Rank of -1 both mean no parent. The metadata path looks up
		/// region.Rank as the id; otherwise the level's parent statement yields a parent id, -1
		/// meaning none, which is read back as a full region, with display name when the schema has
		/// one. Shared statements are reset, the metadata one before use and the others after.
		/// </summary>
		internal Region2 GetParent(Region2 region)
		{
			this.CheckDisposed();
			if (region.Level == this.regionLevels - 1)
			{
				return null;
			}
			
			if (region.Rank == -1)
			{
				return null;
			}
			
			if (this.HasMetadata)
			{
				this.metaRegionById.Reset();
				this.metaRegionById.Bind("id", region.Rank);
				this.metaRegionById.Read();
				return new Region2(this, this.metaRegionById);
			}
			
			PreparedStatement statement;
			if (region.Level < 0)
			{
				statement = this.subregionParentStatements[this.SubregionIndex(region.Level)];
			}
			else
			{
				statement = this.parentStatements[region.Level];
			}
			
			statement.Bind("id", region.Id);
			statement.Read();
			int parentId = statement.ReadInt(0);
			statement.Reset();
			if (parentId == -1)
			{
				return null;
			}
			
			PreparedStatement regionStatement = this.regionByIdDisplayStatement;
			if (this.HasDisplayNames() == false)
			{
				regionStatement = this.regionByIdStatement;
			}
			
			regionStatement.Bind("rid", parentId);
			regionStatement.Read();
			var result = new Region2(this, regionStatement);
			regionStatement.Reset();
			return result;
		}
		
		/// <summary>
		/// Cached per region id; on a miss the level's item query runs to exhaustion and the ids,
		/// read as int, are cast to uint before caching.
		/// </summary>
		internal uint[] GetItems(Region2 region)
		{
			this.CheckDisposed();
			uint[] items;
			if (this.itemCache.TryGetValue(region.Id, out items))
			{
				return items;
			}
			
			PreparedStatement statement;
			if (region.Level < 0)
			{
				statement = this.subregionItemStatements[this.SubregionIndex(region.Level)];
			}
			else
			{
				statement = this.itemStatements[region.Level];
			}
			
			statement.Bind("id", region.Id);
			List<uint> list = new List<uint>();
			while (statement.Read())
			{
				list.Add((uint)statement.ReadInt(0));
			}
			
			items = list.ToArray();
			this.itemCache[region.Id] = items;
			return items;
		}
		
		/// <summary>
		/// Like GetItems but uncached, reading the extra-item query for the region's level.
		/// </summary>
		internal uint[] GetExtraItems(Region2 region)
		{
			this.CheckDisposed();
			PreparedStatement statement;
			if (region.Level < 0)
			{
				statement = this.subregionExtraItemStatements[this.SubregionIndex(region.Level)];
			}
			else
			{
				statement = this.extraItemStatements[region.Level];
			}
			
			statement.Bind("id", region.Id);
			List<uint> list = new List<uint>();
			while (statement.Read())
			{
				list.Add((uint)statement.ReadInt(0));
			}
			
			return list.ToArray();
		}
		
		/// <summary>
		/// isSplit reports the result of SplitPostcode; FindIds then searches with the whole
		/// postcode.
		/// </summary>
		internal int[] FindPostcodeIds(
					string postcode, 
					out bool isSplit)
		{
			this.CheckDisposed();
			int[] ids;
			string first, second;
			isSplit = this.postcodeLookup.SplitPostcode(postcode, out first, out second);
			this.postcodeLookup.FindIds(postcode, out ids, this.country);
			return ids;
		}
		
		/// <summary>
		/// Each row holds two corners packed as 64-bit integers, reinterpreted as unsigned for
		/// LatLon; each row becomes one box, so a region can have several.
		/// </summary>
		internal BoundingBox[] GetBoundingBoxes(Region2 region)
		{
			this.CheckDisposed();
			List<BoundingBox> boxes = new List<BoundingBox>();
			this.boundingBoxStatement.Bind("rid", region.Id);
			while (this.boundingBoxStatement.Read())
			{
				LatLon first = new LatLon((ulong)this.boundingBoxStatement.ReadInt64(0));
				LatLon second = new LatLon((ulong)this.boundingBoxStatement.ReadInt64(1));
				BoundingBox box = BoundingBox.FromPoints(new LatLon[]{first, second});
				boxes.Add(box);
			}
			
			return boxes.ToArray();
		}
		
		/// <summary>
		/// Without display names the name comes back unchanged; with them the lookup uses the
		/// uppercased name and returns null when no row matches.
		/// </summary>
		internal string GetDisplayName(string name)
		{
			this.CheckDisposed();
			if (this.HasDisplayNames() == false)
			{
				return name;
			}
			
			this.displayNameStatement.Bind("rname", name.ToUpper());
			if (this.displayNameStatement.Read())
			{
				string displayName = this.displayNameStatement.ReadText(0);
				this.displayNameStatement.Reset();
				return displayName;
			}
			
			return null;
		}
		
		/// <summary>
		/// Resets the postcode statement, then answers from the postcode lookup.
		/// </summary>
		public Zennetia.SyraLor.LatLon GetPostcodeLocation(string postcode)
		{
			this.postcodeStatement.Reset();
			return this.postcodeLookup.GetLatLon(postcode);
		}
		
		public bool HasLookupResults(string postcode)
		{
			return this.postcodeLookup.HasLookupResults(postcode);
		}
		
		/// <summary>
		/// Reverses level order for array slots: with three levels, level 0 maps to 2 and level 2
		/// to 0. SubregionLevelIndex does the same with the subregion count.
		/// </summary>
		internal int LevelIndex(int level)
		{
			return this.regionLevels - level - 1;
		}
		
		internal int SubregionLevelIndex(int level)
		{
			return this.subregionLevels - level - 1;
		}
		
		/// <summary>
		/// Reads the first row of the schema query once and checks whether its text contains
		/// displayname; the constructor calls this, so the answer is fixed from then on.
		/// </summary>
		private bool HasDisplayNames()
		{
			if (this.hasDisplayNames == null)
			{
				using (PreparedStatement schema = this.connection.Prepare(SqlQueries.SchemaQuery))
				{
					schema.Read();
					this.hasDisplayNames = new bool?(schema.ReadText(0).IndexOf("displayname") != -1);
				}
			}
			
			return this.hasDisplayNames.Value;
		}
		
		public bool IsLoaded()
		{
			return true;
		}
		
		/// <summary>
		/// The original name is kept for the raw address while searching uses the normalized one.
		/// The metadata path gets the postcode without spaces and uppercased; the zip path passes
		/// it as given. Without metadata, the child zip ids of all regions are searched first; a
		/// capped or cancelled result returns at once without raw addresses. Only an empty,
		/// completed child search with ExtendedSearch set tries sibling ids not already searched,
		/// marked as not in region, and its result does not replace the first.
		/// </summary>
		internal SearchResult FindStreets(
					string name, 
					int maxResults, 
					GeocodeContext.CancelFlag cancel, 
					List<StreetData> streets, 
					List<Region2> regions, 
					string qualifier, 
					bool matchAddress, 
					string postcode)
		{
			string originalName = name;
			name = StringUtil.Normalize(name);
			string postcodeKey = postcode != null ? postcode.Replace(" ", string.Empty).ToUpper() : null;
			SearchResult result;
			if (this.HasMetadata)
			{
				result = this.FindStreetsByMetadata(name, streets, regions, matchAddress, postcodeKey, cancel);
			}
			else
			{
				Set<uint> childIds = new Set<uint>();
				Set<uint> neighbourIds = new Set<uint>();
				foreach (Region2 region in regions)
				{
					childIds.AddRange(region.ChildIds);
				}
				
				result = this.FindStreetsInZips(name, streets, true, childIds.ToArray(), maxResults, cancel, qualifier, matchAddress, postcode);
				if (result == SearchResult.TooManyResults || result == SearchResult.SearchCancelled)
				{
					return result;
				}
				
				if (this.ExtendedSearch && result == SearchResult.SearchCompleted && streets.Count == 0)
				{
					Predicate<uint> isNeighbour = delegate(uint id)
					{
						return !childIds.Contains(id);
					};
					foreach (Region2 region in regions)
					{
						neighbourIds.AddRange(ArrayUtils.FindAll<uint>(region.SiblingIds, isNeighbour));
					}
					
					this.FindStreetsInZips(name, streets, false, neighbourIds.ToArray(), maxResults, cancel, qualifier, matchAddress, postcode);
				}
			}
			
			// Every street in the list, including any the caller passed in, gets a raw address
			// from the first region's hierarchy.
			this.SetRawAddresses(regions, streets, originalName, postcode);
			return result;
		}
		
		/// <summary>
		/// Reads the hierarchy from its end: the last entry is state, then county, then city, and
		/// any earlier entries become subregions. For [A, B, C, D, E] that gives state E, county D,
		/// city C and subregions [A, B]; with no regions all three are empty strings.
		/// </summary>
		private void SetRawAddresses(
					List<Region2> regions, 
					List<StreetData> streets, 
					string name, 
					string postcode)
		{
			foreach (StreetData street in streets)
			{
				List<string> hierarchy = new List<string>();
				if (regions.Count > 0)
				{
					hierarchy = regions[0].GetNameHierarchy();
				}
				
				string state = hierarchy.Count > 0 ? hierarchy[hierarchy.Count - 1] : string.Empty;
				string county = hierarchy.Count > 1 ? hierarchy[hierarchy.Count - 2] : string.Empty;
				string city = hierarchy.Count > 2 ? hierarchy[hierarchy.Count - 3] : string.Empty;
				string[] subregions = new string[0];
				
				if (hierarchy.Count > 3)
				{
					hierarchy.RemoveRange(hierarchy.Count - 3, 3);
					subregions = hierarchy.ToArray();
				}
				
				street.RawAddress = new StructuredAddressData
				                    {
				                    		StreetNames 	= new[] { name },
				                    		County 			= county,
				                    		State 			= state,
				                    		City 			= city,
				                    		Subregions 		= subregions,
				                    		PostCode 		= postcode,
				                    		Country 		= this.country
				                    };
			}
		}
		
		/// <summary>
		/// Cleans the name, expands it through the address matcher (falling back to the name
		/// alone), and calls handler once per distinct candidate among the expansions, the name and
		/// its aliases, passing the alias set each time. TrimStart with an empty array strips
		/// leading white space.
		/// </summary>
		private void ForEachStreetName(string name, Action<string, Set<string>> handler)
		{
			name = TrimSpaces(name.Trim());
			Set<string> aliases;
			string[] expanded;
			if (this.StreetMatcher.TryExpandAddress(name, out expanded, out aliases) == false)
			{
				expanded = new string[] { name };
			}
			
			Set<string> candidates = new Set<string>();
			candidates.AddRange(expanded);
			candidates.Add(name);
			candidates.AddRange(aliases);
			foreach (string candidate in candidates)
			{
				handler.Invoke(candidate.TrimStart(new char[0]), aliases);
			}
		}
		
		/// <summary>
		/// For each word-index expansion of name, every street-name candidate walks the country's
		/// string B-tree, limited to the clusters of all regions. regions must be non-empty, since
		/// regions[0] is read first; the last region is attached to each street. Streets go through
		/// AddStreet with the raw street's left and right zips, and a search stops with
		/// TooManyResults at 100 streets or SearchCancelled when cancel is set. The result is that
		/// of the last search, or Searching when there were no texts.
		/// </summary>
		private SearchResult FindStreetsByMetadata(
					string name, 
					ICollection<StreetData> streets, 
					IList<Region2> regions, 
					bool matchAddress, 
					string postcode, 
					GeocodeContext.CancelFlag cancel)
		{
			SearchResult result = SearchResult.Searching;
			Dictionary<string, StreetData> seen = new Dictionary<string, StreetData>();
			Set<DrillDownIndex.DrillDownMatch> matches = this.WordIndex.ExpandAddressWords(name, true);
			if (matchText == null)
			{
				matchText = new Function<string, DrillDownIndex.DrillDownMatch>(MatchText);
			}
			
			string[] texts = ArrayUtils.ConvertAll<DrillDownIndex.DrillDownMatch, string>(matches, matchText);
			Action<string, Set<string>> handler = delegate(string streetName, Set<string> names)
			{
				Set<int> clusters = new Set<int>();
				List<StreetData> found = new List<StreetData>();
				Region2 region = regions[0];
				foreach (Region2 candidate in regions)
				{
					this.clusterStatement.Bind("rid", candidate.Id);
					while (this.clusterStatement.Read())
					{
						clusters.Add(this.clusterStatement.ReadInt(0));
					}
					
					region = candidate;
				}
				
				using (StringBTreeSearcher searcher = new StringBTreeSearcher())
				{
					StringBTreeSearcher.RowHandler rowHandler = delegate(StringBTreeSearchRow row, out SearchResult rowResult)
					{
						StreetData street = new StreetData(this.country, names.ToArray(), region) { FileId = this.FileId };
						street.FindStreet(row.Offset);
						Street rawStreet = GBMarshalHelper.QueryStreet(new FeatureInfo() { file = this.FileId, offset = row.Offset });
						found.Add(street);
						int count = streets.Count;
						if (this.ExtendedSearch || !street.IsNotFound)
						{
							AddStreet(matchAddress, streets, !street.IsNotFound, seen, ref count, postcode, row.Offset, new uint[] { rawStreet.LeftZip, rawStreet.RightZip }, street);
						}
						
						// count starts at the list size and AddStreet advances it when it adds, so
						// the cap of 100 applies to the whole list, not to each search.
						bool hasRoom = count < 100;
						if (cancel.IsCancelled)
						{
							rowResult = SearchResult.SearchCancelled;
						}
						else if (hasRoom)
						{
							rowResult = SearchResult.Searching;
						}
						else
						{
							rowResult = SearchResult.TooManyResults;
						}
						
						return streets.Count;
					};
					// A non-empty name is searched as a prefix with a 220-row limit; an empty one
					// lists all rows without limit.
					SearchLevel level = streetName.Length > 0 ? SearchLevel.Prefix : SearchLevel.All;
					int limit = streetName.Length > 0 ? 220 : int.MaxValue;
					result = searcher.Search(this.FileId, string.Concat("ddgc_stringbtree_", this.country), level, streetName, new StringBTreeSearcher.SearchCallbackMode(clusters), limit, rowHandler, null);
				}
			};
			foreach (string text in texts)
			{
				this.ForEachStreetName(text, handler);
			}
			
			return result;
		}
		
		/// <summary>
		/// Strips leading white space and collapses runs of spaces (only ' ', not tabs) to one;
		/// trailing space is kept. "  Main   St " becomes "Main St "; null and empty come back
		/// unchanged.
		/// </summary>
		internal static string TrimSpaces(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			
			while (text.Length > 0 && char.IsWhiteSpace(text, 0))
			{
				text = text.Substring(1);
			}
			
			while (text.IndexOf("  ") > -1)
			{
				text = text.Replace("  ", " ");
			}
			
			return text;
		}
		
		/// <summary>
		/// Reads one page (offset, limit) of street rows for a region and name range. Each row
		/// yields a street for the whole name list plus one per matched name, all passed to
		/// AddStreet with the row's zip. finished is true only when the page came back short; a
		/// full page, or AddStreet reporting the cap, leaves it false, the latter after resetting
		/// the statement. rowCount counts rows read across calls, added the streets kept.
		/// </summary>
		private void ReadStreetRows(
					bool matchAddress, 
					string postcode, 
					string name, 
					string[] names, 
					NameRange range, 
					List<StreetData> streets, 
					int regionId, 
					PreparedStatement statement, 
					bool inRegion, 
					Dictionary<string, StreetData> seen, 
					int offset, 
					int limit, 
					out bool finished, 
					ref int rowCount, 
					ref int added)
		{
			string postcodeKey = postcode != null ? postcode.Replace(" ", string.Empty).ToUpper() : null;
			int rows = 0;
			statement.Bind("rid", regionId);
			statement.Bind("rname", range.GetLower());
			statement.Bind("rname2", range.GetUpper());
			statement.Bind("offset", offset);
			statement.Bind("limit", limit);
			while (statement.Read())
			{
				rows++;
				rowCount++;
				uint streetOffset = (uint)statement.ReadInt(0);
				uint zip = (uint)statement.ReadInt(1);
				StreetData street = new StreetData(this.country, names, null);
				street.FileId = this.FileId;
				street.FindStreet(streetOffset);
				List<StreetData> variants = new List<StreetData>();
				variants.Add(street);
				foreach (string matchedName in street.MatchedNames)
				{
					StreetData named = new StreetData(this.country, new string[] { matchedName }, null);
					named.FileId = this.FileId;
					named.FindStreet(streetOffset);
					variants.Add(named);
				}
				
				foreach (StreetData variant in variants)
				{
					bool hasRoom = AddStreet(matchAddress, streets, inRegion, seen, ref added, postcodeKey, streetOffset, new uint[] { zip }, variant);
					if (!hasRoom)
					{
						statement.Reset();
						finished = false;
						return;
					}
				}
			}
			
			if (rows < limit)
			{
				finished = true;
				return;
			}
			
			finished = false;
		}
		
		/// <summary>
		/// Zips are added to the incoming street before the match check, and it is flagged as
		/// derived with the search settings. With matchAddress and a postcode it becomes a
		/// placeholder when any of its postcodes, spaces removed and uppercased, starts with
		/// postcode, so postcode should already be in that form. A street without a match is
		/// dropped and true is returned.
		/// </summary>
		internal static bool AddStreet(
				bool matchAddress, 
				ICollection<StreetData> streets, 
				bool inRegion, 
				IDictionary<string, StreetData> seen, 
				ref int added, 
				string postcode, 
				uint streetOffset, 
				uint[] zips, 
				StreetData street)
		{
			for (int i = 0; i < zips.Length; i++)
			{
				uint zip = zips[i];
				street.zipCodes.Add(zip);
			}
			
			street.MatchAddressText = matchAddress;
			street.SearchPrefix = postcode;
			street.IsDerived = true;
			if (matchAddress && postcode != null)
			{
				foreach (string streetPostcode in street.Postcodes)
				{
					if (streetPostcode.Replace(" ", string.Empty).ToUpper().IndexOf(postcode) == 0)
					{
						street.IsPlaceholder = true;
						break;
					}
				}
			}
			
			if (street.HasMatch == false)
			{
				return true;
			}
			
			{
				// Duplicates are keyed by display name plus the prefix and suffix flags, so "HIGH
				// ST" with True and False gives "HIGH STTrueFalse"; a repeat merges its zips and
				// offset into the street kept first instead of adding an entry.
				string key = street.DisplayName + street.HasNamePrefix + street.HasNameSuffix;
				if (seen.ContainsKey(key) == false)
				{
					seen[key] = street;
					streets.Add(street);
					added++;
				}
				else
				{
					street = seen[key];
					for (int i = 0; i < zips.Length; i++)
					{
						uint zip = zips[i];
						street.zipCodes.Add(zip);
					}
					
					street.FindStreet(streetOffset);
				}
				
				// The cap is checked after adding, so the call that brings added to 100 returns
				// false before the InRegion flag is set.
				if (added >= 100)
				{
					return false;
				}
				
				if (inRegion)
				{
					street.NameKinds |= StreetData.NameMatchFlags.InRegion;
				}
				
				return true;
			}
		}
		
		/// <summary>
		/// For each word-index expansion, searches the given zip ids through GBMarshalHelper, first
		/// with each address-matcher expansion and, if those find nothing and did not stop on a
		/// cap, timeout or cancel, with the plain uppercased text. seen is shared by all these
		/// searches, so duplicates merge across them. If any found street is a placeholder only the
		/// placeholders are kept. A cancelled search returns at once; otherwise the last search's
		/// result is returned.
		/// </summary>
		internal SearchResult FindStreetsInZips(
					string name, 
					List<StreetData> streets, 
					bool inRegion, 
					uint[] zipIds, 
					int maxResults, 
					GeocodeContext.CancelFlag cancel, 
					string qualifier, 
					bool matchAddress, 
					string postcode)
		{
			SearchResult result = SearchResult.SearchCompleted;
			Dictionary<string, StreetData> seen = new Dictionary<string, StreetData>();
			name = StringUtil.Normalize(name);
			Set<DrillDownIndex.DrillDownMatch> matches = this.WordIndex.ExpandAddressWords(name, true);
			if (zipMatchText == null)
			{
				zipMatchText = new Function<string, DrillDownIndex.DrillDownMatch>(ZipMatchText);
			}
			
			string[] texts = ArrayUtils.ConvertAll<DrillDownIndex.DrillDownMatch, string>(matches, zipMatchText);
			foreach (string text in texts)
			{
				string upper = text.ToUpper();
				string[] expanded;
				Set<string> aliases;
				StreetData[] found;
				if (this.StreetMatcher.TryExpandAddress(upper, out expanded, out aliases))
				{
					List<StreetData> collected = new List<StreetData>();
					foreach (string expandedName in expanded)
					{
						string searchName = TrimSpaces(expandedName.ToUpper());
						// A trailing space on the input text is appended to the expansion as well.
						if (upper.Length > 0 && upper[upper.Length - 1] == ' ')
						{
							searchName += " ";
						}
						
						StreetData[] part;
						result = GBMarshalHelper.GetStreetsFromFakeZip(this.FileId, inRegion, zipIds, maxResults, cancel, searchName, out part, matchAddress, postcode, aliases, seen);
						if (result == SearchResult.SearchCancelled)
						{
							return result;
						}
						
						collected.AddRange(part);
					}
					
					found = collected.ToArray();
				}
				else
				{
					found = new StreetData[0];
				}
				
				if (found.Length == 0 && result != SearchResult.TooManyResults && result != SearchResult.Timeout && result != SearchResult.SearchCancelled)
				{
					result = GBMarshalHelper.GetStreetsFromFakeZip(this.FileId, inRegion, zipIds, maxResults, cancel, upper, out found, matchAddress, postcode, aliases, seen);
				}
				
				if (isPlaceholderStreet == null)
				{
					isPlaceholderStreet = new Predicate<StreetData>(IsPlaceholder);
				}
				
				StreetData[] placeholders = ArrayUtils.FindAll<StreetData>(found, isPlaceholderStreet);
				if (placeholders.Length != 0)
				{
					streets.AddRange(placeholders);
				}
				else
				{
					streets.AddRange(found);
				}
				
			}
			
			return result;
		}
		
		/// <summary>
		/// Prepares on the main connection and records the statement so Dispose releases it.
		/// </summary>
		private PreparedStatement Prepare(string query)
		{
			PreparedStatement statement = this.connection.Prepare(query);
			this.statements.Add(statement);
			return statement;
		}
		
		/// <summary>
		/// Sets disposed first so later calls through CheckDisposed throw, releases every recorded
		/// statement and the listed metadata statements, then ends the main connection's
		/// transaction and closes it. With disposing false, as from the finalizer, nothing is
		/// released.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.disposed = true;
				foreach (PreparedStatement statement in this.statements)
				{
					statement.Dispose();
				}
				
				if (this.HasMetadata)
				{
					this.metaRegionById.Reset();
					this.metaPrefixSearch.Reset();
					this.metaRegionById.Dispose();
					this.metaPrefixSearch.Dispose();
					this.metaCountSearch.Reset();
					this.metaCountSearch.Dispose();
					this.metaAllSearch.Reset();
					this.metaAllSearch.Dispose();
				}
				
				this.connection.Execute("END TRANSACTION");
				this.connection.Close();
				this.connection.Dispose();
				this.postcodeLookup.Dispose();
			}
		}
		
		~DrillDownGeoCoder2()
		{
			this.Dispose(false);
		}
		
		/// <summary>
		/// Disposes fully and skips the finalizer, which would release nothing more.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Method-group targets for the lazily created static delegates above.
		/// </summary>
		private static bool AcceptAll(Region2 region)
		{
			return true;
		}
		
		private static RegionData ToRegionData(Region2 region)
		{
			return new RegionData(region);
		}
		
		private static string MatchText(DrillDownIndex.DrillDownMatch match)
		{
			return match.Text;
		}
		
		private static string ZipMatchText(DrillDownIndex.DrillDownMatch match)
		{
			return match.Text;
		}
		
		private static bool IsPlaceholder(StreetData street)
		{
			return street.IsPlaceholder;
		}
		
		/// <summary>
		/// A name turned into query bounds for ReadStreetRows: GetLower is the normalized, trimmed,
		/// lowercased name. Name can only be set, and IsExactMatch starts false.
		/// </summary>
		internal class NameRange
		{
			private string name;
			
			private bool isExactMatch;
			
			public NameRange(string name)
			{
				this.Name = name;
				this.IsExactMatch = false;
			}
			
			internal string Name
			{
				set
				{
					this.name = value;
				}
			}
			
			internal bool IsExactMatch
			{
				get
				{
					return this.isExactMatch;
				}
				
				set
				{
					this.isExactMatch = value;
				}
			}
			
			internal string GetLower()
			{
				string text = this.name;
				StringUtil.NormalizeInPlace(ref text);
				return text.Trim().ToLower();
			}
			
			/// <summary>
			/// A prefix range ends at LexicalIncrement of the lower bound; an exact one ends at the
			/// lower bound followed by "a".
			/// </summary>
			internal string GetUpper()
			{
				if (this.IsExactMatch == false)
				{
					return StringUtil.LexicalIncrement(this.GetLower());
				}
				
				return this.GetLower() + "a";
			}
		}
		
		private enum MatchKind
		{
			Partial = 0,
			Exact = 1,
		}
	}
}
