/*
 * Reads and writes world files, whose six numbers give pixel size, rotation terms and the
 * upper-left origin of a georeferenced image. ApplyCalPointsFromWorldfile finds the world file
 * next to a map image through ComputeFilename and parses it. It then turns the origin and scale
 * into four corner calibration points on the map's calibration. GetContentToWrite emits the same
 * six values in the order the parser reads them.
 */
using LanraVia.Db;
using LanraVia.Geo;
using static LanraVia.Geo.Coordinatesystems;
using System.Collections.Generic;
using System.IO;

namespace LanraVia.Maps.Projection
{
    public class Worldfile
    {
        /// <summary>
        /// One value per line, in the same order the string constructor assigns them.
        /// </summary>
        private const string WORLDFILE = "" +
                                "{0}\n" +
                                "{1}\n" +
                                "{2}\n" +
                                "{3}\n" +
                                "{4}\n" +
                                "{5}\n";


        public double ScaleX { get; set; }
        public double RotX { get; set; }
        public double RotY { get; set; }
        public double ScaleY { get; set; }
        public double OriginX { get; set; }
        public double OriginY { get; set; }

        /// <summary>
        /// Scale 1 and -1 with zero rotation give one unit per pixel, with y falling as rows go
        /// down.
        /// </summary>
        public Worldfile(double originx, double originy)
        {
            ScaleX = 1;
            ScaleY = -1;
            OriginX = originx;
            OriginY = originy;
        }

        public Worldfile(string file_content)
        {
            var values = ParseNumbers(file_content);
            // Any count other than six leaves all values 0, which IsValid rejects.
            if (values.Count == 6)
            {
                ScaleX = values[0];
                RotX = values[1];
                RotY = values[2];
                ScaleY = values[3];
                OriginX = values[4];
                OriginY = values[5];
            }
        }

        /// <summary>
        /// A zero origin coordinate also counts as invalid.
        /// </summary>
        public bool IsValid { get => ScaleX != 0 && ScaleY != 0 && OriginX != 0 && OriginY != 0; }

        public static void ApplyCalPointsFromWorldfile(MapItem map)
        {
            string worldfile = Worldfile.ComputeFilename(map.Url);
            if (File.Exists(worldfile))
            {
                ApplyCalPointsFromWorldfile(map, worldfile);
            }
        }

        public static void ApplyCalPointsFromWorldfile(MapItem map, string wfile)
        {
            var wf = new Worldfile(File.ReadAllText(wfile));
            if (wf.IsValid)
            {
                var imgproj = map.Calibration;
                int width = imgproj.PixelWidth;
                int heigth = imgproj.PixelHeight;
                double north = wf.OriginY;
                // Rotation terms are ignored; e.g. origin (10, 50), ScaleX 0.001, ScaleY -0.001
                // and a 1000 by 2000 pixel image give east 11 and south 48.
                double south = north + wf.ScaleY * heigth;
                double west = wf.OriginX;
                double east = west + wf.ScaleX * width;

                imgproj.CalibrationPoints = new List<CalibrationInfo.CalibrationPoint>()
                {
                    CalibrationInfo.CalibrationPoint.Create( north, west, 0, 0),
                    CalibrationInfo.CalibrationPoint.Create( north, east, width, 0),
                    CalibrationInfo.CalibrationPoint.Create( south, west, 0, heigth),
                    CalibrationInfo.CalibrationPoint.Create( south, east, width, heigth)
                };
                // Spans within 180 and 360 are taken as degrees, so the example above counts as
                // latitude/longitude.
                imgproj.CalPointsAreLatLon = ((north - south <= 180) && (east - west <= 360));
                // ComputeMapArea runs after the points and CalPointsAreLatLon are set, and then
                // the calibration is stored back on the map.
                imgproj.ComputeMapArea(map);
                map.Calibration = imgproj;
            }
        }

        /// <summary>
        /// A three-letter extension gives its first and last letter plus w, e.g. map.tif gives
        /// map.tfw; any other length appends w, so map.jpeg gives map.jpegw.
        /// </summary>
        public static string ComputeFilename(string imagefilename)
        {
            string imgpath = Path.GetDirectoryName(imagefilename);
            string filename_only = Path.GetFileNameWithoutExtension(imagefilename);
            string ext = Path.GetExtension(imagefilename);
            string worldfile = null;
            if (ext.Length == 4)
            {
                //1.del erste char
                //2.dritter char anhängen
                //3.w anhängen
                worldfile = Path.Combine(imgpath, filename_only + "." + ext[1] + ext[3] + "w");
            }
            else
            {
                worldfile = imagefilename + "w";
            }
            return worldfile;
        }

        /// <summary>
        /// Returns an empty string when IsValid is false.
        /// </summary>
        public string GetContentToWrite()
        {
            if (this.IsValid)
            {
                return string.Format(
                    WORLDFILE,
                    Units.FormatDouble7US(ScaleX),
                    Units.FormatDouble7US(RotX),
                    Units.FormatDouble7US(RotY),
                    Units.FormatDouble7US(ScaleY),
                    Units.FormatDouble7US(OriginX),
                    Units.FormatDouble7US(OriginY)
                );
            }
            return string.Empty;
        }

        public Worldfile(List<CalibrationInfo.CalibrationPoint> cal_points)
        {

        }
    }
}
