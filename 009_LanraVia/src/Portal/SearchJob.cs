using System.Collections.Generic;
using System.Linq;
using LanraVia.Cyterix;
using LanraVia.Db;
using LanraVia.Geo;

namespace LanraVia.Portal
{
    /// <summary>One query for one search source (SearchWhere), run by MultiSearch.</summary>
    public class SearchJob
    {
        public SearchJob(eSearchWhere searchwhere)
        {
            SearchWhere = searchwhere;
        }

        public eSearchWhere SearchWhere { get; set; }
        public string Phrase { get; set; }
        /// <summary>A category or special query key, e.g. "pois_name".</summary>
        public string Key { get; set; } = "";
        public Coordinate Center { get; set; }
        public double Radius_meter { get; set; }
        public int MaxResults { get; set; } = 100;
        public int ZoomLevel { get; set; }
        public EnumsConsts.eDatatypes Datatype { get; set; }
        public ViewModel Viewmodel { get; set; }
        public VectorMap Vectormap { get; set; }
        /// <summary>Limits point searches to parents with points in this area.</summary>
        public LocationArea PointsInArea { get; set; }
        public string Where { get; set; }
        /// <summary>"user\tpassword" for portals that need a login.</summary>
        public string UserId { get; set; }
        /// <summary>The request url, set by the portal.</summary>
        public string Url { get; set; }
        /// <summary>Handed on unchanged to the results.</summary>
        public object Tag { get; set; }
    }

    /// <summary>What a search job found: marks, or an address, or an error message.</summary>
    public class SearchResults
    {
        public List<IMarkEx> Marks { get; set; } = new List<IMarkEx>();
        public Address Address { get; set; }
        public string ErrorMessage { get; set; }
        public object Tag { get; set; }
        public bool Done { get; set; }
        public bool MaybeMoreHits { get; set; }
        /// <summary>Sort the hits by distance when they are shown.</summary>
        public bool OrderByDist { get; set; }
        /// <summary>A one-line summary, set by PrepareStatus.</summary>
        public string Status { get; set; } = "";
        /// <summary>Extra text shown below the status, e.g. the collected error messages.</summary>
        public string Suffix { get; set; } = "";

        public bool HasResult { get { return (Marks != null && Marks.Count > 0) || Address != null; } }

        /// <summary>Adds the marks and messages of other to these results.</summary>
        public void Join(SearchResults other)
        {
            if (other == null) return;
            if (other.Marks != null)
                Marks.AddRange(other.Marks);
            if (Address == null)
                Address = other.Address;
            if (!string.IsNullOrEmpty(other.ErrorMessage))
                ErrorMessage = string.IsNullOrEmpty(ErrorMessage) ? other.ErrorMessage : ErrorMessage + "\n" + other.ErrorMessage;
            MaybeMoreHits |= other.MaybeMoreHits;
        }

        /// <summary>Drops the marks that lie in tables marked as deleted.</summary>
        public void RemoveFromDeletedTables()
        {
            Marks.RemoveAll(m => m?.Mark == null || m.Mark.Deleted);
        }

        /// <summary>Builds Status (hit count, "+" when more may exist, the radius) and Suffix (errors).</summary>
        public void PrepareStatus(double radius_meter)
        {
            int count = Marks?.Count ?? 0;
            Status = count > 0 ? count.ToString("#,#") + (MaybeMoreHits ? "+" : "") : Localization.AppResources.TextNotFound;
            if (radius_meter > 0)
                Status += " (" + Units.ToStringDist(radius_meter) + ")";
            Suffix = ErrorMessage ?? "";
        }
    }
}
