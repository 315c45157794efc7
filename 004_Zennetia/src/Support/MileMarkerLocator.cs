/*
 * Turns free-text mile-marker references into map points and merged mile ranges. ParseMileMarker
 * pulls a marker number out of user text. FindMileMarkers then queries the mile-marker database in
 * each referenced SimpleRepository through QueryMileMarkers and ReadEntry. AddMatchingEntries
 * turns each row into a point with a native call, groups the row's street names and snaps the
 * point onto a nearby street link via SnapToNearestLink and ClosestPointOnLink.
 * GetMileMarkerRanges reuses the same query with no marker filter and collapses the returned mile
 * spans with MergeRanges. A shared seen-point set keeps one FindMileMarkers call from returning
 * the same snapped point twice across repositories.
 */
using Zennetia.SyraLor;
using Zennetia.SyraLor.Database;
using Zennetia.SyraLor.Repositories;
using System.Text.RegularExpressions;
using MileMarkerRange = Zennetia.SyraLor.StreetData.MileMarkerRange;
using System.Collections.Generic;
using System.Globalization;
using System;
namespace Support
{
   internal class MileMarkerLocator
   {
      /// <summary>
      /// Sentinel meaning "no marker number"; it equals the literal -1 that QueryMileMarkers tests
      /// to drop the mile-range condition.
      /// </summary>
      public const int NoDistance = -1;
      /// <summary>
      /// The database is opened as an entry inside each repository file, as "&lt;repository
      /// file&gt;!milemarkers.gbdb".
      /// </summary>
      private const string MileMarkerDatabaseName = "milemarkers.gbdb";
      /// <summary>
      /// Tries two patterns in order and returns the text with the marker removed, writing the
      /// number to distance; with no match the text is returned unchanged and distance keeps the
      /// caller's value.
      /// </summary>
      public static string ParseMileMarker(
         string text,
        ref double distance)
      {
         // The first pattern needs the marker at the start, e.g. "mm 12.5 I-5" gives 12.5 and
         // returns " I-5". The second finds it anywhere, even inside a word, and its greedy
         // "before" group takes the last occurrence, e.g. "I-5 milemarker:40 north" gives 40 and
         // returns "I-5  north".
         Match[] patterns =
         {
            Regex.Match(
            text,
            "^(mm|\\(?milemarker)[ :]?(?<distance>\\d+\\.?\\d*)\\)?(?<before>.*)",
            RegexOptions.IgnoreCase),
            Regex.Match(
            text,
            "^(?<before>.*)(mm|\\(?milemarker)[ :]?"+
            "(?<distance>\\d+\\.?\\d*)\\)?(?<after>.*)$",
            RegexOptions.IgnoreCase),
         };
         foreach (Match match in patterns)
         {
            if (match.Success)
            {
               var distanceGroup = match.Groups["distance"];
               // Invariant culture keeps "12.5" parsed with a dot as decimal separator whatever
               // the machine locale.
               distance = distanceGroup.Value
               == string.Empty
               ? -1
               : double.Parse(distanceGroup.Value, CultureInfo.InvariantCulture);
               // A group that did not take part, such as "after" in the first pattern, yields an
               // empty string, so concatenation is safe.
               return match.Groups["before"].Value
               +match.Groups["after"].Value;
            }
         }
         return text;
      }
      public static List<MileMarkerEntry> FindMileMarkers(
         Repository repository,
         Country country,
         string text,
         double mileMarker)
      {
         // Inputs shorter than three characters are treated as too short to search and give an
         // empty result.
         if (text.Length
         < 3)
         {
            return new List<MileMarkerEntry>();
         }
         // Expects "highway, region", e.g. "I-5, Oregon" gives "I-5" and " Oregon". Text after a
         // second comma is ignored, and with no comma the region is empty, so LIKE '%%' accepts
         // every region.
         string[] parts =
         text.Split(',');
         string highwayName = parts[0];
         string regionName =
         parts.Length > 1 ? parts[1] : string.Empty;
         return FindMileMarkers(
         repository,
         country,
         highwayName,
         regionName,
         mileMarker);
      }
      public static List<MileMarkerEntry> FindMileMarkers(
         Repository repository,
         Country country,
         string highwayName,
         string regionName,
         double mileMarker)
      {
         // Shared by every repository in this call, so a snapped point found in one repository is
         // not added again from another.
         Set<LatLon> seenPoints =
         new Set<LatLon>();
         List<MileMarkerEntry> results =
         new List<MileMarkerEntry>();
         highwayName =
         highwayName.Trim();
         regionName =
         regionName.Trim();
         foreach (Repository child in repository.GetReferencedRepositories())
         {
            SimpleRepository simpleRepository = (child as SimpleRepository);
            if (simpleRepository != null)
            {
               // Street names are stored as a ';'-separated list, so the leading ';' makes the
               // LIKE pattern "%;I-5%" match only names that start right after a separator.
               var highwayQuery = ";"
               + highwayName;
               var entries = QueryMileMarkers(
               simpleRepository,
               country,
               highwayQuery,
               regionName,
               mileMarker);
               foreach (var entry in entries)
               {
                  AddMatchingEntries(
                  entry,
                  simpleRepository,
                  highwayName,
                  mileMarker,
                  seenPoints,
                  results);
               }
            }
         }
         var sorted = results;
         // Sorts the results list in place by street name, then by region, using culture-sensitive
         // string comparison.
         sorted.Sort((first, second)
         =>first.StreetName
         !=second.StreetName
         ?first.StreetName.CompareTo(
         second.StreetName)
         :first.Region.CompareTo(second.Region));
         return results;
      }
      /// <summary>
      /// Returns an empty list when the repository has no mile-marker database. Highway and region
      /// are wrapped in '%' for a substring LIKE, and the country is bound as its integer value.
      /// </summary>
      private static List<MileMarkerEntry> QueryMileMarkers(
         SimpleRepository repository,
         Country country,
         string highwayQuery,
         string regionQuery,
         double mileMarker)
      {
         List<MileMarkerEntry> entries = new List<MileMarkerEntry>();
         if (repository.HasFile(MileMarkerDatabaseName))
         {
            DBConnection connection =
            new DBConnection(
            repository.FileName+"!"+MileMarkerDatabaseName,
            DBOpenFlags.OPEN_READONLY);
            if (connection != null)
            {
               var sql =
               "SELECT s.NameString, r.name, mm.startMile, mm.endMile, mm.fileOffset, mm.Country"+
               " FROM MileMarker mm, Streets s, Region r"+
               " WHERE mm.Region_ID = r.ID AND mm.Streets_ID = s.ID ";
               // With -1 the mile range is not filtered and every marker row for the street and
               // region is returned; otherwise only rows whose start..end span contains the
               // marker.
               if (mileMarker
               != -1)
               {
                  sql +=
                  "AND mm.startMile <= @mileMarkerNumber"+
                  " AND mm.endMile >= @mileMarkerNumber ";
               }
               sql +=
               "AND s.NameString like @highwayQuery"+
               " AND r.Name like @regionQuery AND mm.Country = @country";
               using (PreparedStatement statement = connection.Prepare(sql))
               {
                  statement.Bind(
                  "highwayQuery",
                  string.Format(
                  "%{0}%",
                  highwayQuery));
                  statement.Bind(
                  "regionQuery",
                  string.Format(
                  "%{0}%",
                  regionQuery));
                  statement.Bind(
                  "country",
                  (int)country);
                  if (mileMarker
                  != -1)
                  {
                     statement.Bind("mileMarkerNumber", mileMarker);
                  }
                  // Each row is read through ReadEntry, whose column indexes follow the SELECT
                  // order above.
                  while (statement.Read())
                  {
                     entries.Add(ReadEntry(statement));
                  }
               }
               // Called after the using block has disposed the statement, so the statement is
               // released before the connection is closed.
               connection.Close();
            }
         }
         return entries;
      }
      private static MileMarkerEntry ReadEntry(PreparedStatement statement)
      {
         MileMarkerEntry entry =
         new MileMarkerEntry();
         // Column 0 keeps the raw ';'-separated name list, which GroupStreetNames splits later.
         // Region is stripped of its outer separators.
         entry.StreetName =
         statement.ReadText(0);
         entry.Region =
         statement.ReadText(1).Trim(';');
         entry.StartMile =
         statement.ReadDouble(2);
         entry.EndMile =
         statement.ReadDouble(3);
         // The offset column is read as a double and truncated to int.
         entry.FileOffset =
          (int)statement.ReadDouble(4);
         entry.Country =
         (Country)statement.ReadInt(5);
         return entry;
      }
      /// <summary>
      /// Adds at most one result per name group. The marker point comes from the native lookup
      /// using the row's file offset and mile span. Only groups that contain a name including
      /// highwayName, ignoring case, are snapped.
      /// </summary>
      private static void AddMatchingEntries(
         MileMarkerEntry entry,
         SimpleRepository repository,
         string highwayName,
         double mileMarker,
         Set<LatLon> seenPoints,
         List<MileMarkerEntry> results)
      {
         List<string[]> nameGroups =
         GroupStreetNames(
         repository.GetStreetTypeWords(
         entry.Country),
         entry.StreetName);
         LatLon markerPoint =
         LatLon.Empty;
         SyraLorNativeMethods.GetPointFromMileMarker(
         (int)repository.Id,
         entry.FileOffset,
         entry.StartMile,
         entry.EndMile,
         mileMarker,
         ref markerPoint);
         // If the native lookup gives no valid point, the row adds nothing.
         if (markerPoint.IsValid)
         {
            foreach (string[] names in nameGroups)
            {
               var candidates = names;
               if (ArrayUtils.Any(
               candidates,
               name=>name.IndexOf(
               highwayName,
               StringComparison.OrdinalIgnoreCase)>=0))
               {
                  foreach (string name in names)
                  {
                     // Names in the group are tried in order. SnapToNearestLink returns the
                     // unsnapped marker point when no link is found, so the next name is tried
                     // mainly when this point was already taken.
                     LatLon snappedPoint =
                     SnapToNamedStreet(markerPoint, name);
                     if (snappedPoint.IsValid
                     && !seenPoints.Contains(snappedPoint))
                     {
                        // Copies the queried row, then replaces its name with the whole group
                        // joined by "/" and records both the raw and the snapped point.
                        var match = new MileMarkerEntry(entry);
                        match.StreetName = string.Join("/", names);
                        match.SnappedPoint=snappedPoint;
                        match.QueryPoint=markerPoint;
                        seenPoints.Add(snappedPoint);
                        results.Add(match);
                        break;
                     }
                  }
               }
            }
         }
      }
      /// <summary>
      /// Buckets names by street-type word, in the order of suffixes. Example: ";I 5 Hwy;Main
      /// St;Elm;" with suffixes Hwy, St gives [I 5 Hwy] and [Main St]; the leftover "Elm" is
      /// appended to each, giving [I 5 Hwy, Elm] and [Main St, Elm]. If no suffix matches any name,
      /// the result is empty.
      /// </summary>
      private static List<string[]> GroupStreetNames(
         List<string> suffixes,
         string streetNames)
      {
         var trimmed = streetNames.Trim(';');
         string[] remaining = trimmed.Split(';');
         List<string[]> groups = new List<string[]>();
         foreach (string suffix in suffixes)
         {
            // The leading space makes the suffix match a whole trailing word, so " St" matches
            // "Main St" but not "Forest". A name is claimed by the first suffix it fits and
            // removed from later checks.
            var matches = TakeBySuffix(" "+suffix, ref remaining);
            if (matches.Length > 0)
            {
               groups.Add(matches);
            }
         }
         {
            var combined = new List<string[]>();
            foreach (string[] group in groups)
            {
               combined.Add(ArrayUtils.Concat(group, remaining));
            }
            return combined;
         }
      }
      /// <summary>
      /// Splits names in two: those ending with the suffix, ignoring case, are returned, and the
      /// rest replace the caller's array through ref.
      /// </summary>
      private static string[] TakeBySuffix(string suffix, ref string[] names)
      {
         string[] matches =
         ArrayUtils.FindAll(
         names,
         name=>name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
         names = ArrayUtils.FindAll(
         names,
         name=>!name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
         return matches;
      }
      /// <summary>
      /// Wraps both names in ';' so the LIKE pattern, e.g. "%;I-5;%", matches a whole name token
      /// rather than a prefix. Passing -1 fetches every mile span of the street, and the spans are
      /// then merged.
      /// </summary>
      public static MileMarkerRange[] GetMileMarkerRanges(
         Repository repository,
         Country country,
         string highwayName,
         string regionName)
      {
         highwayName =
         ";"+highwayName.Trim(';')+";";
         regionName =
         ";"+regionName.Trim(';')+";";
         List<MileMarkerEntry> entries =
         new List<MileMarkerEntry>();
         foreach (Repository child in repository.GetReferencedRepositories())
         {
            SimpleRepository simpleRepository = (child as SimpleRepository);
            if (simpleRepository != null)
            {
               entries.AddRange(
               QueryMileMarkers(
               simpleRepository,
               country,
               highwayName,
               regionName,
               -1));
            }
         }
         return MergeRanges(
         entries);
      }
      /// <summary>
      /// Sorts the entries in place by StartMile, then sweeps once, folding each range into the
      /// current one while they overlap or are adjacent. Example: [0-5], [4-10], [12-15] becomes
      /// [0-10], [12-15] when 10 and 12 are not adjacent.
      /// </summary>
      private static MileMarkerRange[] MergeRanges(List<MileMarkerEntry> entries)
      {
         if (entries.Count
         == 0)
         {
            return new MileMarkerRange[0];
         }
         var sorted = entries;
         sorted.Sort(
         (first,
         second)
         =>first.StartMile
         ==second.StartMile
         ?0
         :(first.StartMile
         <second.StartMile
         ?-1
         :1));
         var source = entries;
         List<MileMarkerRange> ranges = source.ConvertAll(
         entry=>new MileMarkerRange(
         entry.StartMile,
         entry.EndMile));
         List<MileMarkerRange> merged =
         new List<MileMarkerRange>();
         MileMarkerRange current = ranges[0];
         for (int index = 1;
         index<ranges.Count;
         index++)
         {
            if (current.Overlaps(ranges[index])
            || current.AdjacentTo(ranges[index]))
            {
               // Max on the end keeps an earlier longer range from being shortened: [0-10]
               // followed by [2-3] stays [0-10].
               current = new MileMarkerRange(
               Math.Min(
               current.StartMile,
               ranges[index].StartMile),
               Math.Max(
               current.EndMile,
               ranges[index].EndMile));
            }
            else
            {
               merged.Add(current);
               current = ranges[index];
            }
         }
         merged.Add(current);
         return merged.ToArray();
      }
      /// <summary>
      /// Picks links by name in three tiers: exact display name, then any shared primary name, then
      /// any shared name value. A later tier runs only when the earlier ones found nothing.
      /// </summary>
      public static LatLon SnapToStreet(LatLon point, StreetData source)
      {
         return SnapToNearestLink(point, rawLinks
         => {
            var matches =  new List<StreetLink>();
            matches.AddRange(
            ArrayUtils.FindAll(
            rawLinks,
            link=>ArrayUtils.Contains(
            link.Names,
            source.DisplayName)));
            if (matches.Count == 0)
            {
               matches.AddRange(
               ArrayUtils.FindAll(
               rawLinks,
               link=>ArrayUtils.Intersects(
               link.Names,
               source.PrimaryNames)));
            }
            if (matches.Count == 0)
            {
               matches.AddRange(
               ArrayUtils.FindAll(
               rawLinks,
               link=>ArrayUtils.Intersects(
               link.Names,
               source.NameValues)));
            }
            return matches;
         });
      }
      /// <summary>
      /// Keeps only links whose name list contains the exact name.
      /// </summary>
      private static LatLon SnapToNamedStreet(LatLon point, string name)
      {
         return SnapToNearestLink(point, rawLinks
         => {
            List<StreetLink> matches = new List<StreetLink>();
            foreach (var link in rawLinks)
            {
               if (ArrayUtils.Contains(
               link.Names,
               name))
               {
                  matches.Add(link);
               }
            }
            return matches;
         });
      }
      /// <summary>
      /// Starts from a box about 200 m around the point and makes up to four attempts, calling
      /// InflateBy(2) on the box after each failure. When nothing valid is found, the input point
      /// is returned unchanged.
      /// </summary>
      private static LatLon SnapToNearestLink(LatLon point, StreetLinkFilter filter)
      {
         BoundingBox searchBox = new BoundingBox(new LatLon[] { point });
         searchBox.Inflate(MathUtil.ToDegrees(MathUtil.UnitsToRadians(200d, DistanceUnit.METERS)));
         for (int attempt = 0; attempt<4;attempt++)
         {
            StreetLink[] links = DataQuery.QueryLinks(searchBox);
            Dictionary<StreetLink, double> distances =
            new Dictionary<StreetLink, double>();
            double position;
            var candidates =  filter(links);
            // Candidates are ranked by distance to the chord from the link's first to last point,
            // not to its full shape; the precise point is computed afterwards only for the top
            // candidate.
            foreach (StreetLink link in candidates)
            {
               distances[link] = MathUtil.QuickDistanceFromPointToLine(
               point,
               link.FirstPoint,
               link.LastPoint,
               DistanceUnit.METERS,
               out  position);
            }
            // The filter must return a new mutable list, because it is sorted in place here.
            candidates.Sort((first, second) => {
               double firstDistance = distances[first];
               double secondDistance = distances[second];
               return firstDistance==secondDistance?0:(firstDistance<secondDistance?-1:1);
            });
            if (candidates.Count > 0)
            {
               LatLon snapped = ClosestPointOnLink(
               point,
               candidates[0]);
               if (snapped.IsValid)
               {
                  return snapped;
               }
            }
            searchBox.InflateBy(2d);
         }
         return point;
      }
      /// <summary>
      /// Scans each consecutive pair of points as a segment, keeps the first segment at the
      /// smallest distance, and projects the point onto it. Example: with points A, B, C, segment 0
      /// is A-B and segment 1 is B-C.
      /// </summary>
      private static LatLon ClosestPointOnLink(
         LatLon point,
         StreetLink link)
      {
         int closestSegment = 0;
         double closestDistance = double.PositiveInfinity;
         for (int segment =0;
         segment<link.Points.Length-1;
         segment++)
         {
            double position;
            double distance =
            MathUtil.QuickDistanceFromPointToLine(
            point,
            link.Points[segment],
            link.Points[segment+1],
            DistanceUnit.METERS,
            out  position);
            if (distance<closestDistance)
            {
               closestSegment = segment;
               closestDistance = distance;
            }
         }
         return MathUtil.QuickClosestPointOnLine(
         point,
         link.Points[closestSegment],
         link.Points[closestSegment+1]);
      }
      /// <summary>
      /// One mile-marker row. QueryPoint and SnappedPoint stay at their defaults until
      /// AddMatchingEntries fills them.
      /// </summary>
      public struct MileMarkerEntry
      {
         public string StreetName;
         public string Region;
         public double StartMile;
         public double EndMile;
         public int FileOffset;
         public LatLon QueryPoint;
         public LatLon SnappedPoint;
         public Country Country;
         /// <summary>
         /// Copies all eight fields. AddMatchingEntries uses it to build each result from a queried
         /// row.
         /// </summary>
         public MileMarkerEntry(MileMarkerEntry other)
         {
            StreetName = other.StreetName;
            Region = other.Region;
            StartMile = other.StartMile;
            EndMile = other.EndMile;
            FileOffset = other.FileOffset;
            QueryPoint = other.QueryPoint;
            SnappedPoint = other.SnappedPoint;
            Country = other.Country;
         }
         /// <summary>
         /// Formats as "[start-end], street, region, query point snapped point".
         /// </summary>
         public override string ToString()
         {
            return string.Format(
            "[{0}-{1}], {2}, {3}, {4} {5}",
            StartMile,
            EndMile,
            StreetName,
            Region,
            QueryPoint,
            SnappedPoint);
         }
      }
      /// <summary>
      /// Takes every link found in the search box and returns the subset to rank. SnapToNearestLink
      /// sorts the returned list.
      /// </summary>
      private delegate List<StreetLink> StreetLinkFilter(StreetLink[] rawLinks);
   }
}
