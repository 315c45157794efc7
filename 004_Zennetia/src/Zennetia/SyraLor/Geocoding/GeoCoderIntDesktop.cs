using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;

namespace Zennetia.SyraLor.Internal
{
	/// <summary>
	/// The local geocoder's bridge to the engine's address search: it splits a one-line address
	/// into the structured queries (street, city, region, postcode) the engine searches, runs each
	/// query through a search callback (by default the engine's SyraLorGeocode) and turns the rows
	/// found into GeocodeAddresses.
	/// </summary>
	internal class GeoCoderIntDesktop : IGeoCoderIntDesktop
	{
		private static readonly GeoCoderIntDesktop instance = new GeoCoderIntDesktop();

		private static readonly char[] separators = new[] { ',' };

		private GeoCoderIntDesktop()
		{
		}

		internal static GeoCoderIntDesktop Instance
		{
			get { return instance; }
		}

		public GeocodeAddress[] GeoCode(GeocodeResultsCallback getquery)
		{
			return GeoCode(getquery, SearchDatabase);
		}

		public GeocodeAddress[] GeoCode(GeocodeResultsCallback getquery, GeocodeSearchCallback searcher)
		{
			return GeoCode(getquery, searcher, new GeocodeContext().CreateCancelFlag());
		}

		/// <summary>
		/// Each query is searched by postcode, then by city, then by region (state), taking the
		/// first of these that finds anything; a query without a street is searched as a region.
		/// </summary>
		public GeocodeAddress[] GeoCode(GeocodeResultsCallback getquery, GeocodeSearchCallback searcher, GeocodeContext.CancelFlag cancelToken)
		{
			gb_geocode_addr[] queries;
			StreetAddressMatch[] matches;
			IGeoCoder coder;
			int[] files;
			Country country;
			getquery(out queries, out matches, out coder, out files, out country);
			var results = new List<GeocodeAddress>();
			if (queries == null)
				return results.ToArray();
			using (var allocator = new NativeHandle())
			{
				for (int i = 0; i < queries.Length && !cancelToken.IsCancelled; i++)
				{
					StreetAddressMatch match = matches != null && i < matches.Length ? matches[i] : null;
					foreach (SEARCH_TYPE type in SearchOrder(queries[i]))
					{
						gb_geocode_addr[] found = searcher(type, allocator, files, queries[i], cancelToken);
						if (found == null || found.Length == 0)
							continue;
						if (match != null)
							match.found_by = type;
						foreach (gb_geocode_addr row in found)
							results.Add(CreateAddress(row, coder, country, match));
						break;
					}
				}
			}
			return results.ToArray();
		}

		private static IEnumerable<SEARCH_TYPE> SearchOrder(gb_geocode_addr query)
		{
			bool hasStreet = query.street != IntPtr.Zero && !string.IsNullOrEmpty(StringUtil.FromNativeUtf8(query.street));
			bool hasNumber = query.number > 0;
			bool hasCity = query.city != IntPtr.Zero && !string.IsNullOrEmpty(StringUtil.FromNativeUtf8(query.city));
			bool hasPostcode = query.post_code != IntPtr.Zero && !string.IsNullOrEmpty(NativeMemory.ReadAnsiString(query.post_code));
			if (!hasStreet)
			{
				if (hasPostcode)
					yield return SEARCH_TYPE.ZIP_NONUM;
				if (hasCity)
					yield return SEARCH_TYPE.CITY_NONUM;
				yield return hasCity ? SEARCH_TYPE.REGION : SEARCH_TYPE.STATE;
				yield break;
			}
			if (hasPostcode)
				yield return hasNumber ? SEARCH_TYPE.ZIP : SEARCH_TYPE.ZIP_NONUM;
			if (hasCity)
				yield return hasNumber ? SEARCH_TYPE.CITY : SEARCH_TYPE.CITY_NONUM;
			yield return hasNumber ? SEARCH_TYPE.STREET : SEARCH_TYPE.STREET_NONUM;
		}

