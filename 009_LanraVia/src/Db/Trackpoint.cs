/*
 * Models one recorded point as a SQLite row: position, motion, time, running totals, sensor
 * readings, a Pos number and an IdParent reference. Raw SQL column lists and an argument array in
 * matching order serve inserts run elsewhere. Coordinate assembles and spreads the position
 * columns, and Name is derived from Pos. ListInfo, ListInfo2 and ToString build display text
 * through the Geo.Units formatters. IMark members that a point does not keep are marked Ignore and
 * live only in memory.
 */
using System;
using LanraVia.Geo;
using SQLite;
using LanraVia.Cyterix;
using LanraVia.Db.Statistic;


namespace LanraVia.Db
{
   
    public class Trackpoint : IMarkPoint, IMark
    {
        /// <summary>
        /// Lowercase names work because SQLite matches column names case-insensitively. Depth,
        /// Temperature, Pressure, Deleted and Surface are not selected.
        /// </summary>
        public static string SqlSelectAll
        {
            get
            {
                return
                    "id,idparent,pos,lat,lon,alt,fp,datetime,speed,course,flags,totalmeters,totalseconds,heartbeatsperminute,stepsperminute,info,linksxml";
            }
        }

        public static string SqlInsertInto
        {
            get
            {
                // Id is left to autoincrement, and Deleted and Surface are not written; this gives
                // 19 columns against 19 placeholders. The order differs from SqlSelectAll, so keep
                // it paired only with SqlInsertIntoArgs.
                return
                    "INSERT INTO Trackpoint (Pos,IdParent,Lat,Lon,Alt,Depth,Course,Speed,Datetime,Info,LinksXml,Flags,Fp,HeartBeatsPerMinute,StepsPerMinute,Temperature,Pressure,TotalMeters,TotalSeconds) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
            }
        }

        public object[] SqlInsertIntoArgs
        {
            get
            {
                // Same order as the columns of SqlInsertInto, one value per placeholder.
                return new object[]
                {
                    Pos,
                    IdParent,
                    Lat,
                    Lon,
                    Alt,
                    Depth,
                    Course,
                    Speed,
                    Datetime,
                    Info,
                    LinksXml,
                    Flags,
                    Fp,
                    HeartBeatsPerMinute,
                    StepsPerMinute,
                    Temperature,
                    Pressure,
                    TotalMeters,
                    TotalSeconds
                };
            }
        }

        #region DBColumns

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int Pos { get; set; }

        [Indexed]
        public int IdParent { get; set; }

        [Indexed]
        public bool Deleted { get; set; }

        [Indexed]
        public double Lat { get; set; }

        [Indexed]
        public double Lon { get; set; }

        public double Alt { get; set; }

        public double Depth { get; set; }

        public double Course { get; set; }

        public double Speed { get; set; }

        public DateTime Datetime { get; set; }

        public double TotalMeters { get; set; }

        public double TotalSeconds { get; set; }

        #endregion

        #region more

        [Ignore]
        public Coordinate Coordinate
        {
            // New Coordinate on each read, with 0 for the seventh and eighth arguments. Unlike
            // Waypoint, no extra coordinate values are kept.
            get { return new Coordinate(Lat, Lon, Alt, Course, Speed, Datetime, 0, 0, Depth); }
            set
            {
                // There is no null check, so assigning null throws a NullReferenceException here.
                // Every position column is overwritten.
                Lat = value.Latitude;
                Lon = value.Longitude;
                Alt = value.Altitude;
                Speed = value.Speed;
                Course = value.Course;
                Datetime = value.Datetime;
                Depth = value.Depth;
            }
        }

        [Ignore]
        public string Name
        {
            // Derived from Pos, e.g. Pos 12 reads "#12". The setter discards what it is given, so
            // IMark callers cannot rename a point.
            get
            {
                return "#" + Pos;
            }
            set
            {

            }
        }

        public string Info { get; set; }

        public int Flags { get; set; }
#endregion

        #region more

