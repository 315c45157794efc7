/*
 * Holds the SingleStyle entries for one tag set, with flags for which element kinds (way, node,
 * tile) have entries, plus draw-order and style-id constants.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanraVia.Cyterix
{
	public class Style
	{
		private List<SingleStyle> _styles;

		/// <summary>
		/// Draw-order bands run from 0 for tiles up to 1000000 for selection; each map layer adds
		/// 100.
		/// </summary>
		public const int DRAWORDER_SELECTED = 1000000;
		public const int DRAWORDER_SHIELDS = 35000;
		public const int DRAWORDER_LABELS = 30000;
		public const int DRAWORDER_POIS = 20000;
		public const int DRAWORDER_LINES = 10000;
		public const int DRAWORDER_AREAS = 1000;
		public const int DRAWORDER_TILES = 0;
		public const int DRAWORDER_LAYER_OFFSET = 100;


		public StyleTags Tags { get; set; }
		public bool Unknown { get; set; }

      public const int STYLEID_SIMPLIFIED_FIRST = 10000000;
      public const int STYLEID_UNKNOWN = 100000;
      public const int STYLEID_BOUNDINGBOX = 100001;
      public const int STYLEID_SELECTED = 100002;

		public bool HasWayStyles { get; set; }
		public bool HasNodeStyles { get; set; }
		public bool HasTileStyles { get; set; }

		public bool HasAreas
		{
			get
			{
				var area = Styles?.FirstOrDefault(s => s.IsArea);
				return area != null;
			}
		}

		public bool HasLineText
		{
			get
			{
				var linetext = Styles?.FirstOrDefault(s => s.IsPolylineText);
				return linetext != null;
			}
		}

		public List<SingleStyle> Styles { get; set; }

		/// <summary>
		/// Any addition clears Unknown, so a caller marking a fallback must set it afterwards.
		/// </summary>
		public void AddStyle(SingleStyle style, string way_or_node_or_tile)
		{
			if (Styles == null)
				Styles = new List<SingleStyle>();
			Styles.Add(style);
			Unknown = false;
			if (way_or_node_or_tile == "way")
				HasWayStyles = true;
			else if (way_or_node_or_tile == "node")
				HasNodeStyles = true;
			else if (way_or_node_or_tile == "tile")
				HasTileStyles = true;
		}

		/// <summary>
		/// A qvwp style with a single entry gets a POI copy (Flagstyle 3); a minimum zoom of 0 is
		/// raised to 1 first, so both entries carry it.
		/// </summary>
		public void FixQvWp()
		{
			if (Tags.Tags.Contains("qvwp=") && Styles != null && Styles.Count == 1)
			{
				var first = Styles.First();
				if (first.MinZoom == 0f)
					first.MinZoom = 1f;
				var poi = first.Clone();
				poi.Flagstyle = 3;
				Styles.Add(poi);
			}
		}

		/// <summary>
		/// Drops the entries and kind flags so GetStyleRender rebuilds them on next request.
		/// </summary>
		public void Reset()
		{
			Styles = null;
			HasWayStyles = false;
			HasNodeStyles = false;
			HasTileStyles = false;
		}
}
}
