/*
 * Reads and writes the EXIF metadata of an image through ExifLibrary's ImageFile. It lists all
 * tags as text, builds a Waypoint from the GPS position and time, and writes a coordinate back to
 * the file. The constructor swallows load errors and reports them only through Ok, while most
 * other members use _data directly. The private Property helpers take the first property with a
 * given tag and convert it, returning 0, empty or a default value when the tag is absent. The
 * static NeedSave and TrySaveCoordinate push a mark's coordinate into linked JPEG files when the
 * stored position differs.
 */
using ExifLibrary;
using Newtonsoft.Json;
using LanraVia.Db;
using LanraVia.Geo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LanraVia.Exif
{
    public class ExifFile
    {
        private ImageFile _data = null;
        private string _file = null;
        public bool Ok { get; }
        public ExifFile(string file) 
        {
            try
            {
                _data = ImageFile.FromFile(file);
                _file = file;
            }
            catch (Exception)
            {
            }
            // False when loading threw (so _data stayed null) or when the format is Unknown.
            Ok = _data !=null && _data.Format != ImageFileFormat.Unknown;
        }

        public string GetAllExifTags()
        {
            string sbs = "";
            // Sorting by the tag name text gives a stable order regardless of file order; each
            // value is shortened to 40 characters by Ellipse.
            var all = _data.Properties.ToList().OrderBy(p => p.Tag.ToString());

            foreach (var d in all)
            {
                HelperX.AddLine(ref sbs,d.Name+":\t\t\t" + d.ToString().Ellipse(40, false, true));
            }
            return sbs;
        }

        public byte[] Thumbnail
        {
            get
            {
                return _data?.Thumbnail;
            }
        }

        /// <summary>
        /// Info starts with the file path, followed by one untruncated line per tag. The result is
        /// whether the coordinate IsOk, but wpex is set either way, and exceptions propagate to the
        /// caller.
        /// </summary>
        public bool TryCreateWp(out WaypointEx wpex)
        {
            try
            {
                wpex = null;
                var infos = _file;
                var all = _data.Properties.ToList().OrderBy(p => p.Tag.ToString());
                foreach (var d in all)
                {
                    HelperX.AddLine(ref infos, d.Name + ":\t\t\t" + d.ToString());
                }
                var name = Path.GetFileNameWithoutExtension(_file);
                var wp = new Waypoint()
                {
                    Coordinate = GetCoordinate(),
                    Name = name,
                    Info = infos,
                    Links = LanraVia.Db.Links.Create(name,_file),
                    Datetime = GetTime()
                };
                wpex= new WaypointEx(wp, null);
                return wp.Coordinate.IsOk;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public DateTime GetTime()
        {
            // Prefers the GPS date plus the seconds from the GPS time, falling back to
            // DateTimeOriginal and then to a default DateTime. For example, a GPS time of 12:30:15
            // adds 45015 seconds.
            var d1 = GetProperty(ExifTag.GPSDateStamp);
            if (d1 != null)
            {
                var sec = PropertySecondsOfDay(ExifTag.GPSTimeStamp);
                return ((DateTime)d1.Value).AddSeconds(sec);
            }
            var d2 = GetProperty(ExifTag.DateTimeOriginal);
            if (d2 != null)
            {
                return ((ExifDateTime)d2).Value;
            }
            return new DateTime();
        }
        public Coordinate GetCoordinate()
        {
            // Each angle is multiplied by its hemisphere sign, so a missing reference tag gives 0
            // even when degrees are present. A missing altitude or direction gives 0.
            return new Coordinate()
            {
                Latitude = PropertyDegree(ExifTag.GPSLatitude) * PropertyHemi(ExifTag.GPSLatitudeRef),
                Longitude = PropertyDegree(ExifTag.GPSLongitude) * PropertyHemi(ExifTag.GPSLongitudeRef),
                Altitude = PropertyFloat(ExifTag.GPSAltitude),
                Course = PropertyFloat(ExifTag.GPSImgDirection)
            };
        }
        private ExifProperty GetProperty(ExifTag tag)
        {
            return _data.Properties.FirstOrDefault(p => p.Tag == tag);
        }

        private byte[] PropertyByte(ExifTag tag)
        {
            var item = GetProperty(tag);
            if (item == null) return null;
            return ((ExifByteArray)item).Value;
        }
        private string PropertyString(ExifTag tag)
        {
            var item = GetProperty(tag);
            if (item == null) return string.Empty;
            return item.ToString();
        }
        private float PropertyFloat(ExifTag tag)
        {
            var item = GetProperty(tag);
            if (item == null) return 0f;
            return ((ExifURational)item).ToFloat();
        }
        private DateTime PropertyDate(ExifTag tag)
        {
            var item = GetProperty(tag);
            if (item == null) return new DateTime();
            return ((ExifDateTime)item).Value;
        }
        private double PropertyDegree(ExifTag tag)
        {
            var item = GetProperty(tag);
            if (item != null)
            {
                if (item.Value is MathEx.UFraction32[] dms)
                {
                    // Degrees, minutes and seconds to decimal degrees: 48°30'36" gives 48 + 0.5 +
                    // 0.01 = 48.51.
                    return (double)dms[0] + (double)dms[1] / 60d + (double)dms[2] / 3600d;
                }
            }
            return 0.0d;
        }
        private double PropertySecondsOfDay(ExifTag tag)
        {
            var item = GetProperty(tag);
            if (item != null)
            {
                if (item.Value is MathEx.UFraction32[] hms)
                {
                    return (double)hms[0] * 3600d + (double)hms[1] * 60d + (double)hms[2];
                }
            }
            return 0.0d;
        }

        private int PropertyHemi(ExifTag tag)
        {
            var item = GetProperty(tag);
            if (item != null)
            {
                // 'S' and 'W' give -1 and any other byte gives +1, while an absent tag gives 0 and
                // so zeroes the coordinate.
                switch ((byte)item.Value)
                {
                    case (byte)'S': return -1;
                    case (byte)'W': return -1;
                    default: return 1;
                }
            }
            return 0;
        }
        private void RemoveProperty(ExifTag tag)
        {
            var p = _data.Properties.FirstOrDefault(pr => pr.Tag == tag);
            if (p != null)
            {
                _data.Properties.Remove(p);
            }
        }

        public void SetCoordinate(Coordinate coo)
        {
            // Each tag is removed before it is added, so one property per tag remains. A latitude
            // or longitude of exactly 0 gets 'N' or 'E'.
            RemoveProperty(ExifTag.GPSAltitude);
            _data.Properties.Add(ExifTag.GPSAltitude, (float)coo.Altitude);

            var latdms = Coordinate.ToDms(coo.Latitude);
            RemoveProperty(ExifTag.GPSLatitude);
            _data.Properties.Add(ExifTag.GPSLatitude, latdms[0], latdms[1], latdms[2]);
            RemoveProperty(ExifTag.GPSLatitudeRef);
            _data.Properties.Add(ExifTag.GPSLatitudeRef, ((coo.Latitude >= 0) ? (byte)'N' : (byte)'S'));

            var londms = Coordinate.ToDms(coo.Longitude);
            RemoveProperty(ExifTag.GPSLongitude);
            _data.Properties.Add(ExifTag.GPSLongitude, londms[0], londms[1], londms[2]);
            RemoveProperty(ExifTag.GPSLongitudeRef);
            _data.Properties.Add(ExifTag.GPSLongitudeRef, ((coo.Longitude >= 0) ? (byte)'E' : (byte)'W'));
        }

        public void Save()
        {
            // Overwrites the same path, then reloads so _data matches what was written.
            _data.Save(_file);
            _data = ImageFile.FromFile(_file);
        }


        public static bool NeedSave(IMark mark)
        {
            if (mark.Links == null) return false;
            // True only when the mark has links and its SyncGeoExif flag is set. TrySaveCoordinate
            // needs non-null Links.
            return HelperX.IsFlagSet(mark.Flags, (int)EnumsConsts.eFlags.SyncGeoExif);
        }
        /// <summary>
        /// A file is rewritten only when IsLatLonAltClose finds its stored position differs from
        /// the mark's, with tolerances of 0.0001 for lat/lon and 1.0 for altitude. Exceptions are
        /// swallowed per link, so one bad file does not stop the others. Marks that are not
        /// IMarkPoint make the cast null, so each attempt ends in the catch. Returns true if any
        /// file was written.
        /// </summary>
        public static bool TrySaveCoordinate(IMark mark)
        {
            var saved = false;
            foreach (var l in mark.Links)
            {
                try
                {
                    if (l.IsJpg)
                    {
                        var ef = new ExifFile(l.Address);
                        if (ef.Ok)
                        {
                            Coordinate coo1 = (mark as IMarkPoint).Coordinate;
                            var coo2 = ef.GetCoordinate();
                            if (!Coordinate.IsLatLonAltClose(coo1,coo2,0.0001, 1.0f))
                            {
                                ef.SetCoordinate(coo1);
                                ef.Save();
                                var coo3 = ef.GetCoordinate();
                                saved = true;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return saved;
        }

        private String InfoString()
        {
            var sb = new StringBuilder();
            return sb.ToString();
        }
    }
}
