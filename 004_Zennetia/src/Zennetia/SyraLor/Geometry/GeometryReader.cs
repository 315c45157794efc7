using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Zennetia.SyraLor.Geometry
{
    /// <summary>The text a GeometryReader reads WKT from.</summary>
    internal class StreamSource
    {
        internal readonly TextReader Reader;

        public StreamSource(Stream stream)
        {
            Reader = new StreamReader(stream, Encoding.UTF8);
        }
    }

    /// <summary>
    /// Reads WKT geometries (POINT, LINESTRING, POLYGON) one after another; coordinates are
    /// "lon lat". Each geometry read is appended to Geometries.
    /// </summary>
    internal class GeometryReader
    {
        private readonly TextReader reader;

        public readonly List<object> Geometries = new List<object>();

        public GeometryReader(StreamSource source)
        {
            reader = source.Reader;
        }

        public bool ReadGeometry()
        {
            return ReadNext();
        }

        /// <summary>Reads the next geometry; false at the end of the text.</summary>
        public bool ReadNext()
        {
            string word = ReadWord();
            if (word == null)
                return false;
            // Keywords match in any case; any other word throws, so the geometries after it are
            // not read.
            switch (word.ToUpperInvariant())
            {
                case "POINT":
                    // POINT has one pair of parentheses, so its closing ')' is checked here rather
                    // than read as a list end.
                    Expect('(');
                    Geometries.Add(ReadPoint());
                    Expect(')');
                    break;
                case "LINESTRING":
                    Geometries.Add(new LineString(ReadPointList()));
                    break;
                case "POLYGON":
                    var rings = new List<LineString>();
                    Expect('(');
                    // Rings are read while a comma follows each ring; the first other character
                    // ends the polygon.
                    do
                        rings.Add(new LineString(ReadPointList()));
                    while (Next() == ',');
                    Geometries.Add(new Polygon(rings.ToArray()));
                    break;
                default:
                    throw new FormatException("Unsupported WKT geometry: " + word);
            }
            return true;
        }

        /// <summary>
        /// The character after the last point ends the list and is consumed here.
        /// </summary>
        private LatLon[] ReadPointList()
        {
            var points = new List<LatLon>();
            Expect('(');
            do
                points.Add(ReadPoint());
            while (Next() == ',');
            return points.ToArray();
        }

        private LatLon ReadPoint()
        {
            // WKT puts longitude first, while LatLon takes latitude first, so the pair is swapped.
            double lon = ReadNumber(), lat = ReadNumber();
            return new LatLon(lat, lon);
        }

        private double ReadNumber()
        {
            SkipSpace();
            var sb = new StringBuilder();
            // Takes any run of sign, digit, point and exponent characters; an empty or malformed
            // run makes double.Parse throw FormatException.
            while (reader.Peek() >= 0 && "+-.eE0123456789".IndexOf((char)reader.Peek()) >= 0)
                sb.Append((char)reader.Read());
            return double.Parse(sb.ToString(), CultureInfo.InvariantCulture);
        }

        private string ReadWord()
        {
            SkipSpace();
            var sb = new StringBuilder();
            while (reader.Peek() >= 0 && char.IsLetter((char)reader.Peek()))
                sb.Append((char)reader.Read());
            // null when no letter follows, at the end of the text or before any other character,
            // and ReadNext then reports no more geometries.
            return sb.Length == 0 ? null : sb.ToString();
        }

        private char Next()
        {
            SkipSpace();
            int c = reader.Read();
            // Running out of text inside a geometry is an error, unlike running out before its
            // keyword.
            if (c < 0)
                throw new FormatException("Unexpected end of WKT.");
            return (char)c;
        }

        private void Expect(char c)
        {
            char found = Next();
            if (found != c)
                throw new FormatException(string.Format("Expected '{0}' in WKT, found '{1}'.", c, found));
        }

        private void SkipSpace()
        {
            while (reader.Peek() >= 0 && char.IsWhiteSpace((char)reader.Peek()))
                reader.Read();
        }
    }
}
