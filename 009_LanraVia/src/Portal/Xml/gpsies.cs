/*
 * Plain field-only classes for a track search reply. gpsies and easyroutes both hold a meta block
 * and a list of track, so one track type serves either. No logic is attached, and each field keeps
 * its type's default until it is filled.
 */
using System.Collections.Generic;

namespace LanraVia.Portal.Xml
{
    public class gpsies
    {
        public meta meta;
        public List<track> tracks;
    }

    public class easyroutes
    {
        public meta meta;
        public List<track> tracks;
    }

    /// <summary>
    /// Holds the request details, paging counts and two coordinate pairs named northWest and
    /// southEast.
    /// </summary>
    public class meta
    {
        public string requestUrl;
        public string downloadBaseUrl;
        public double lat;
        public double lon;
        public double perimeter;
        public string trackType;
        public int resultPage;
        public int limit;
        public int resultSize;
        public double northWestLat;
        public double northWestLon;
        public double southEastLat;
        public double southEastLon;
    }

    /// <summary>
    /// One track entry. approxLength and duration are strings while trackLengthM is a double, so
    /// length is held in two forms.
    /// </summary>
    public class track
    {
        public string title;
        public string fileId;
        public string downloadLink;
        public string description;
        public string approxLength;
        public int countTrackpoints;
        public int altitudeMinHeightM;
        public int altitudeMaxHeightM;
        public int altitudeDifferenceM;
        public string externalLink;
        public double startPointLat;
        public double startPointLon;
        public double endPointLat;
        public double endPointLon;
        public string startPointCountry;
        public string endPointCountry;
        public double trackLengthM;
        public int totalAscentM;
        public int totalDescentM;
        public string duration;
        public string tourStatus;
        public string tourMessage;
        public string image;
    }
}
