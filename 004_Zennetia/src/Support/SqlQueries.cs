namespace Support
{
	/// <summary>
	/// SQL templates of the drill-down address database and the region lookup. A "|$...|" segment
	/// is expanded by StringUtil.Substitute: the first one left in the text is replaced by the given
	/// numbers or items, each copy with "#" set to the number. Values are always bound as
	/// parameters (@name); only level numbers are written into the text.
	/// Schema read by these queries (one address file):
	///   metadata(name, value)
	///   regions(id, level, name, displayname, parentid, region0 .. regionN-1): name is upper case;
	///       regionK holds the id of the ancestor at level K (null at and below the region's level)
	///   subregions(id, level, levelindex, name, displayname, parentid, region0 .. regionN-1,
	///       subregion0 .. subregionM-1): level is negative; levelindex is the index the
	///       statements are built for
	///   regionitems(level, regionid, zip), regionextraitems(level, regionid, zip),
	///   subregionitems(levelindex, regionid, zip), subregionextraitems(...): the zip ids (street groups) of a region
	///   regionbounds(regionid, minpoint, maxpoint): packed LatLon corners
	///   postcodes(postcode, location)
	///   regionlevelinfo(id, minpoint, maxpoint): region bounds of the geometry database
	/// </summary>
	internal static class SqlQueries
	{
		/// <summary>The "Revision" metadata value this code reads.</summary>
		internal const string SchemaVersion = "2";

		internal const string MetadataQuery = "SELECT value FROM metadata WHERE name = @name";

		internal const string SchemaQuery = "SELECT group_concat(sql, ' ') FROM sqlite_master";

		internal const string BoundingBoxesQuery = "SELECT minpoint, maxpoint FROM regionbounds WHERE regionid = @rid";

		internal const string PostcodeLocationQuery = "SELECT location FROM postcodes WHERE postcode = @postcode";

		internal const string RegionBoundsById = "SELECT minpoint, maxpoint FROM regionlevelinfo WHERE id = @rid";

		internal const string DisplayNameQuery = "SELECT displayname FROM regions WHERE name = @rname";

		internal const string RegionByIdQuery = "SELECT id, level, name, coalesce(parentid, -1) FROM regions WHERE id = @rid";

		internal const string RegionByIdWithDisplayNameQuery = "SELECT id, level, displayname, coalesce(parentid, -1) FROM regions WHERE id = @rid";

		/// <summary>Levels 1..top as ancestor columns, the region's level, the top level.</summary>
		internal const string RegionChainQuery = "SELECT id|$, coalesce(region#, -1)| FROM regions WHERE level = |$#| AND id = @id ORDER BY region|$#|";

		/// <summary>The region's level, then the ancestor levels from the top down.</summary>
		internal const string RegionAncestorsQuery = "SELECT r.id, r.level, r.name, coalesce(r.parentid, -1) FROM regions c, regions r WHERE c.level = |$#| AND c.id = @id AND r.id IN (-1|$, c.region#|) ORDER BY r.level DESC";

		internal const string RegionAncestorsWithDisplayNameQuery = "SELECT r.id, r.level, r.displayname, coalesce(r.parentid, -1) FROM regions c, regions r WHERE c.level = |$#| AND c.id = @id AND r.id IN (-1|$, c.region#|) ORDER BY r.level DESC";

		/// <summary>The top level, the levels below it down to the region's level, a level filter.</summary>
		internal const string RegionDescendantsQuery = "SELECT id, level, name, coalesce(parentid, -1) FROM regions WHERE (region|$#| = @id|$ OR region# = @id|)|$ AND level = #|";

		/// <summary>The searched level, then the bound ancestor levels.</summary>
		internal const string RegionPrefixSearch = "SELECT id, level, displayname, coalesce(parentid, -1) FROM regions WHERE level = |$#| AND name >= @rname AND name < @rname2|$ AND region# = @region#| ORDER BY name";

		internal const string RegionExactSearch = "SELECT id, level, displayname, coalesce(parentid, -1) FROM regions WHERE level = |$#| AND name = @rname|$ AND region# = @region#|";

		internal const string RegionAllSearch = "SELECT id, level, displayname, coalesce(parentid, -1) FROM regions WHERE level = |$#||$ AND region# = @region#| ORDER BY name";

		/// <summary>The subregion level index, the bound region levels, the bound subregion levels.</summary>
		internal const string SubregionPrefixSearch = "SELECT id, level, displayname, coalesce(parentid, -1) FROM subregions WHERE levelindex = |$#| AND name >= @rname AND name < @rname2|$ AND region# = @region#||$ AND subregion# = @subregion#| ORDER BY name";

		internal const string SubregionExactSearch = "SELECT id, level, displayname, coalesce(parentid, -1) FROM subregions WHERE levelindex = |$#| AND name = @rname|$ AND region# = @region#||$ AND subregion# = @subregion#|";

		internal const string SubregionAllSearch = "SELECT id, level, displayname, coalesce(parentid, -1) FROM subregions WHERE levelindex = |$#||$ AND region# = @region#||$ AND subregion# = @subregion#| ORDER BY name";

		/// <summary>The parent's level (its ancestor column), then the region's level.</summary>
		internal const string ParentIdQuery = "SELECT coalesce(region|$#|, -1) FROM regions WHERE level = |$#| AND id = @id";

		/// <summary>A region parent column, a subregion parent column, the subregion level.</summary>
		internal const string SubregionParentIdQuery = "SELECT coalesce(|$region#||$subregion#|, -1) FROM subregions WHERE levelindex = |$#| AND id = @id";

		internal const string RegionItemsQuery = "SELECT zip FROM regionitems WHERE level = |$#| AND regionid = @id";

		/// <summary>The level twice: extra items are those not already among the plain items.</summary>
		internal const string RegionExtraItemsQuery = "SELECT zip FROM regionextraitems WHERE level = |$#| AND regionid = @id AND zip NOT IN (SELECT zip FROM regionitems WHERE level = |$#| AND regionid = @id)";

		internal const string SubregionItemsQuery = "SELECT zip FROM subregionitems WHERE levelindex = |$#| AND regionid = @id";

		internal const string SubregionExtraItemsQuery = "SELECT zip FROM subregionextraitems WHERE levelindex = |$#| AND regionid = @id";
	}
}
