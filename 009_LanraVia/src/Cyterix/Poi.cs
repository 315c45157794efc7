namespace LanraVia.Cyterix
{
    /// <summary>
    /// WaypointType, Lat, Lon, left out in cyterix
    /// </summary>
    public class Poi : IVectorMapItem
    {
        public long Id { get; set; }
        /// <summary>
        /// Needed for bitmaplabel
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// cyterix: rm type etc
        /// </summary>
        public string Info { get; set; }
        public float Lat { get; set; }
        public float Lon { get; set; }

        /// <summary>
        /// Compared with DisplayZoom in UsePoi as the minimum display zoom.
        /// </summary>
        public float Z { get; set; }
        public int Flags { get; set; }
        public int StyleId { get; set; }

        /// <summary>
        /// Both properties are set only at run time and are not stored in the database.
        /// </summary>
        [SQLite.Ignore]
        public float Alt { get; set; }

        [SQLite.Ignore]
        public string Symbol { get; set; }

    }

}