        [Ignore]
        public DateTime DatetimeLocal
        {
            get
            {
                return Datetime.ToLocalTime();
            }
        }

        #endregion

        [Ignore]
        public IMark Clone
        {
            get
            {
                // Shallow copy with Id and IdParent zeroed, so the copy belongs to no parent until
                // one is set. IdCat is kept, but it is not stored anyway.
                var tp = (Trackpoint)MemberwiseClone();
                tp.Id = 0;
                tp.IdParent = 0;
                return tp;
            }
        }

        [Ignore]
        public Links Links
        {
            get
            {
                return Links.Create(LinksXml);
            }
            set
            {
                LinksXml = value?.ToXml();
            }
        }

        public string LinksXml
        {
            get;
            set;
        }

        /// <summary>
        /// When true, ListInfo and ListInfo2 prefix the line with "-".
        /// </summary>
        public bool Fp { get; set; }

        public ushort HeartBeatsPerMinute { get; set; }


        public ushort StepsPerMinute { get; set; }

        public float Temperature { get; set; }

        public float Pressure { get; set; }

        /// <summary>
        /// Runtime state only, not stored.
        /// </summary>
        [Ignore]
        public bool Passed { get; set; }

        [Ignore]
        public string ListInfo
        {
            get
            {
                // Joins Pos, local time, speed, course, altitude and the formatted coordinate with
                // spaces. ListInfo2 below gives the same text without the coordinate.
                return $"{(Fp ? "-" : "")}{Pos}  {DatetimeLocal}  {Geo.Units.ToStringSpeed(Speed, false, false)} {Geo.Units.ToStringCourse(Course)} {Geo.Units.ToStringAlt(Alt, false)} {Geo.Coordinatesystems.ToStringCoo(this.Coordinate)}";
            }
        }

        [Ignore]
        public string ListInfo2
        {
            get
            {
                return $"{(Fp ? "-" : "")}{Pos}  {DatetimeLocal}  {Geo.Units.ToStringSpeed(Speed, false, false)} {Geo.Units.ToStringCourse(Course)} {Geo.Units.ToStringAlt(Alt, false)}";
            }
        }

        /// <summary>
        /// Has no Ignore attribute, yet neither SQL string names it, so rows inserted with them
        /// leave it unset.
        /// </summary>
        public string Surface { get; set; }

        public override string ToString()
        {
            // Starts with "#" and Pos, then appends each part only when it carries data: a local
            // date after 1900, or a speed, altitude, distance or duration above zero. A point with
            // only Pos 5 set prints "#5".
            var s = "#" + Pos;

            if (DatetimeLocal.Year > 1900)
                HelperX.AddToString(ref s, ", ", DatetimeLocal + "");

            if (Speed > 0)
                HelperX.AddToString(ref s, ", ", Geo.Units.ToStringSpeed(Speed, false, false));

            if (Alt > 0)
                HelperX.AddToString(ref s, ", ", Geo.Units.ToStringAlt(Alt, false));

            if (TotalMeters > 0)
                HelperX.AddToString(ref s, ", ", Geo.Units.ToStringDist(TotalMeters, false, false, false, false));

            if (TotalSeconds > 0)
                HelperX.AddToString(ref s, ", ", Geo.Units.ToStringDuration(TotalSeconds));

            return s;
        }

        #region Not Saved in MarkBase

        /// <summary>
        /// IMark members that a point does not persist; [Ignore] keeps each out of the table, so
        /// values set here are lost on reload.
        /// </summary>
        [Ignore]
        public string Source { get; set; }

        [Ignore]
        public string Summary { get; set; }

        [Ignore]
        public int IdCat { get; set; }

        [Ignore]
        public bool Visible { get; set; }

        [Ignore]
        public bool Selected { get; set; }

        [Ignore]
        public int Rating { get; set; }

        [Ignore]
        public int Layer { get; set; }

        [Ignore]
        public DateTime Modified { get; set; }

        [Ignore]
        public DateTime Created { get; set; }
        #endregion
    }
    
}
