/*
 * A vector line whose Coords bytes are decoded into LatLons on first read and then cached. Later
 * changes to Coords aren't reflected unless LatLons is assigned again.
 */
namespace LanraVia.Cyterix
{
    using System;
    using LanraVia.Cyterix;
    public class Line : IVectorMapItem
    {
        public long Id { get; set; }
        public string Label { get; set; }
        public byte[] Coords { get; set; } // 8byte per point
        public int Flags { get; set; }
        public int StyleId { get; set; }

        ListLatLon _latlons;
        public ListLatLon LatLons
        {
            get
            {
                if (_latlons == null)
                    _latlons = ListLatLon.CreateFromBytes(Coords);

                return _latlons;
            }
            set
            {
                _latlons = value;
            }
        }
    }
}
