/*
 * Geocodes addresses to coordinates and coordinates to addresses, with a per-country external
 * geocoder as fallback. The static GeoCode overloads route to one shared instance, which builds an
 * internal geocoding delegate and sometimes an external one; GeocodeWithGeocoders runs the
 * internal one first and tries the external one only when nothing was found. Internal delegates
 * first try the text as a latitude/longitude pair, then take dataset ids and a parser from the
 * current thread's repository and pass index-aligned native structures and StreetAddressMatch
 * arrays to the native geocoder before deduplicating and ranking. Detailed reverse results carry a
 * cross street computed only when first read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Geocoding;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Addresses;
using Support;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// Shared state is limited to the two collaborators set at construction and the fixed separator
	/// list, so one instance serves every static forward entry point; Create builds extra instances
	/// around other collaborators.
	/// </summary>
	public class LocalGeoCoder
	{
		#region Constants and Members

		/// <summary>
		/// Upper bound on the trimmed address text in the one-line and structured internal paths; a
		/// longer text raises AddressIsTooLongException. The coordinate check runs before trimming,
		/// so it sees the text at any length.
		/// </summary>
		private const int MAX_ADDRESS_LENGTH = 65535;

		/// <summary>
		/// Looked up per country only by the two GeoCodeExternal overloads; a null geocoder for the
		/// country makes the external fallback return no results.
		/// </summary>
		private IGeocoderRegistry m_geocoderRegistry;

		/// <summary>
		/// Runs Prepare, GeoCode, SplitStreetName, AddBackupCrossMatches and SamToGeocode for
		/// forward geocoding. The one-line and structured paths pass the static
		/// GeoCoderIntDesktop.SearchDatabase as search callback, and the structured path converts
		/// matches with the static GeoCoderIntDesktop.SamToGeocode rather than through this field.
		/// </summary>
		private IGeoCoderIntDesktop m_nativeGeocoder;

		// Separators between the two streets of an intersection
		private readonly string[] m_intersectionSeparators = new string[] { " & ", " et ", " and " };

		/// <summary>
		/// Created during type initialization from the process-wide registry and native geocoder
		/// instances; the static forward entry points all go through it.
		/// </summary>
		private static readonly LocalGeoCoder s_instance = new LocalGeoCoder();

		#endregion

		#region Constructors

		/// <summary>
		/// Binds the default collaborators; the two-argument constructor only stores them.
		/// </summary>
		private LocalGeoCoder()
			: this(GeocoderRegistry.Instance, GeoCoderIntDesktop.Instance)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="geocoderRegistry">
		/// Supplies the external geocoder for a country
		/// </param>
		/// <param name="nativeGeocoder">
		/// A wrapper around the native geocoding functionality
		/// </param>
		private LocalGeoCoder(IGeocoderRegistry geocoderRegistry, IGeoCoderIntDesktop nativeGeocoder)
		{
			this.m_geocoderRegistry = geocoderRegistry;
			this.m_nativeGeocoder = nativeGeocoder;
		}

		/// <summary>
		/// Returns the same object on every call.
		/// </summary>
		internal static LocalGeoCoder Instance
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Builds a separate instance around supplied collaborators. The static entry points and
		/// the GeoCodeExtended field-list overload still use Instance.
		/// </summary>
		internal static LocalGeoCoder Create(IGeocoderRegistry geocoderRegistry, IGeoCoderIntDesktop nativeGeocoder)
		{
			return new LocalGeoCoder(geocoderRegistry, nativeGeocoder);
		}

		#endregion

		#region ReverseGeocode

		/// <summary>
		/// Reverse geocode a <see cref="LatLon"/> into an <see cref="Address"/>.
		/// </summary>
		/// <param name="location">
		/// The <see cref="LatLon"/> to reverse geocode.
		/// </param>
		/// <returns>
		/// A reverse geocoded <see cref="Address"/>.
		/// </returns>
		[Obsolete("Please use Zennetia.SyraLor.GeoCoder")]
		public static Address ReverseGeoCode(LatLon location)
		{
			// Runs the license check before the lookup; only the location is forwarded.
			SyraLorLicense.CheckCanGeocode();

			return GBMarshalHelper.ReverseGeocode(location);
		}

		internal static Address ReverseGeocodeAddress(ReverseGeoCodeArgs reverseGeocodeArgs)
		{
			// Only Location is read from the arguments; Heading and CrossStreetDist matter only to
			// ReverseGeoCodeDetailed.
			SyraLorLicense.CheckCanGeocode();

			return GBMarshalHelper.ReverseGeocode(reverseGeocodeArgs.Location);
		}

		internal static GeoCodeFull ReverseGeoCodeDetailed(ReverseGeoCodeArgs reverseGeocodeArgs)
		{
			SyraLorLicense.CheckCanGeocode();

			// Full mode passes the whole argument object; a null result means nothing was found
			// and is returned as null.
			ReverseGeocodeResult rev = GBMarshalHelper.ReverseGeoCodeFull(reverseGeocodeArgs, GBMarshalHelper.ReverseGeocodeMode.Full);
			if (rev == null)
				return null;

			GeoCodeFull geoCodeFull = new GeoCodeFull();
			geoCodeFull.Address = rev.Address;
			// Replaces RawAddress on the address object taken from the native result with data
			// holding only the queried location, so the result records the point that was asked
			// for.
			geoCodeFull.Address.RawAddress = new OneLineAddressData { Location = reverseGeocodeArgs.Location };

			// Intersection, time zone, street link, heading and the deferred cross street are
			// filled only when the native result reports Resolved as false; otherwise they keep
			// their defaults.
			if (!rev.Resolved)
			{
				geoCodeFull.Intersection = rev.Intersection;
				// The time zone is keyed by the feature's file number and the result's region id.
				geoCodeFull.TimeZone = TimeZone.GetTimeZone((int)rev.Feature.file, rev.RegionId);
				LocalStreetLink streetLink;
				streetLink = LocalStreetLink.GetStreetLink(rev.Feature,
																  rev.Id);

				geoCodeFull.StreetLink = streetLink;

				geoCodeFull.heading = reverseGeocodeArgs.Heading;

				// The cross street is not searched here; the deferred value runs the search on
				// first read, using the street link, intersection point, heading and distance
				// captured now.
				geoCodeFull.LazyCrossStreet = BuildLazyCrossStreetFuncFullIntersection(streetLink,
																							geoCodeFull.Intersection,
																							reverseGeocodeArgs.Heading,
																							reverseGeocodeArgs.CrossStreetDist);
			}
			return geoCodeFull;
		}

		/// <summary>
		/// The result of ReverseGeoCodeDetailed can be null, and StreetLink is set only for
		/// unresolved results. A null result returns null, and an unset StreetLink reaches
		/// LogicalStreetLink.Get as null.
		/// </summary>
		internal static LogicalStreetLink GetReverseLogicalStreetLink(ReverseGeoCodeArgs reverseGeocodeArgs)
		{
			GeoCodeFull full = ReverseGeoCodeDetailed(reverseGeocodeArgs);
			if (full == null)
				return null;
			return LogicalStreetLink.Get(full.StreetLink);
		}

		/// <summary>
		/// Captures the calling thread's repository when the deferred value is built and
		/// re-establishes it with WithRepository each time the function runs, so the search uses
		/// that repository even when read from a thread whose current repository differs. The
		/// function yields null when no cross street is found.
		/// </summary>
		private static DeferredValue<CrossStreetPair> BuildLazyCrossStreetFuncFullIntersection(LocalStreetLink streetLink,
			LatLon intersection, double reverseGeocodeHeading, double reverseGeocodeCrossStreetDist)
		{
			Repository repository = Repository.CurrentThreadRepository;
			// Shared by both branches as the out or ref target for the cross street's location;
			// the closure captures it, so each run overwrites it.
			LatLon loc = LatLon.Empty;
			return new DeferredValue<CrossStreetPair>(new Function<CrossStreetPair>(delegate
			{
				WithRepository wr = new WithRepository(repository);
				try
				{
					// A heading under 1000 takes the managed search over street links; any other
					// heading goes to the native RetrieveCrossStreet, which also receives the
					// cross-street distance.
					if (reverseGeocodeHeading < 1000)
					{
						Street s =
						    GetClosestCrossStreet(streetLink, intersection,
						                          reverseGeocodeHeading,
						                          out loc);

						if (s == null)
							return null;
						return new CrossStreetPair(s, loc);
					}
					else
					{
						FeatureInfo crossStreetInfo = new FeatureInfo();

						NativeBindings.RetrieveCrossStreet(streetLink.linkid,
						                                   intersection,
						                                   ref crossStreetInfo,
						                                   reverseGeocodeCrossStreetDist,
						                                   reverseGeocodeHeading,
						                                   ref loc);

						// The native call reports the found feature through file and offset;
						// uint.MaxValue in either field is treated as no result and falls through
						// to null.
						if (crossStreetInfo.file < uint.MaxValue && crossStreetInfo.offset < uint.MaxValue)
						{
							Street tmpCrossStreet = GBMarshalHelper.QueryStreet(crossStreetInfo);
							return new CrossStreetPair(tmpCrossStreet, loc);
						}
					}
					return null;
				}
				finally
				{
					// The WithRepository object is disposed on every exit path, including the
					// early returns above and any exception.
					if (wr != null)
						((IDisposable)wr).Dispose();
				}
			}));
		}

		/// <summary>
		/// Searches outward from the reverse-geocoded link. The first FindPossibleCrossStreet call
		/// also fills junctions with nearby links sharing the street's name; each of those is then
		/// searched without further filling, and the candidate with the shortest along-street
		/// distance wins, so an 80 m candidate on the starting link loses to a 35 m one found from
		/// a junction. If the starting link yields nothing, the list is cleared and no junction is
		/// searched. location receives the winner's endpoint, or LatLon.Empty.
		/// </summary>
		private static Street GetClosestCrossStreet(LocalStreetLink reverseGeocodeStreetLink, LatLon intersection,
			double reverseGeocodeHeading, out LatLon location)
		{
			// This is all of our junctions
			List<LocalStreetLink> junctions = new List<LocalStreetLink>();

			LocalStreetLink winningCrossStreet = null;
			double distance;
			// Its starting value of 0 never blocks a candidate, because the first candidate is
			// taken whenever no winner exists yet.
			double bestPossibility = 0;
			LatLon bestPossibilityLocation = LatLon.Empty;

			LatLon crossStreetLoc = LatLon.Empty;
			LocalStreetLink possibility = FindPossibleCrossStreet(reverseGeocodeStreetLink, junctions,
																  intersection, reverseGeocodeHeading,
																  out distance, out crossStreetLoc);
			if (possibility != null)
			{
				winningCrossStreet = possibility;
				bestPossibility = distance;
				bestPossibilityLocation = crossStreetLoc;
			}

			// Check each other junction for the closest one available
			foreach (LocalStreetLink streetlink in junctions)
			{
				possibility = FindPossibleCrossStreet(streetlink, null, intersection, reverseGeocodeHeading,
																out distance, out crossStreetLoc);
				if (possibility != null)
				{
					// The comparison is strict, so on equal distances the earlier candidate, and
					// thus the starting link, keeps the win.
					if (winningCrossStreet == null || distance < bestPossibility)
					{
						winningCrossStreet = possibility;
						bestPossibility = distance;
						bestPossibilityLocation = crossStreetLoc;
					}
				}
			}

			location = bestPossibilityLocation;

			if (winningCrossStreet == null)
				return null;

			return winningCrossStreet.Street;
		}

		/// <summary>
		/// Finds the segment of streetlink nearest the intersection, compares its heading with the
		/// travel heading to decide which ends to test, and asks IsValidCrossStreet for a
		/// differently named street at each tested end. An end's distance is the length along the
		/// polyline between it and the intersection, in meters. Returns the closer end's cross
		/// street with the out values filled; with none found it returns null, zero and
		/// LatLon.Empty and clears junctionListToFill.
		/// </summary>
		private static LocalStreetLink FindPossibleCrossStreet(LocalStreetLink streetlink, List<LocalStreetLink> junctionListToFill,
															 LatLon intersection, double reverseGeocodeHeading, out double actualDistance, out LatLon crossStreetIntersection)
		{
			// Index of the point on our polyline that intersects with us
			int pointIndex;
			// Only the index is used: pointIndex is the start of the nearest segment, which runs
			// from Points[pointIndex] to Points[pointIndex + 1]; the returned distance is
			// discarded.
			MathUtil.Distance(streetlink.Points, out pointIndex, intersection);

			// The heading of that portion of the line
			double crossStreetHeading = MathUtil.GetHeading(streetlink.Points[pointIndex], streetlink.Points[pointIndex + 1]);

			// The difference from us
			double crossStreetHeadingDifference = Math.Abs(MathUtil.HeadingDiff(reverseGeocodeHeading, crossStreetHeading));

			// Both ends are tested unless the heading filter below turns one off: a difference of
			// 10 tests only the last end, 170 only the first, 90 both. Points run from FirstPoint
			// to LastPoint, so travelling with the segment heads toward LastPoint.
			bool first = true;
			bool last = true;

			// If they go almost the same way, it's our street, and we don't want it
			if (crossStreetHeadingDifference < 30)
				first = false;
			// If they go the opposite way, we don't want to know
			else if (crossStreetHeadingDifference > 150)
				last = false;


			// Only do the test if the current point is the first or last point on the street.
			//
			// In those cases, check both ends, since the closest line segment
			// may not reflect the distance to the end point.
			if (pointIndex == 0 || pointIndex == streetlink.Points.Length - 2)
			{
				// Points.Length - 2 is the start index of the last segment; a two-point link meets
				// both conditions with index 0. The value read back is only compared with 0 on the
				// first segment and 1 on the last, and either case turns both ends back on,
				// overriding the heading filter.
				double potentialDist;
				MathUtil.QuickDistanceFromPointToLine(intersection, streetlink.Points[pointIndex],
													  streetlink.Points[pointIndex + 1], DistanceUnit.DEGREES,
													  out potentialDist);

				if (pointIndex == 0 && potentialDist < 0)
				{
					first = true;
					last = true;
				}
				else if (pointIndex == streetlink.Points.Length - 2 && potentialDist > 1)
				{
					first = true;
					last = true;
				}
			}

			// Set up our early outs
			LocalStreetLink firstPossibility = null;
			LocalStreetLink lastPossibility = null;
			LatLon firstLatLon = LatLon.Empty;
			LatLon lastLatLon = LatLon.Empty;
			double firstDist = 0;
			double lastDist = 0;

			// firstDist walks Points[0] through Points[pointIndex] and then to the intersection;
			// for points A, B, C and pointIndex 1 it measures A to B to the intersection.
			if (first)
			{
				firstPossibility = IsValidCrossStreet(streetlink.Names, streetlink.FirstPoint, junctionListToFill);
				firstLatLon = streetlink.FirstPoint;

				DistanceMeter dm = new DistanceMeter();
				for (int i = 0; i <= pointIndex; i++)
				{
					dm.Add(streetlink.Points[i]);
				}
				dm.Add(intersection);
				firstDist = dm.Distance(DistanceUnit.METERS);
			}
			// lastDist walks from the intersection through Points[pointIndex + 1] to the end; for
			// A, B, C and pointIndex 1 it measures the intersection to C.
			if (last)
			{
				lastPossibility = IsValidCrossStreet(streetlink.Names, streetlink.LastPoint, junctionListToFill);
				lastLatLon = streetlink.LastPoint;

				DistanceMeter dm = new DistanceMeter();
				dm.Add(intersection);
				for (int i = pointIndex + 1; i < streetlink.Points.Length; i++)
				{
					dm.Add(streetlink.Points[i]);
				}
				lastDist = dm.Distance(DistanceUnit.METERS);
			}
			// If they're the same one and we got to check them both, min is min
			if (firstPossibility != null && lastPossibility != null)
			{
				// Equal distances fall to the last end, since the test is strict.
				if (firstDist < lastDist)
				{
					actualDistance = firstDist;
					crossStreetIntersection = firstLatLon;
					return firstPossibility;
				}

				actualDistance = lastDist;
				crossStreetIntersection = lastLatLon;
				return lastPossibility;
			}
			// If there's one possibility, we win
			if (firstPossibility != null)
			{
				actualDistance = firstDist;
				crossStreetIntersection = firstLatLon;
				return firstPossibility;
			}
			if (lastPossibility != null)
			{
				actualDistance = lastDist;
				crossStreetIntersection = lastLatLon;
				return lastPossibility;
			}
			// If neither was possible, no go
			actualDistance = 0;
			crossStreetIntersection = LatLon.Empty;
			// Clearing here is what makes GetClosestCrossStreet skip its junction loop when the
			// starting link produced no candidate, and it drops junctions the end checks above may
			// have added.
			if (junctionListToFill != null)
				junctionListToFill.Clear();

			return null;
		}

		private static LocalStreetLink IsValidCrossStreet(string[] streetNames, LatLon point, List<LocalStreetLink> junctionListToFill)
		{
			// Create a bounding box around the point and inflate it by 40.0m
			BoundingBox bb = new BoundingBox();
			// Collects street links with either end within 40 m of point. Links sharing a name
			// with streetNames are taken as the same street and only appended to
			// junctionListToFill when it is given. A named link with no match counts as a cross
			// street only if one of its ends equals point; when several do, the last in query
			// order is returned. Returns null when none qualifies, even if junctions were added.
			bb.Add(point);
			// The degree inflation only bounds the query; the meter check on each link's ends
			// below decides which links are kept.
			bb.Inflate(MathUtil.ConvertUnits(40.0, DistanceUnit.METERS, DistanceUnit.DEGREES)); // by 40 meters

			// Query all streets in that bounding box
			StreetLink[] closeStreets = DataQuery.QueryLinks(bb);

			// now we will decide which of these points are cross streets
			LocalStreetLink bestCrossStreet = null;

			foreach (StreetLink crossStreet_yals in closeStreets)
			{
				// A link is dropped only when both ends are over 40 m away; ends at 55 m and 12 m
				// keep it.
				LatLon crossStreetFirstPoint = crossStreet_yals.FirstPoint;
				LatLon crossStreetLastPoint = crossStreet_yals.LastPoint;

				// skip streets where neither end is within the distance specified
				if (crossStreetFirstPoint.DistanceTo(point, DistanceUnit.METERS) > 40)
				{
					if (crossStreetLastPoint.DistanceTo(point, DistanceUnit.METERS) > 40)
					{
						continue;
					}
				}


				// If one of the street names match otherwise, count it as being on the street.
				bool match = false;
				foreach (string streetSearchingForStreetName in streetNames)
				{
					foreach (string currentCrossStreetName in crossStreet_yals.Names)
					{
						// Names match when either is a prefix of the other, so MAIN matches MAIN
						// ST and OAKWOOD matches OAK; an empty name is a prefix of every string.
						// The break leaves only the inner loop, but match stays true.
						if (streetSearchingForStreetName.IndexOf(currentCrossStreetName) == 0 ||
							currentCrossStreetName.IndexOf(streetSearchingForStreetName) == 0)
						{
							match = true;
							break;
						}
					}
				}
				if (match)
				{
					if (junctionListToFill != null)
					{
						// Matched links are never returned as the cross street; they only feed the
						// junction search.
						junctionListToFill.Add((LocalStreetLink)crossStreet_yals);
					}
				}
				else if (crossStreet_yals.Names.Length != 0) // Streets without names are never valid cross streets
				{
					// If the point is exactly on either the first or last one, that's
					// the cross street we want. Otherwise, we will stick to whatever
					// we had set before.
					if (crossStreet_yals.FirstPoint == point || crossStreet_yals.LastPoint == point)
					{
						// A link ending near but not at point is passed over, since ends are
						// compared with LatLon equality rather than a distance.
						bestCrossStreet = (LocalStreetLink)crossStreet_yals;
					}
				}
			}
			return bestCrossStreet;
		}

		#endregion

		#region GeoCode

		#region Public Static

		/// <summary>
		/// No cancel flag is passed, so GeoCodeOneLineWithOptions creates a fresh one that nothing
		/// else can set.
		/// </summary>
		public static GeocodeAddress[] GeoCode(OneLineGeoCodeArgs args)
		{
			return GeoCodeOneLineInternal(args, null);
		}

		/// <summary>
		/// The caller's cancel flag is shared by the internal and external delegates and checked
		/// between stages by GeocodeWithGeocoders.
		/// </summary>
		internal static GeocodeAddress[] GeoCodeOneLineInternal(OneLineGeoCodeArgs cachableGeoCodeArgs, GeocodeContext.CancelFlag cancelFlag)
		{
			return Instance.GeoCodeOneLineWithOptions(cachableGeoCodeArgs, cancelFlag);
		}

		public static GeocodeAddress[] GeoCode(StructuredGeoCodeArgs args)
		{
			return Instance.GeoCodeStructured(args);
		}

		public static GeocodeAddress[] GeoCode(ExtendedStructuredGeoCodeArgs args)
		{
			// Passes no extra matches, so the built match's cross_street is null.
			return Instance.GeoCodeExtended(args, null);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Drops entries with equal CollationKey through ArrayUtils.RemoveDuplicates, numbers the
		/// survivors, then sorts by Confidence descending with ResultIndex as tie breaker;
		/// Array.Sort is not stable, so the index keeps equal-confidence results in their incoming
		/// order. For confidences 0.5, 0.9, 0.5 the order becomes second, first, third. ResultIndex
		/// is written onto the address objects themselves.
		/// </summary>
		private GeocodeAddress[] RemoveDuplicatesAndSort(GeocodeAddress[] addresses, int maxResults)
		{
			GeocodeAddress[] trimmedResults = addresses;
			trimmedResults = ArrayUtils.RemoveDuplicates(trimmedResults, delegate(GeocodeAddress address)
			                                                             {
			                                                             	return address.CollationKey;
			                                                             });

			for (int i = 0; i < trimmedResults.Length; i++)
			{
				trimmedResults[i].ResultIndex = i;
			}

			Array.Sort(trimmedResults, delegate(GeocodeAddress a, GeocodeAddress b)
			                           {
			                           	int confidence = b.Confidence.CompareTo(a.Confidence);
			                           	if (confidence != 0)
			                           		return confidence;

			                           	return a.ResultIndex.CompareTo(b.ResultIndex);
			                           });


			// A maxResults of zero or less means no limit; otherwise the top entries are copied,
			// so maxResults 2 keeps the two highest ranked.
			if (maxResults > 0 && trimmedResults.Length > maxResults)
			{
				GeocodeAddress[] adds = new GeocodeAddress[maxResults];
				Array.Copy(trimmedResults, adds, maxResults);
				return adds;
			}

			return trimmedResults;
		}

		#endregion

		#region One Line

		/// <summary>
		/// Same as GeoCodeOneLineWithOptions with a fresh, unshared cancel flag.
		/// </summary>
		internal GeocodeAddress[] GeoCodeOneLine(OneLineGeoCodeArgs cachableGeoCodeArgs)
		{
			return GeoCodeOneLineWithOptions(cachableGeoCodeArgs, null);
		}

		/// <summary>
		/// Creates a cancel flag if none was given so both delegates poll one object. addressData
		/// is built before the internal delegate trims OneLineAddress, so it receives the address
		/// as passed in; the external delegate reads the args later and sees the trimmed text
		/// whenever the internal delegate got that far.
		/// </summary>
		internal GeocodeAddress[] GeoCodeOneLineWithOptions(OneLineGeoCodeArgs cachableGeoCodeArgs, GeocodeContext.CancelFlag cancelFlag)
		{
			if (cancelFlag == null)
				cancelFlag = new GeocodeContext().CreateCancelFlag();

			GeocodeWithMessageDelegate internalGeocode = CreateOneLineGeocoder(new GeocodeSearchCallback(GeoCoderIntDesktop.SearchDatabase),
			                                                                   cachableGeoCodeArgs, cancelFlag);

			GeocodeAddressesDelegate externalGeocode = delegate(out GeocodeAddress[] res)
			                                           {
			                                           	res = GeoCodeExternal(cachableGeoCodeArgs, cancelFlag);
			                                           };

			IAddressData addressData = new OneLineAddressData(cachableGeoCodeArgs.OneLineAddress,
			                                                  cachableGeoCodeArgs.Country);

			return GeocodeWithGeocoders(addressData, internalGeocode, externalGeocode, cachableGeoCodeArgs,
			                            cancelFlag);
		}

		/// <summary>
		/// The returned delegate checks the license, tries the raw text as coordinates, trims the
		/// address back into the args and enforces MAX_ADDRESS_LENGTH, then picks datasets and
		/// parser for the country and runs GeoCodeString unless cancelled. A cancelled request
		/// yields an empty array with an empty message. Exceptions from these steps propagate to
		/// GeocodeWithGeocoders.
		/// </summary>
		private GeocodeWithMessageDelegate CreateOneLineGeocoder(GeocodeSearchCallback searchCallback,
			OneLineGeoCodeArgs cachableGeoCodeArgs, GeocodeContext.CancelFlag cancelFlag)
		{
			GeocodeWithMessageDelegate internalGeocode =
				delegate(out GeocodeAddress[] res, out string msg)
					{
						SyraLorLicense.CheckCanGeocode();

						msg = string.Empty;
						// Coordinates short-circuit everything after: a parsed pair returns one
						// result without datasets, parser or length check.
						res = TryParseCoordinates(cachableGeoCodeArgs.OneLineAddress ?? string.Empty);
						if (res != null)
							return;

						// Writing the trimmed text back into the args means later steps, and the
						// external geocoder, see it too.
						cachableGeoCodeArgs.OneLineAddress = cachableGeoCodeArgs.OneLineAddress == null
						                                     	? string.Empty
						                                     	: cachableGeoCodeArgs.OneLineAddress.Trim();
						if (cachableGeoCodeArgs.OneLineAddress.Length > MAX_ADDRESS_LENGTH)
							throw new AddressIsTooLongException();

						int[] fileTypes;
						IGeoCoder parser;
						// Dataset selection throws CountryUnavailableException when the country
						// has no usable data; afterwards fileTypes holds the selected ids and
						// parser may be null.
						SetupForForwardGeocoder(cachableGeoCodeArgs.Country, out fileTypes, out parser);

						if (!cancelFlag.IsCancelled)
						{
							res = GeoCodeString(cachableGeoCodeArgs.OneLineAddress, cachableGeoCodeArgs.Country,
							                    cachableGeoCodeArgs.MaxResults, fileTypes, parser, searchCallback, cancelFlag);
							// The message is empty whenever results exist, and otherwise lists the
							// address and country for the failure log.
							msg = FormatGeocodeFailedMessage(res, cachableGeoCodeArgs.Country, cachableGeoCodeArgs.OneLineAddress);
							return;
						}

						res = new GeocodeAddress[0];
					};
			return internalGeocode;
		}

		/// <summary>
		/// Mile marker input is answered from MileMarkerLocator without native search,
		/// deduplication, maxResults or cancel check. Otherwise the callback comes from the parser
		/// when one exists, or from the USA-only default path, and GeoCodeWithCoder searches and
		/// ranks. Any exception inside the try, including NoGeoCoderException for a parserless
		/// country other than USA, leaves the empty array as the result.
		/// </summary>
		private GeocodeAddress[] GeoCodeString(string address, Country country, int maxResults, int[] fileTypes, IGeoCoder
		                                                                                                    	parser,
		                                 GeocodeSearchCallback searchCallback, GeocodeContext.CancelFlag cancelFlag)
		{
			// Check for a mile marker
			double mileMarker = -1;
			// If ParseMileMarker leaves mileMarker at -1 no marker was taken; either way the
			// returned text replaces address for everything below.
			address = MileMarkerLocator.ParseMileMarker(address, ref mileMarker);

			GeocodeAddress[] address_ret = new GeocodeAddress[0];

			if (mileMarker != -1)
			{
				List<MileMarkerLocator.MileMarkerEntry> mileMarkerResults
				    = MileMarkerLocator.FindMileMarkers(Repository.CurrentThreadRepository, country, address, mileMarker);
				return MileMarkerResults(mileMarkerResults, mileMarker);
			}

			if (!cancelFlag.IsCancelled)
			{
				try
				{
					GeocodeResultsCallback callback = null;
					if (parser == null)
					{
						callback = CreateDefaultParseCallback(address, fileTypes, country);
					}
					else
					{
						callback = CreateParserCallback(address, parser, fileTypes, country);
					}
					address_ret = GeoCodeWithCoder(address, maxResults, callback, searchCallback, cancelFlag);
				}
				catch (Exception)
				{
				}
			}
			return address_ret;
		}

		/// <summary>
		/// One MileMarkerAddress per entry, in the locator's order, each carrying the same parsed
		/// marker value.
		/// </summary>
		private GeocodeAddress[] MileMarkerResults(List<MileMarkerLocator.MileMarkerEntry> entries, double mileMarker)
		{
			MileMarkerAddress[] addresses = new MileMarkerAddress[entries.Count];
			for (int i = 0; i < entries.Count; i++)
			{
				addresses[i] = new MileMarkerAddress(entries[i], mileMarker);
			}
			return addresses;
		}

		/// <summary>
		/// The native geocoder builds structures through callback and searches through
		/// searchCallback; RemoveDuplicatesAndSort then dedupes, ranks and applies maxResults.
		/// </summary>
		internal GeocodeAddress[] GeoCodeWithCoder(string address, int maxResults, GeocodeResultsCallback callback,
			GeocodeSearchCallback searchCallback, GeocodeContext.CancelFlag cancelFlag)
		{
			GeocodeAddress[] results = RemoveDuplicatesAndSort(m_nativeGeocoder.GeoCode(callback, searchCallback, cancelFlag), maxResults);
			return results;
		}

		#endregion

		#region External

		/// <summary>
		/// Asks the registry for the country's external geocoder; with none, on an empty result, or
		/// when cancelled after the call, returns an empty array. Results are cut by LimitResults
		/// in their returned order, without deduplication or ranking.
		/// </summary>
		private GeocodeAddress[] GeoCodeExternal(OneLineGeoCodeArgs cachableGeoCodeArgs, GeocodeContext.CancelFlag cancelFlag)
		{
			IExternalGeocoder externalGeocoder = m_geocoderRegistry.GetCountryGeocoder(cachableGeoCodeArgs.Country);
			if (externalGeocoder != null)
			{
				GeocodeAddress[] addresses = externalGeocoder.Geocode(cachableGeoCodeArgs.OneLineAddress, cachableGeoCodeArgs.Country);
				if (addresses.Length > 0 && !cancelFlag.IsCancelled)
					return LimitResults(addresses, cachableGeoCodeArgs);
			}
			return new GeocodeAddress[0];
		}

		/// <summary>
		/// Structured counterpart: passes the separate fields and has no cancel check.
		/// </summary>
		private GeocodeAddress[] GeoCodeExternal(StructuredGeoCodeArgs cachableGeoCodeArgs)
		{
			IExternalGeocoder externalGeocoder = m_geocoderRegistry.GetCountryGeocoder(cachableGeoCodeArgs.Country);
			if (externalGeocoder != null)
			{
				GeocodeAddress[] addresses = externalGeocoder.Geocode(cachableGeoCodeArgs.Address, cachableGeoCodeArgs.City,
				                                                      cachableGeoCodeArgs.Region, cachableGeoCodeArgs.PostalCode,
				                                                      cachableGeoCodeArgs.Country);
				if (addresses.Length > 0)
					return LimitResults(addresses, cachableGeoCodeArgs);
			}
			return new GeocodeAddress[0];
		}

		/// <summary>
		/// Keeps the first MaxResults entries in their given order, with zero or less meaning all;
		/// for 10 addresses and MaxResults 3 the first three remain. A new array is returned in
		/// every case.
		/// </summary>
		private GeocodeAddress[] LimitResults(GeocodeAddress[] addresses, GeoCodeArgs geoCodeArgs)
		{
			int count = addresses.Length;
			if (geoCodeArgs.MaxResults > 0 && addresses.Length > geoCodeArgs.MaxResults)
				count = geoCodeArgs.MaxResults;

			GeocodeAddress[] limited = new GeocodeAddress[count];
			Array.Copy(addresses, limited, count);
			return limited;
		}

		#endregion

		#region Coordinates

		/// <summary>
		/// Returns one result when the text is an in-range latitude/longitude pair, or null so
		/// callers go on to address parsing. Under a comma decimal separator the text is split on
		/// spaces and parsed in that culture, so 12,5 3,25 reads as 12.5 and 3.25. Otherwise the
		/// split is on commas and spaces, still in the current culture. Text giving one part from
		/// the first split, such as 47.6,-122.3 under a comma culture, is split again on commas and
		/// spaces and parsed invariantly. Main St gives two parts that fail to parse.
		/// </summary>
		internal GeocodeAddress[] TryParseCoordinates(string address)
		{
			GeocodeAddress[] result = null;
			string[] parts;
			if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
				parts = SplitAddress(address, " ");
			else
				parts = SplitAddress(address, ", ");

			double latitude = 0;
			double longitude = 0;
			bool parsed = false;

			if (parts.Length == 2)
			{
				parsed = double.TryParse(parts[0], NumberStyles.Float, CultureInfo.CurrentCulture, out latitude) &&
				         double.TryParse(parts[1], NumberStyles.Float, CultureInfo.CurrentCulture, out longitude);
			}

			if (parts.Length == 1)
			{
				parts = SplitAddress(address, ", ");
				if (parts.Length == 2)
				{
					parsed = double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) &&
					         double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);
				}
			}

			// Unparsed or out-of-range values fall through to null; bounds are inclusive, so 90
			// and -180 are accepted.
			if (parsed && latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180)
			{
				Address reversed = GBMarshalHelper.ReverseGeocode(latitude, longitude);
				result = new GeocodeAddress[1];
				// With no address at the point, the single result has empty text, Number -1 and
				// Country.Unknown but keeps the parsed location.
				if (reversed == null)
				{
					result[0] = new UnknownGeocodeAddress(string.Empty, string.Empty, string.Empty, string.Empty);
					result[0].Number = -1;
					result[0].Location = new LatLon(latitude, longitude);
					result[0].Country = Country.Unknown;
				}
				else
				{
					// Only the first street name is kept, and the location is the parsed point,
					// not one taken from the reverse-geocoded address.
					result[0] = new UnknownGeocodeAddress(reversed.Names.Length == 0 ? string.Empty : reversed.Names[0],
					                                      reversed.City, reversed.Region, reversed.PostalCode);
					result[0].Number = reversed.Number;
					result[0].Location = new LatLon(latitude, longitude);
					result[0].Country = reversed.Country;
				}
			}
			return result;
		}

		/// <summary>
		/// Each character of separators splits separately and empty pieces are dropped, so ", "
		/// splits on every comma and every space and runs of them collapse. A null address would
		/// throw a NullReferenceException, which is why callers substitute string.Empty.
		/// </summary>
		private static string[] SplitAddress(string address, string separators)
		{
			return address.Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		}

		#endregion

		#region Structuring

		/// <summary>
		/// Only USA gets a default parse; for any other country the exception is thrown when the
		/// callback is built, not when it runs. The callback prepares structures with the native
		/// geocoder, sets file_no to -1 on each, then fills postal codes and resolves state names
		/// using the first dataset id.
		/// </summary>
		private GeocodeResultsCallback CreateDefaultParseCallback(string address, int[] fileTypes, Country country)
		{
			if (country == Country.USA)
			{
				return new GeocodeResultsCallback(delegate(out gb_geocode_addr[] structuredGetGeoCodeArray,
				                                           out StreetAddressMatch[] outSamArray,
				                                           out IGeoCoder native,
				                                           out int[] fileTypes2,
				                                           out Country country2)
				                                  {
				                                  	native = null;
				                                  	country2 = country;
				                                  	fileTypes2 = fileTypes;
				                                  	structuredGetGeoCodeArray = m_nativeGeocoder.Prepare(address, out outSamArray, country, false, fileTypes);

				                                  	// set file number
				                                  	for (int i = 0; i < structuredGetGeoCodeArray.Length; i++)
				                                  	{
				                                  		structuredGetGeoCodeArray[i].file_no = -1;
				                                  	}

				                                  	FixPostalCodes(outSamArray, structuredGetGeoCodeArray);
				                                  	ResolveStateNames(fileTypes2, structuredGetGeoCodeArray, outSamArray);
				                                  });
			}

			throw new NoGeoCoderException(string.Format("Cannot geocode an address with country {0} - no address parser", country));
		}

		/// <summary>
		/// Both arrays start null and ParseAddress fills them; postal codes and state names are
		/// then fixed the same way as on the default path.
		/// </summary>
		private GeocodeResultsCallback CreateParserCallback(string address, IGeoCoder parser, int[] fileTypes, Country country)
		{
			return new GeocodeResultsCallback(delegate(out gb_geocode_addr[] structuredGetGeoCodeArray,
			                                           out StreetAddressMatch[] outSamArray,
			                                           out IGeoCoder native,
			                                           out int[] fileTypes2,
			                                           out Country country2)
			                                  {
			                                  	native = parser;
			                                  	fileTypes2 = fileTypes;
			                                  	country2 = country;
			                                  	structuredGetGeoCodeArray = null;
			                                  	outSamArray = null;
			                                  	ParseAddress(address, country, parser, ref structuredGetGeoCodeArray, ref outSamArray);
			                                  	FixPostalCodes(outSamArray, structuredGetGeoCodeArray);
			                                  	ResolveStateNames(fileTypes2, structuredGetGeoCodeArray, outSamArray);
			                                  });
		}

		/// <summary>
		/// Fills any null slot in outSamArray with an empty StreetAddressMatch so later loops can
		/// read fields without null checks; the parser must return a non-null outSamArray.
		/// </summary>
		internal static void ParseWithCoder(IGeoCoder parser, string address, ref gb_geocode_addr[] structuredGetGeoCodeArray,
			ref StreetAddressMatch[] outSamArray)
		{
			parser.Parse(address, ref structuredGetGeoCodeArray, ref outSamArray);
			for (int i = 0; i < outSamArray.Length; i++)
			{
				if (outSamArray[i] == null)
					outSamArray[i] = new StreetAddressMatch();
			}
		}

		/// <summary>
		/// Order matters: the plain parse supplies the result when the text has no intersection
		/// separator, SplitIntersection replaces both arrays when it does, and AddRegionOnlyMatches
		/// then compares matches against the full input text.
		/// </summary>
		private void ParseAddress(string address, Country country, IGeoCoder parser,
			ref gb_geocode_addr[] structuredGetGeoCodeArray, ref StreetAddressMatch[] outSamArray)
		{
			ParseWithCoder(parser, address, ref structuredGetGeoCodeArray, ref outSamArray);
			SplitIntersection(address, country, parser, ref structuredGetGeoCodeArray, ref outSamArray);
			AddRegionOnlyMatches(address, ref structuredGetGeoCodeArray, ref outSamArray);
		}

		/// <summary>
		/// Leaves both arrays untouched when the normalized text has no separator. Otherwise the
		/// part after the separator is re-parsed as the street, the part before is split into
		/// street matches, and each named match gets those as cross streets, with
		/// AddBackupCrossMatches appending further entries after it. Both arrays are rebuilt from
		/// lists that grow in step, so index i still pairs a match with its native structure.
		/// </summary>
		private void SplitIntersection(string address, Country country, IGeoCoder parser,
			ref gb_geocode_addr[] structuredGetGeoCodeArray, ref StreetAddressMatch[] outSamArray)
		{
			// Each separator needs a space on both sides, so it matches only as a whole word in
			// the normalized text; the count of 2 splits at most once, keeping any later separator
			// inside the second part.
			string[] streets = StringUtil.Normalize(address).Split(m_intersectionSeparators, 2, StringSplitOptions.RemoveEmptyEntries);
			if (streets.Length == 2)
			{
				List<StreetAddressMatch> outSamList = new List<StreetAddressMatch>();
				List<gb_geocode_addr> structuredGetGeoCodeList = new List<gb_geocode_addr>();

				string crossStreet = streets[0];
				address = streets[1];
				// This re-parse discards the full-text parse from ParseAddress, or the empty
				// arrays passed in by the structured path.
				ParseWithCoder(parser, address, ref structuredGetGeoCodeArray, ref outSamArray);

				StreetParseResult crossStreetResult = m_nativeGeocoder.SplitStreetName(crossStreet, true, false, country);

				for (int i = 0; i < outSamArray.Length; i++)
				{
					// A lone street name may have been parsed as a city
					if (string.IsNullOrEmpty(outSamArray[i].name) && !string.IsNullOrEmpty(outSamArray[i].city))
					{
						// Both sides of the pair are updated: the match name copies the city, and
						// the native street string is rebuilt from the native city string.
						outSamArray[i].name = outSamArray[i].city;
						structuredGetGeoCodeArray[i].street =
							StringUtil.ToNativeUtf8(StringUtil.ResolveSyraLorString(structuredGetGeoCodeArray[i].city));
					}

					// Adding before AddBackupCrossMatches places any backups right after the match
					// they came from.
					outSamList.Add(outSamArray[i]);
					structuredGetGeoCodeList.Add(structuredGetGeoCodeArray[i]);

					if (!string.IsNullOrEmpty(outSamArray[i].name))
					{
						outSamArray[i].cross_street = crossStreetResult.StreetAddressMatches;
						m_nativeGeocoder.AddBackupCrossMatches(outSamArray[i], country, outSamList, structuredGetGeoCodeList);
					}
				}

				outSamArray = outSamList.ToArray();
				structuredGetGeoCodeArray = structuredGetGeoCodeList.ToArray();
			}
		}

		internal void ResolveStateNames(int[] fileTypes, gb_geocode_addr[] structuredGetGeoCodeArray,
			StreetAddressMatch[] outSamArray)
		{
			// Only structures with a non-zero state pointer change. The region is shortened, and a
			// two-letter result is stored in state_short. If the first dataset's file structure
			// flags full state names or region counts, state and the match region become the
			// lengthened name after the old state string is freed; otherwise both take the
			// shortened value. Conversion failures are swallowed and keep the region text as it
			// was. fileTypes[0] comes from GetDatasetIdsForRegion, which puts a real dataset id
			// first.
			CountryFileStructure countryStructure = SyraLorNativeMethods.GetFileType(fileTypes[0]);
			for (int i = 0; i < structuredGetGeoCodeArray.Length; i++)
			{
				if (structuredGetGeoCodeArray[i].state != IntPtr.Zero)
				{
					if (outSamArray[i].region == null)
					{
						outSamArray[i].region = string.Empty;
					}
					string state = outSamArray[i].region;

					try
					{
						state = GeoCoderInt.ShortenState(outSamArray[i].region, (Country)structuredGetGeoCodeArray[i].country);
					}
					catch
					{
						// should never happen, the state name should be valid since it comes from inside syralor
					}
					// length is two means it is a short code
					if (state.Length == 2)
					{
						structuredGetGeoCodeArray[i].state_short = NativeMemory.AllocAnsiString(state);
					}

					// countries with region counts store full names
					if ((countryStructure & CountryFileStructure.FullStateNames) != 0 ||
						(countryStructure & CountryFileStructure.HasRegionCount) != 0)
					{
						string longState = outSamArray[i].region;

						try
						{
							longState = GeoCoderInt.LengthenState(outSamArray[i].region, (Country)structuredGetGeoCodeArray[i].country);
						}
						catch
						{
							// should never happen, the state name should be valid since it comes from inside syralor
						}

						NativeMemory.FreeGlobal(structuredGetGeoCodeArray[i].state);

						structuredGetGeoCodeArray[i].state = NativeMemory.AllocAnsiString(longState);
						outSamArray[i].region = longState;
					}
						// Otherwise, they are still short names
					else
					{
						structuredGetGeoCodeArray[i].state = NativeMemory.AllocAnsiString(state);
						outSamArray[i].region = state;
					}
				}
			}
		}

		/// <summary>
		/// Copies a non-empty parsed postcode, upper-cased, into the native structure only when
		/// that structure has none; an existing post_code pointer is left alone. The loop stops at
		/// the shorter array.
		/// </summary>
		private void FixPostalCodes(StreetAddressMatch[] outSamArray, gb_geocode_addr[] structuredGetGeoCodeArray)
		{
			for (int i = 0; i < structuredGetGeoCodeArray.Length && i < outSamArray.Length; i++)
			{
				if (outSamArray[i].postcode != null && outSamArray[i].postcode != string.Empty)
				{
					// Only fill in the postal code when the structure is missing one
					if (structuredGetGeoCodeArray[i].post_code == IntPtr.Zero)
						structuredGetGeoCodeArray[i].post_code = NativeMemory.AllocAnsiString(outSamArray[i].postcode.ToUpper());
				}
			}
		}

		/// <summary>
		/// When a match has a city but no region and that city equals the whole input after
		/// trimming commas and spaces at both ends and normalizing, a copy is added right after it
		/// with the text moved to region and a native structure holding only state, country and
		/// file_no. For input Texas, the trailing comma is removed before comparing. Both arrays
		/// are replaced only when something was added.
		/// </summary>
		private void AddRegionOnlyMatches(string address, ref gb_geocode_addr[] structuredGetGeoCodeArray,
			ref StreetAddressMatch[] outSamArray)
		{
			List<StreetAddressMatch> outSamList = new List<StreetAddressMatch>();
			List<gb_geocode_addr> structuredGetGeoCodeList = new List<gb_geocode_addr>();

			bool samsOutOfOrder = false;
			for (int i = 0; i < outSamArray.Length; i++)
			{
				StreetAddressMatch sam = outSamArray[i];
				gb_geocode_addr geocodeStruct = structuredGetGeoCodeArray[i];
				outSamList.Add(sam);
				structuredGetGeoCodeList.Add(geocodeStruct);
				if (string.IsNullOrEmpty(sam.region) &&
					!string.IsNullOrEmpty(sam.city))
				{
					string editedAddress = address.TrimEnd(',', ' ');
					// This by default is the first input the user created
					string inputtedCity = editedAddress.TrimStart(',', ' ');
					StringUtil.NormalizeInPlace(ref inputtedCity);

					// The whole input was taken as a city, so also try it as a region
					if (sam.city == inputtedCity)
					{
						StreetAddressMatch newSam = new StreetAddressMatch(sam);
						newSam.region = sam.city;
						newSam.city = string.Empty;

						gb_geocode_addr geocode;
						geocode = new gb_geocode_addr();
						// state_short stays zero here; ResolveStateNames, which runs after
						// ParseAddress on the parser path, may fill it.
						geocode.state = StringUtil.ToNativeUtf8(sam.city);
						geocode.country = geocodeStruct.country;
						geocode.state_short = IntPtr.Zero;
						geocode.file_no = geocodeStruct.file_no;

						outSamList.Add(newSam);
						structuredGetGeoCodeList.Add(geocode);
						samsOutOfOrder = true;
					}

				}
			}

			if (samsOutOfOrder)
			{
				outSamArray = outSamList.ToArray();
				structuredGetGeoCodeArray = structuredGetGeoCodeList.ToArray();
			}
		}

		#endregion

		#region Extended Structured

		/// <summary>
		/// Wraps the fields into args with default MaxResults and flags and sends them to Instance,
		/// not to this object.
		/// </summary>
		internal GeocodeAddress[] GeoCodeExtended(int number, string prefix, string streetTypeBefore, string name,
			string streetTypeAfter, string suffix, string city, string region, string postalCode, Country country)
		{
			return Instance.GeoCodeExtended(new ExtendedStructuredGeoCodeArgs
			                                	{
			                                		Number = number,
			                                		Prefix = prefix,
			                                		StreetTypeBefore = streetTypeBefore,
			                                		Name = name,
			                                		StreetTypeAfter = streetTypeAfter,
			                                		Suffix = suffix,
			                                		City = city,
			                                		Region = region,
			                                		PostalCode = postalCode,
			                                		Country = country
			                                	}, null);
		}

		/// <summary>
		/// Builds a single match straight from the fields, so no text parsing happens; extraSams
		/// become its cross streets. Only the internal geocoder runs, with no external fallback and
		/// no cancel flag. The license is checked when the call starts, while dataset selection
		/// inside the callback can throw CountryUnavailableException during the native search,
		/// which GeocodeWithGeocoders records and rethrows since no results exist.
		/// </summary>
		internal GeocodeAddress[] GeoCodeExtended(ExtendedStructuredGeoCodeArgs cachableGeoCodeArgs, StreetAddressMatch[] extraSams)
		{
			SyraLorLicense.CheckCanGeocode();

			GeocodeResultsCallback buildStructures =
				delegate(out gb_geocode_addr[] structuredGetGeoCodeArray, out StreetAddressMatch[] samArray,
				         out IGeoCoder native, out int[] fileTypes, out Country country)
					{
						country = cachableGeoCodeArgs.Country;
						native = null;
						// Uses every forward-geocoding dataset of the country, since no region
						// narrows the choice.
						fileTypes = GetDatasetIds(cachableGeoCodeArgs.Country);
						samArray = null;

						LocalRepository lr = ((LocalRepository) Repository.CurrentThreadRepository);
						native = lr.GetParser(cachableGeoCodeArgs.Country);

						samArray = new StreetAddressMatch[1];
						samArray[0] = new StreetAddressMatch();

						samArray[0].number = cachableGeoCodeArgs.Number;
						// Each null text field becomes empty before normalization; Number is
						// copied unchanged.
						samArray[0].prefix = StringUtil.Normalize((cachableGeoCodeArgs.Prefix ?? string.Empty));
						samArray[0].bf_type = StringUtil.Normalize((cachableGeoCodeArgs.StreetTypeBefore ?? string.Empty));
						samArray[0].name = StringUtil.Normalize((cachableGeoCodeArgs.Name ?? string.Empty));
						samArray[0].af_type = StringUtil.Normalize((cachableGeoCodeArgs.StreetTypeAfter ?? string.Empty));
						samArray[0].suffix = StringUtil.Normalize((cachableGeoCodeArgs.Suffix ?? string.Empty));
						samArray[0].cross_street = extraSams;
						samArray[0].city = StringUtil.Normalize((cachableGeoCodeArgs.City ?? string.Empty));
						samArray[0].region = StringUtil.Normalize((cachableGeoCodeArgs.Region ?? string.Empty));
						samArray[0].postcode = StringUtil.Normalize((cachableGeoCodeArgs.PostalCode ?? string.Empty));
						structuredGetGeoCodeArray = new[]
						                            	{m_nativeGeocoder.SamToGeocode(samArray[0])};

						for (int i = 0; i < structuredGetGeoCodeArray.Length; i++)
						{
							// The single native structure is forced to the requested country
							// before state names are resolved.
							structuredGetGeoCodeArray[i].country = (int) cachableGeoCodeArgs.Country;
						}

						ResolveStateNames(fileTypes, structuredGetGeoCodeArray, samArray);
					};

			GeocodeWithMessageDelegate mainGeocode =
				delegate(out GeocodeAddress[] res, out string msg)
					{
						res = RemoveDuplicatesAndSort(m_nativeGeocoder.GeoCode(buildStructures), cachableGeoCodeArgs.MaxResults);
						msg = FormatGeocodeFailedMessage(res, cachableGeoCodeArgs.Country,
						                                 cachableGeoCodeArgs.Number.ToString(),
						                                 cachableGeoCodeArgs.Prefix,
						                                 cachableGeoCodeArgs.StreetTypeBefore,
						                                 cachableGeoCodeArgs.Name,
						                                 cachableGeoCodeArgs.StreetTypeAfter,
						                                 cachableGeoCodeArgs.Suffix,
						                                 cachableGeoCodeArgs.City,
						                                 cachableGeoCodeArgs.Region,
						                                 cachableGeoCodeArgs.PostalCode);
					};

			// Null parts format as empty, so Number 12 with only Name Main set records the input
			// as 12, , , Main, , .
			string address = string.Format("{0}, {1}, {2}, {3}, {4}, {5}",
			                               cachableGeoCodeArgs.Number,
			                               cachableGeoCodeArgs.Prefix,
			                               cachableGeoCodeArgs.StreetTypeBefore,
			                               cachableGeoCodeArgs.Name,
			                               cachableGeoCodeArgs.StreetTypeAfter,
			                               cachableGeoCodeArgs.Suffix);

			IAddressData addressData = new StreetAddressData(address, cachableGeoCodeArgs.City, cachableGeoCodeArgs.PostalCode,
			                                                 cachableGeoCodeArgs.Region, cachableGeoCodeArgs.Country);

			return GeocodeWithGeocoders(addressData, mainGeocode, null, cachableGeoCodeArgs, null);
		}

		#endregion

		#region Full Structured

		/// <summary>
		/// The license is checked here, before any delegate runs, unlike the one-line path where
		/// the internal delegate checks it. StreetAddressData gets the fields as passed, before the
		/// internal delegate trims them.
		/// </summary>
		internal GeocodeAddress[] GeoCodeStructured(StructuredGeoCodeArgs cachableGeoCodeArgs)
		{
			SyraLorLicense.CheckCanGeocode();

			GeocodeWithMessageDelegate internalGeocode = CreateStructuredGeocoder(cachableGeoCodeArgs);

			GeocodeAddressesDelegate externalGeocode =
				delegate(out GeocodeAddress[] res)
					{
						res = GeoCodeExternal(cachableGeoCodeArgs);
					};

			return GeocodeWithGeocoders(new StreetAddressData(
										cachableGeoCodeArgs.Address,
										cachableGeoCodeArgs.City,
										cachableGeoCodeArgs.PostalCode,
										cachableGeoCodeArgs.Region,
										cachableGeoCodeArgs.Country),
									internalGeocode,
									externalGeocode,
									cachableGeoCodeArgs,
									null);
		}

		/// <summary>
		/// The delegate tries Address as coordinates, trims all four fields back into the args,
		/// limits Address length, chooses datasets that cover the region, and builds street
		/// matches: from an intersection split when a parser exists, else from SplitStreetName. The
		/// callback then stamps the same city, region and postal code on every match and searches.
		/// Failures inside the try are rethrown wrapped in an exception describing the request; the
		/// length check sits outside the try and is not wrapped.
		/// </summary>
		private GeocodeWithMessageDelegate CreateStructuredGeocoder(StructuredGeoCodeArgs cachableGeoCodeArgs)
		{
			GeocodeWithMessageDelegate internalGeocode =
				delegate(out GeocodeAddress[] res, out string msg)
					{
						res = null;
						msg = string.Empty;
						res = TryParseCoordinates(cachableGeoCodeArgs.Address ?? string.Empty);
						if (res != null)
							return;

						cachableGeoCodeArgs.Address = cachableGeoCodeArgs.Address == null ? string.Empty : cachableGeoCodeArgs.Address.Trim();
						cachableGeoCodeArgs.City = cachableGeoCodeArgs.City == null ? string.Empty : cachableGeoCodeArgs.City.Trim();
						cachableGeoCodeArgs.Region = cachableGeoCodeArgs.Region == null ? string.Empty : cachableGeoCodeArgs.Region.Trim();
						cachableGeoCodeArgs.PostalCode = cachableGeoCodeArgs.PostalCode == null ? string.Empty : cachableGeoCodeArgs.PostalCode.Trim();

						if (cachableGeoCodeArgs.Address.Length > MAX_ADDRESS_LENGTH)
							throw new AddressIsTooLongException();

						try
						{
							gb_geocode_addr[] structuredGetGeoCodeArray;
							StreetParseResult parseResult;
							StreetAddressMatch[] streetMatches = new StreetAddressMatch[0];
							int[] fileTypes;
							IGeoCoder parser;

							SetupForForwardGeocoder(cachableGeoCodeArgs.Country, cachableGeoCodeArgs.Region, out fileTypes, out parser);

							if (parser != null)
							{
								// Starting from empty arrays, SplitIntersection fills
								// streetMatches only when Address contains an intersection
								// separator; otherwise it stays empty and the fallback below runs.
								structuredGetGeoCodeArray = new gb_geocode_addr[0];
								SplitIntersection(cachableGeoCodeArgs.Address, cachableGeoCodeArgs.Country, parser,
								                  ref structuredGetGeoCodeArray, ref streetMatches);
							}

							if (streetMatches.Length == 0)
							{
								parseResult = m_nativeGeocoder.SplitStreetName(StringUtil.Normalize(cachableGeoCodeArgs.Address), false, true,
								                                               cachableGeoCodeArgs.Country);
								streetMatches = parseResult.StreetAddressMatches;
							}

							GeocodeResultsCallback buildStructures =
								delegate(out gb_geocode_addr[] geocodeArray, out StreetAddressMatch[] samArray,
								         out IGeoCoder native, out int[] fileTypes2, out Country country)
									{
										// The delegate changes and returns the same objects, so
										// the entries of streetMatches are updated in place and
										// any parsed city, region or postal code is replaced by
										// the args values.
										samArray = Array.ConvertAll<StreetAddressMatch, StreetAddressMatch>(streetMatches,
											delegate(StreetAddressMatch sam)
												{
													sam.city = StringUtil.Normalize(cachableGeoCodeArgs.City);
													sam.region = StringUtil.Normalize(cachableGeoCodeArgs.Region);
													sam.postcode = StringUtil.Normalize(cachableGeoCodeArgs.PostalCode);
													return sam;
												});

										geocodeArray = Array.ConvertAll<StreetAddressMatch, gb_geocode_addr>(samArray,
											GeoCoderIntDesktop.SamToGeocode);

										ResolveStateNames(fileTypes, geocodeArray, samArray);

										native = parser;
										fileTypes2 = fileTypes;
										country = cachableGeoCodeArgs.Country;
									};

							// A fresh cancel flag is used, so this search cannot be cancelled from
							// outside.
							res = GeoCodeWithCoder("<set by the query>", cachableGeoCodeArgs.MaxResults, buildStructures,
							                       new GeocodeSearchCallback(GeoCoderIntDesktop.SearchDatabase),
							                       new GeocodeContext().CreateCancelFlag());

							msg = FormatGeocodeFailedMessage(res, cachableGeoCodeArgs.Country,
							                                 cachableGeoCodeArgs.Address,
							                                 cachableGeoCodeArgs.City,
							                                 cachableGeoCodeArgs.Region,
							                                 cachableGeoCodeArgs.PostalCode);
						}
						catch (Exception e)
						{
							// The caught exception is kept as the inner exception;
							// GeocodeWithGeocoders logs the wrapper and rethrows it only if the
							// external geocoder also finds nothing.
							string message = FormatGeocodeExceptionMessage(cachableGeoCodeArgs.Address, cachableGeoCodeArgs.City,
							                                               cachableGeoCodeArgs.Region, cachableGeoCodeArgs.PostalCode,
							                                               cachableGeoCodeArgs.Country, cachableGeoCodeArgs.MaxResults);
							throw new Exception(message, e);
						}
					};
			return internalGeocode;
		}

		#endregion

		#region Repositories

		internal int[] GetDatasetIds(Country country)
		{
			return GetDatasetIdsForRegion(country, string.Empty);
		}

		/// <summary>
		/// Throws when the country has no data. Forward-geocoding datasets are kept if no region is
		/// given, if they list no regions, or if they list the region or its lengthened form; the
		/// rest go to a fallback list used only when nothing matched. Dataset 3 with no region list
		/// and dataset 5 listing other regions give 3; dataset 5 alone gives 5. With no
		/// forward-geocoding dataset at all it throws.
		/// </summary>
		internal int[] GetDatasetIdsForRegion(Country country, string state)
		{
			if (!Repository.CurrentThreadRepository.HasCountry(country))
				throw new CountryUnavailableException(string.Format("Data is not installed for {0}", country));


			List<int> repositories = new List<int>();
			List<int> postRepositories = new List<int>();

			List<SimpleRepository> repos = ((LocalRepository) Repository.CurrentThreadRepository).GetRepositoriesForCountry(country);
			foreach (SimpleRepository currentRepository in repos)
			{
				if (currentRepository.Supports(FeatureSupport.SupportForwardGeocoding))
				{
					if (state == string.Empty)
					{
						repositories.Add((int) currentRepository.Id);
					}
					else
					{
						List<string> r = currentRepository.GetCountryRegions(country);
						if (r.Count == 0 || r.Contains(state) || r.Contains(GeoCoderInt.LengthenState(state, country)))
						{
							repositories.Add((int) currentRepository.Id);
						}
						else
						{
							postRepositories.Add((int) currentRepository.Id);
						}
					}
				}
			}

			if (repositories.Count == 0 && postRepositories.Count > 0)
			{
				repositories = postRepositories;
			}

			if (repositories.Count == 0)
				throw new CountryUnavailableException(
					string.Format("None of the installed datasets support geocoding for {0}", country));

			// -1 is appended after all ids, so index 0 still holds a real dataset id.
			repositories.Add(-1);

			return repositories.ToArray();
		}

		private void SetupForForwardGeocoder(Country country, out int[] fileTypes,
		                                     out IGeoCoder parser)
		{
			SetupForForwardGeocoder(country, string.Empty, out fileTypes, out parser);
		}

		private void SetupForForwardGeocoder(Country country, string region, out int[] fileTypes,
		                                     out IGeoCoder parser)
		{
			// Get proper stateset, defaulting to the active repository
			fileTypes = GetDatasetIdsForRegion(country, region);

			// parser may be null when the repository has none for the country, and callers branch
			// on that. The cast requires the current repository to be a LocalRepository.
			LocalRepository lr = ((LocalRepository) Repository.CurrentThreadRepository);
			parser = lr.GetParser(country);
		}

		#endregion

		#region Geocoding

		private string FormatGeocodeExceptionMessage(string address, Country country, int maxResults)
		{
			return FormatGeocodeExceptionMessage(address, null, null, null, country, maxResults);
		}

		private string FormatGeocodeExceptionMessage(string address, string city, string region, string postalCode,
			Country country, int maxResults)
		{
			// A null city, region or postal code omits its line, while an empty string still
			// prints the label.
			string newLine = Environment.NewLine;
			return "Exception occured while trying to obtain geocode for address with the following details:" + newLine
			       + "Address: " + address + newLine
			       + (city != null ? "City: " + city + newLine : string.Empty)
			       + (region != null ? "Region: " + region + newLine : string.Empty)
			       + (postalCode != null ? "Postal Code: " + postalCode + newLine : string.Empty)
			       + "Country: " + Enum.GetName(typeof(Country), country) + newLine
			       + "Max results requested: " + maxResults + newLine
			       + "Exception details follow: ";
		}

		/// <summary>
		/// Returns empty when there are results; otherwise each term in angle brackets followed by
		/// the country text, as in Failed Geocode: &lt;1 Main St&gt; and then the country. A null
		/// term prints as &lt;&gt;.
		/// </summary>
		private string FormatGeocodeFailedMessage(GeocodeAddress[] addresses, Country country, params string[] searchTerms)
		{
			if (ArrayUtils.IsNullOrEmpty(addresses))
			{
				StringBuilder failedMessage = new StringBuilder();
				failedMessage.Append("Failed Geocode: ");
				foreach (string term in searchTerms)
				{
					failedMessage.AppendFormat("<{0}> ", term);
				}
				failedMessage.Append(CountryToString.ToString(country));

				return failedMessage.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Runs the internal delegate when enabled and not cancelled, recording and logging any
		/// exception. If still not cancelled and nothing was found, logs the failure message when
		/// the internal delegate was enabled, then tries the external delegate when one is given
		/// and enabled. The recorded exception is rethrown only when neither produced addresses.
		/// Every returned address gets addressData as RawAddress. A request cancelled before the
		/// internal step returns an empty array.
		/// </summary>
		private GeocodeAddress[] GeocodeWithGeocoders(IAddressData addressData, GeocodeWithMessageDelegate primaryGeocoder,
			GeocodeAddressesDelegate externalGeocoder, GeoCodeArgs geoCodeArgs, GeocodeContext.CancelFlag cancelFlag)
		{
			GeocodeAddress[] addresses = new GeocodeAddress[0];
			string failedMessage = string.Empty;
			Exception lastException = null;

			if (cancelFlag == null || !cancelFlag.IsCancelled)
			{
				if (geoCodeArgs.UseInternalGeocoder)
				{
					try
					{
						primaryGeocoder(out addresses, out failedMessage);
					}
					catch (Exception e)
					{
						lastException = e;
						Log.LogException(e);
					}
				}
			}

			if (cancelFlag == null || !cancelFlag.IsCancelled)
			{
				if (ArrayUtils.IsNullOrEmpty(addresses))
				{
					if (geoCodeArgs.UseInternalGeocoder)
					{
						// Logs whatever message the internal delegate left, before any external
						// attempt.
						GeoStreamSettings.FailedGeoCodeLogger.Error(failedMessage);
					}

					// if none found yet, check our external source
					if (externalGeocoder != null && geoCodeArgs.UseExternalGeocoder)
					{
						externalGeocoder(out addresses);
					}
				}
			}

			if (lastException != null && ArrayUtils.IsNullOrEmpty(addresses))
				throw lastException;

			foreach (GeocodeAddress address in addresses)
				address.RawAddress = addressData;

			return addresses;
		}

		/// <summary>
		/// External result only, with no failure message.
		/// </summary>
		private delegate void GeocodeAddressesDelegate(out GeocodeAddress[] addresses);

		/// <summary>
		/// Internal result plus a message for the failed-geocode log.
		/// </summary>
		private delegate void GeocodeWithMessageDelegate(out GeocodeAddress[] addresses, out string failedMessage);

		#endregion

		#endregion
	}
}
