/*
 * Reads precomputed time and distance values between fixed points from a route matrix file. Create
 * opens the file, reads a version word and picks a nested reader for version 3, 4 or 5. That
 * reader's constructor, using the same open stream, loads the point count, the point-to-slot table
 * and, in version 5, a settings string. The table stays in memory, but each GetTimeAndDistance
 * call reopens the file, checks the version again, skips the header and lets the version's
 * ReadValueFromMatrix decode one cell. Unknown points, an unknown version or an empty cell give
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    public abstract class FileMatrixLookup
    {
        protected string _path;
        protected string _filename;
        /// <summary>
        /// Number of location records in the file; also the row and column count of the matrix.
        /// </summary>
        protected ushort _size;
        /// <summary>
        /// Maps each point to its slot; a point repeated in the file keeps the slot read last.
        /// </summary>
        protected Dictionary<LatLon, ushort> _locations;
        protected FastRouteMatrixSettings _extraSettings;

        protected FileMatrixLookup(string path, string filename, BinaryReader reader)
        {
            _path = path;
            _filename = filename;
            // Must run right after the version word has been read, since the count, the location
            // records and the extra data follow it in file order.
            _size = reader.ReadUInt16();
            _locations = LoadLocations(reader);
            _extraSettings = LoadExtraData(reader);
            this.AvoidResidentialStreets = _extraSettings.HasAvoidResidentialStreets;
        }

        public bool AvoidResidentialStreets { get; protected set; }

        /// <summary>
        /// Determines whether this instance has a disk backing to the data. Always true for a FileMatrixLookup.
        /// </summary>
        public bool HasFileBacking
        {
            get { return true; }
        }

        public LatLon[] Locations
        {
            // Points ordered by ascending slot number.
            get { return ArrayUtils.ConvertAll(ArrayUtils.SortBy(_locations, c => c.Value), c => c.Key); }
        }

        public string RouteMatrixPath
        {
            get { return Path.Combine(_path, _filename); }
        }

        public abstract int Version { get; }

        /// <summary>
        /// When implemented in a derived class, reads the time and distance between two slots
        /// from the matrix.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        /// <param name="size">The size of the array.</param>
        /// <param name="fromSlot">The slot to read from.</param>
        /// <param name="toSlot">The slot to read to.</param>
        /// <returns>The time and distance, or null if the matrix holds no value for the pair.</returns>
        protected abstract TimeAndDistance? ReadValueFromMatrix(BinaryReader reader, ushort size, ushort fromSlot, ushort toSlot);

        /// <summary>
        /// Checks to see if the reader starts with the version of the derived class.
        /// </summary>
        /// <param name="reader">The reader from which to read</param>
        /// <returns>True if the reader's version is the correct value, false otherwise</returns>
        public bool CheckVersion(BinaryReader reader)
        {
            return ReadVersion(reader) == Version;
        }

        /// <summary>
        /// Creates a lookup in a particular directory for the provided filename.
        /// </summary>
        /// <param name="path">The path to find the file.</param>
        /// <param name="filename">The filename to read from.</param>
        /// <returns>A route matrix lookup that can be used to query the cost of a particular route.</returns>
        public static FileMatrixLookup Create(string path, string filename)
        {
            // A null path or a missing file gives null rather than an exception.
            if (path == null)
                return null;
            var file = Path.Combine(path, filename);

            if (!File.Exists(file))
                return null;

            int version;

            // The reader is disposed on return, so the lookup keeps only what its constructor read
            // and opens the file again for each query.
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                version = ReadVersion(reader);
                switch (version)
                {
                    case 3:
                        return new RouteMatrixLookupV3(path, filename, reader);
                    case 4:
                        return new RouteMatrixLookupV4(path, filename, reader);
                    case 5:
                        return new RouteMatrixLookupV5(path, filename, reader);
                    default:
                        return null;
                }
            }
        }

        public TimeAndDistance? GetTimeAndDistance(LatLon from, LatLon to)
        {
            // Both points must be keys of the table; no nearest-point search is done.
            if (!_locations.ContainsKey(from) || !_locations.ContainsKey(to))
                return null;

            return GetTimeAndDistance(_locations[from], _locations[to]);
        }

        protected virtual FastRouteMatrixSettings LoadExtraData(BinaryReader reader)
        {
            return new FastRouteMatrixSettings();
        }

        private Dictionary<LatLon, ushort> LoadLocations(BinaryReader reader)
        {
            var locations = new Dictionary<LatLon, ushort>();

            for (var i = 0; i < _size; i++)
            {
                var lat = reader.ReadDouble();
                var lon = reader.ReadDouble();
                var point = new LatLon(lat, lon);
                var slot = reader.ReadUInt16();

                locations[point] = slot;
            }

            return locations;
        }

        private TimeAndDistance? GetTimeAndDistance(ushort from, ushort to)
        {
            // A new stream is opened per query, so nothing stays open between calls; if the file's
            // version no longer matches this reader, the result is null.
            using (var reader = new BinaryReader(File.OpenRead(RouteMatrixPath)))
            {
                if (!CheckVersion(reader))
                    return null;
                // The count is read again from the file rather than taken from _size.
                var size = reader.ReadUInt16();
                return GetTimeAndDistance(reader, size, from, to);
            }
        }

        private TimeAndDistance? GetTimeAndDistance(BinaryReader reader, ushort size, ushort fromSlot,
                                                    ushort toSlot)
        {
            SeekToAfterHeader(reader, size);
            return ReadValueFromMatrix(reader, size, fromSlot, toSlot);
        }

        private static void SeekToAfterHeader(BinaryReader reader, ushort size)
        {
            // Each location record is two doubles and a ushort, 8 + 8 + 2 = 18 bytes, so 100
            // points skip 1800 bytes from the position just after the count.
            var offset = size*18;
            reader.BaseStream.Seek(offset, SeekOrigin.Current);
        }

        private static int ReadVersion(BinaryReader reader)
        {
            // The version is stored offset by 65500, so a stored 65503 means version 3; any word
            // below 65500 gives a negative version that no reader accepts.
            return reader.ReadUInt16() - 65500;
        }

        private class RouteMatrixLookupV3 : FileMatrixLookup
        {
            public RouteMatrixLookupV3(string path, string filename, BinaryReader reader)
                : base(path, filename, reader)
            {
            }

            public override int Version
            {
                get { return 3; }
            }

            protected override TimeAndDistance? ReadValueFromMatrix(BinaryReader reader, ushort size,
                                                                    ushort fromSlot, ushort toSlot)
            {
                // Cells are numbered row by row: with size 10, the cell from slot 2 to slot 7 is
                // 27.
                var slot = fromSlot*size + toSlot;
                uint j = 0;

                // The cell stream is run-length coded in 8-byte entries: a first word with the top
                // bit set skips as many cells as its lower 31 bits say, any other word starts one
                // stored cell. For cell 27, a run word of 0x80000014 moves j from 0 to 20, then
                // seven single cells bring it to 27.
                while (j < slot)
                {
                    var id = reader.ReadUInt32();
                    if ((id & 0x80000000) > 0)
                        j += id ^ 0x80000000;
                    else
                    {
                        reader.BaseStream.Seek(4, SeekOrigin.Current);
                        j++;
                    }
                }

                // When a run jumps past the target, j ends above slot and the cell has no value.
                if (j == slot)
                {
                    var time = reader.ReadUInt32();
                    // A top-bit word here is a run marker, so the target lies in a skipped run.
                    if ((time & 2147483648) > 0)
                        return null;
                    var distance = reader.ReadSingle();
                    return new TimeAndDistance(TimeSpan.FromMinutes(distance), time);
                }

                return null;
            }
        }

        private class RouteMatrixLookupV4 : FileMatrixLookup
        {
            public RouteMatrixLookupV4(string path, string filename, BinaryReader reader)
                : base(path, filename, reader)
            {
            }

            public override int Version
            {
                get { return 4; }
            }

            protected override TimeAndDistance? ReadValueFromMatrix(BinaryReader reader, ushort size,
                                                                    ushort fromSlot, ushort toSlot)
            {
                // The matrix starts with one 8-byte offset per row, relative to the end of that
                // table: for size 10 and row 3 this skips 24 bytes, reads entry 3, then adds 48
                // bytes for entries 4 to 9.
                reader.BaseStream.Seek(8*fromSlot, SeekOrigin.Current);
                var toSlotOffset = (long) reader.ReadUInt64();
                toSlotOffset += 8*(size - fromSlot - 1);

                reader.BaseStream.Seek(toSlotOffset, SeekOrigin.Current);

                var unsearchedPair = true;
                int count = toSlot;
                ushort start = 0;
                ushort end = 0;

                // The row is a list of ushort end boundaries, ending with size, whose intervals
                // alternate between stored runs and empty gaps, starting with a stored run at 0.
                // Gap lengths before toSlot are taken off count, and a gap that contains toSlot
                // gives null. With size 10, boundaries 3, 5, 10 and toSlot 6, the gap 3 to 5
                // leaves count 4, the index among stored cells 0, 1, 2, 5, 6.
                while (end != size)
                {
                    start = end;
                    end = reader.ReadUInt16();
                    if (!unsearchedPair)
                    {
                        if (end > toSlot)
                            return null;
                        count -= end - start;
                    }
                    if (unsearchedPair && end > toSlot)
                        continue;

                    unsearchedPair = !unsearchedPair;
                }

                if (count >= 0)
                {
                    // Stored cells follow the boundary list, 8 bytes each: a uint time field, then
                    // a float.
                    reader.BaseStream.Seek(count*8, SeekOrigin.Current);
                    var time = reader.ReadUInt32();
                    var distance = reader.ReadSingle();
                    return new TimeAndDistance(TimeSpan.FromMinutes(distance), time);
                }

                return null;
            }
        }

        private class RouteMatrixLookupV5 : RouteMatrixLookupV4
        {
            public RouteMatrixLookupV5(string path, string filename, BinaryReader reader)
                : base(path, filename, reader)
            {
            }

            public override int Version
            {
                get { return 5; }
            }

            protected override FastRouteMatrixSettings LoadExtraData(BinaryReader reader)
            {
                // A ushort length is followed by that many characters holding the serialized
                // settings.
                var length = reader.ReadUInt16();
                var setting = new string(reader.ReadChars(length));
                return FastRouteMatrixSettings.Deserialize(setting);
            }

            protected override TimeAndDistance? ReadValueFromMatrix(BinaryReader reader, ushort size,
                                                                    ushort fromSlot, ushort toSlot)
            {
                // The base header seek skips only the location records, so the settings string
                // must be skipped as well before the row offset table can be read.
                SeekToAfterLocations(reader);
                return base.ReadValueFromMatrix(reader, size, fromSlot, toSlot);
            }

            private void SeekToAfterLocations(BinaryReader reader)
            {
                // Skip the settings string
                var length = reader.ReadUInt16();
                // After the header seek the stream sits at the length word, so this moves past the
                // string's bytes.
                reader.BaseStream.Seek(length, SeekOrigin.Current);
            }
        }
    }
}
