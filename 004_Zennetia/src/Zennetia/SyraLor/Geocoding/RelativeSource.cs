/*
 * Recognizes queries of the form "<what> <connector> <where>", such as "cafe near the station",
 * and answers them with a relative point-of-interest search operation. IsApplicableToSearch splits
 * the query with TryParseRelativeQuery and then leaves it to the subclass's IsValidOuterQuery to
 * accept or reject the part before the connector. The static table maps each connector phrase to
 * Near or In.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Support;

#endregion

namespace Zennetia.SyraLor.Geocoding
{
	public abstract class RelativeSource : LocationSearchSource
	{
		public enum RelativeQueryType
		{
			Near,
			In
		}

		/// <summary>
		/// Keys are padded with spaces so a connector only matches as a whole word inside the
		/// trimmed query, never at its start or end.
		/// </summary>
		private static readonly Dictionary<string, RelativeQueryType> RelativeStringToEnum;

		static RelativeSource()
		{
			RelativeStringToEnum = new Dictionary<string, RelativeQueryType>();

			RelativeStringToEnum.Add(" near ", RelativeQueryType.Near);
			RelativeStringToEnum.Add(" close to ", RelativeQueryType.Near);
			RelativeStringToEnum.Add(" around ", RelativeQueryType.Near);
			RelativeStringToEnum.Add(" on ", RelativeQueryType.Near);

			RelativeStringToEnum.Add(" in ", RelativeQueryType.In);
		}

		protected RelativeSource()
		{
		}

		// Create a LocationSearchOperation and get it to do the search
		public override LocationSearchOperation CreateSearchOperation(LocationSearchArgs args) {
			return new PoiRelativeSearchOperation(args);
		}

		// To Check if the input can be parsed to a relativeQuery
		public sealed override bool IsApplicableToSearch(LocationSearchArgs args) {
			string outerQuery;
			string relativeQueryString;
			RelativeQueryType relativeType;

			return TryParseRelativeQuery(args.Query, out outerQuery, out relativeQueryString, out relativeType) &&
				   IsValidOuterQuery(outerQuery, relativeType, args);
		}

		public override LocationSearch.ResultType HandledResultTypes {
			get {
				return LocationSearch.ResultType.RelativePointOfInterest;
			}
		}

		public abstract bool IsValidOuterQuery(string outerQuery, RelativeQueryType relativeType, LocationSearchArgs args);


		internal static bool TryParseRelativeQuery(string query, 
													 out string outerQuery, 
													 out string relativeQueryString,
													 out RelativeQueryType relativeType) {
			query = query.Trim();
			
			string relativeKey = String.Empty;
			int bestSplit = -1;

			// The earliest connector in the query wins: for "cafe near park in town", " near " is
			// at 4 and " in " at 14, so outer is "cafe", relative is "park in town" and the type
			// is Near.
			foreach (string trigger in RelativeStringToEnum.Keys) {
				int trial = query.ToLower().IndexOf(trigger);

				if (trial > 0) {
					if (trial < bestSplit || bestSplit < 0) {
						bestSplit = trial;
						relativeKey = trigger;
					}
				}
			}

			if (bestSplit > 0) {
				// Only the outer part is lowercased; the relative part keeps its original case.
				outerQuery = query.Substring(0, bestSplit).ToLower().Trim();

				relativeQueryString = query.Substring(bestSplit + relativeKey.Length).Trim();
				relativeType = RelativeStringToEnum[relativeKey];

				if (relativeQueryString.Length > 0) {
					return true;
				}
			}

			// On failure the out values are the trimmed query, an empty relative part and Near.
			outerQuery = query;
			relativeQueryString = String.Empty;
			relativeType = RelativeQueryType.Near;

			return false;
		}

		public override int PriorityForSearch(LocationSearchArgs args) {
			return 70;
		}


		public override LocationSearch.ResultType GetIgnoredTypesForApplicableSearches(LocationSearchArgs args) {
			return (LocationSearch.ResultType)0x0FFFFBBF;
		}
	}
}