		private static GeocodeAddress CreateAddress(gb_geocode_addr row, IGeoCoder coder, Country country, StreetAddressMatch match)
		{
			GeocodeAddress address = coder != null ? coder.CreateAddress(row) : null;
			if (address == null)
			{
				if ((Country)row.country == Country.USA || (row.country == 0 && country == Country.USA))
					address = new USGeocodeAddress(row);
				else
					address = new NoPostcodeGeocodeAddress(row);
			}
			address.PostInit(row);
			address.Number = row.number;
			address.MinNumber = row.min_number;
			address.MaxNumber = row.max_number;
			address.Country = row.country != 0 ? (Country)row.country : country;
			address.Location = row.LatLon;
			address.MatchType = (GeoCodeMatch)row.match_type;
			if (row.intersect_lat != 0 || row.intersect_lon != 0)
				address.Intersection = LatLon.FromXY(row.intersect_lon, row.intersect_lat);
			if (row.hasBounds != 0)
			{
				address.HasBoundingBox = true;
				address.BoundingBox = BoundingBox.FromPoints(new[] { LatLon.FromXY(row.boundsLeft, row.boundsBottom), LatLon.FromXY(row.boundsRight, row.boundsTop) });
			}
			if (match != null)
			{
				match.addr = address;
				if (match.confidence != null)
				{
					address.ConfidenceData = match.confidence;
					address.Confidence = (float)match.confidence.confidence;
				}
			}
			return address;
		}

		/// <summary>
		/// Runs one structured query through the engine. The file list goes down -1-terminated
		/// (an empty or missing list searches every file); the engine hands back a pointer to the
		/// rows it found and their count.
		/// </summary>
		internal static unsafe gb_geocode_addr[] SearchDatabase(SEARCH_TYPE type, NativeHandle allocator, int[] files, gb_geocode_addr query, GeocodeContext.CancelFlag cancelToken)
		{
			if (cancelToken != null && cancelToken.IsCancelled)
				return new gb_geocode_addr[0];
			var searchFiles = new List<int>();
			if (files != null)
				searchFiles.AddRange(files);
			searchFiles.Add(-1);
			int[] fileArray = searchFiles.ToArray();
			gb_geocode_addr* rows = null;
			int count;
			fixed (int* filePointer = fileArray)
			{
				count = SyraLorNativeMethods.SyraLorGeocode(allocator.Handle, ref query, filePointer, &rows, type, 0, IntPtr.Zero);
			}
			var result = new gb_geocode_addr[Math.Max(count, 0)];
			int size = Marshal.SizeOf(typeof(gb_geocode_addr));
			for (int i = 0; i < result.Length; i++)
				result[i] = (gb_geocode_addr)Marshal.PtrToStructure(new IntPtr((byte*)rows + i * size), typeof(gb_geocode_addr));
			return result;
		}

		/// <summary>
		/// "[number] street, [city,] [region] [postcode]": the first part is the street (unless
		/// noStreet), the last part ends with the postcode when it holds a digit (or starts with
		/// it, as in "10115 Berlin"), and the part before it (or the rest of the last part) is the
		/// city and region.
		/// </summary>
		public gb_geocode_addr[] Prepare(string address, out StreetAddressMatch[] matches, Country country, bool noStreet, int[] searchArray)
		{
			var parts = new List<string>();
			foreach (string part in (address ?? string.Empty).Split(separators))
			{
				if (part.Trim().Length > 0)
					parts.Add(part.Trim());
			}

			StreetAddressMatch match;
			if (!noStreet && parts.Count > 0)
			{
				StreetParseResult street = SplitStreetName(parts[0], false, true, country);
				match = street.StreetAddressMatches[0];
				parts.RemoveAt(0);
			}
			else
			{
				match = new StreetAddressMatch();
			}

			if (parts.Count > 0)
			{
				string last = parts[parts.Count - 1];
				string[] words = last.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				int postcodeStart = words.Length;
				while (postcodeStart > 0 && HasDigit(words[postcodeStart - 1]))
					postcodeStart--;
				if (postcodeStart < words.Length)
				{
					match.postcode = string.Join(" ", words, postcodeStart, words.Length - postcodeStart);
					last = string.Join(" ", words, 0, postcodeStart);
				}
				else if (words.Length > 1 && HasDigit(words[0]))
				{
					// "10115 Berlin": the postcode leads the city.
					match.postcode = words[0];
					last = string.Join(" ", words, 1, words.Length - 1);
				}
				if (parts.Count > 1)
				{
					match.city = parts[0];
					match.region = last.Length > 0 ? last : null;
				}
				else if (last.Length > 0)
				{
					match.city = last;
				}
			}
			match.original_name = address;
			matches = new[] { match };
			var query = SamToGeocode(match);
			query.country = (int)country;
			return new[] { query };
		}

		private static bool HasDigit(string word)
		{
			foreach (char c in word)
			{
				if (char.IsDigit(c))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Splits the house number off the street: a leading number, or a trailing one where the
		/// number follows the street. With need_rest, what follows the first comma is kept apart.
		/// </summary>
		public StreetParseResult SplitStreetName(string address, bool need_rest, bool allowNumber, Country country)
		{
			string street = (address ?? string.Empty).Trim();
			string rest = null;
			if (need_rest)
			{
				int comma = street.IndexOf(',');
				if (comma >= 0)
				{
					rest = street.Substring(comma + 1).Trim();
					street = street.Substring(0, comma).Trim();
				}
			}

			var match = new StreetAddressMatch { original_name = street };
			string[] words = street.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int number;
			if (allowNumber && words.Length > 1 && int.TryParse(words[0], out number))
			{
				match.number = match.original_number = number;
				street = string.Join(" ", words, 1, words.Length - 1);
			}
			else if (allowNumber && words.Length > 1 && int.TryParse(words[words.Length - 1], out number))
			{
				match.number = match.original_number = number;
				street = string.Join(" ", words, 0, words.Length - 1);
			}
			match.name = street;
			match.probably_street = street.Length > 0;
			return new StreetParseResult { StreetAddressMatches = new[] { match }, AddressPartFollowingStreet = rest };
		}

		gb_geocode_addr IGeoCoderIntDesktop.SamToGeocode(StreetAddressMatch sam)
		{
			return SamToGeocode(sam);
		}

		/// <summary>The engine query for a parsed address; the strings are copied to native memory.</summary>
		internal static gb_geocode_addr SamToGeocode(StreetAddressMatch sam)
		{
			var parts = new List<string>();
			foreach (string part in new[] { sam.prefix, sam.bf_type, sam.name, sam.af_type, sam.suffix })
			{
				if (!string.IsNullOrEmpty(part))
					parts.Add(part);
			}
			return new gb_geocode_addr
			{
				file_no = sam.fileNo,
				number = sam.number,
				street = parts.Count > 0 ? StringUtil.ToNativeUtf8(string.Join(" ", parts.ToArray())) : IntPtr.Zero,
				city = string.IsNullOrEmpty(sam.city) ? IntPtr.Zero : StringUtil.ToNativeUtf8(sam.city),
				state = string.IsNullOrEmpty(sam.region) ? IntPtr.Zero : NativeMemory.AllocAnsiString(sam.region),
				post_code = string.IsNullOrEmpty(sam.postcode) ? IntPtr.Zero : NativeMemory.AllocAnsiString(sam.postcode),
			};
		}

		/// <summary>
		/// For an intersection, also searches each cross street as the main street with the
		/// original street as its cross street, right after the match.
		/// </summary>
		public void AddBackupCrossMatches(StreetAddressMatch match, Country country, List<StreetAddressMatch> matches, List<gb_geocode_addr> addrs)
		{
			if (match.cross_street == null)
				return;
			foreach (StreetAddressMatch cross in match.cross_street)
			{
				if (cross == null || string.IsNullOrEmpty(cross.name))
					continue;
				var original = new StreetAddressMatch { name = match.name, prefix = match.prefix, bf_type = match.bf_type, af_type = match.af_type, suffix = match.suffix };
				var backup = new StreetAddressMatch
				{
					name = cross.name,
					prefix = cross.prefix,
					bf_type = cross.bf_type,
					af_type = cross.af_type,
					suffix = cross.suffix,
					city = match.city,
					region = match.region,
					subregion = match.subregion,
					postcode = match.postcode,
					fileNo = match.fileNo,
					original_name = match.original_name,
					cross_street = new[] { original },
				};
				var query = SamToGeocode(backup);
				query.country = (int)country;
				matches.Add(backup);
				addrs.Add(query);
			}
		}
	}
}
