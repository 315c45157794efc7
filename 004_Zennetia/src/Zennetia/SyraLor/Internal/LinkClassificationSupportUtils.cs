/*
 * Converts a collection of streets between on-disk formats: binary raw record files, R*-tree index
 * files and WKT text, which can only be written. Convert takes the input type from the caller or
 * from the extension and loads streets from every given directory. Each stored offset is resolved
 * to a street through GBMarshalHelper.QueryStreet. It then writes each requested format into
 * outputDir and returns how many streets were loaded. The raw and tree outputs store link offsets
 * that the importers later resolve back into streets.
 */
namespace Zennetia.SyraLor.Internal
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    [Unobfuscated]
    static internal class LinkClassificationSupportUtils
    {
        [Unobfuscated]
        internal enum SupportedType
        {
            WKT,
            RTREE,
            RAW
        }

        /// <summary>
        /// Same as the overload below, except that the input format is taken from the file
        /// extension.
        /// </summary>
        [Unobfuscated]
        internal static int Convert(string inputFile, string[] inputDirs,
            SupportedType[] toTypes, string outputDir, Rectangle? restrictToArea)
        {
            SupportedType inputType = GuessTypeByExtension(inputFile);
            return Convert(inputFile, inputType, inputDirs, toTypes, outputDir, restrictToArea);
        }

        [Unobfuscated]
        internal static int Convert(string inputFile, SupportedType inputType, string[] inputDirs,
            SupportedType[] toTypes, string outputDir, Rectangle? restrictToArea)
        {
            string curDir = Directory.GetCurrentDirectory();

            // Importing happens before the directory change, so relative input directories resolve
            // against the caller's current directory.
            ICollection<Street> streets = ImportFrom(inputType, inputDirs, inputFile, restrictToArea);
            
            // The exporters write relative names, so outputs land in outputDir, or in the current
            // directory when outputDir is null, and the original directory is set back afterwards.
            Directory.SetCurrentDirectory(outputDir ?? curDir);

            for (int i = 0; i < toTypes.Length; i++)
            {
                // Output names are inputFile plus a new extension, so input roads.raw exported as
                // WKT becomes roads.raw.wkt.
                ExportTo(toTypes[i], inputFile, streets);
            }

            Directory.SetCurrentDirectory(curDir);

            // The count is of streets imported, not of records written.
            return streets.Count;
        }

        static SupportedType GuessTypeByExtension(string indexName)
        {
            var extension = Path.GetExtension(indexName);

            // GetExtension gives an empty string for a name without an extension, which is
            // reported separately from an unknown extension. Matching ignores case, so .WKT maps
            // to WKT.
            if (extension != string.Empty)
            {
                switch (extension.ToLower())
                {
                    case ".raw": 
                        return SupportedType.RAW;

                    case ".wkt": 
                        return SupportedType.WKT;

                    case ".idx": 
                        return SupportedType.RTREE;

                    default:
                        throw new ArgumentException(String.Format("Unknown extension {0}", extension));
                }
            }
            throw new ArgumentException(String.Format("Unable to detect extension of file {0}", indexName));
        }

        static ICollection<Street> ImportFrom(SupportedType inputType, string[] directories, string idxFileName, Rectangle? restrictToArea)
        {
            // WKT has no importer: only RAW and RTREE can be read, and any other type throws
            // ArgumentException.
            switch (inputType)
            {
                case SupportedType.RAW:
                    return ImportFromRaw(directories, idxFileName, restrictToArea);
                case SupportedType.RTREE:
                    return ImportFromRtree(directories, idxFileName, restrictToArea);
                default:
                    throw new ArgumentException(String.Format("Unsupported import format: {0}", inputType));
            }
        }

        static void ExportTo(SupportedType exportTo, string fileName, ICollection<Street> streets)
        {
            switch (exportTo)
            {
                case SupportedType.RAW:
                    ExportToRaw(fileName, streets);
                    break;
                case SupportedType.RTREE:
                    ExportToRtree(fileName, streets);
                    break;
                case SupportedType.WKT:
                    ExportToWkt(fileName, streets);
                    break;
            }
        }

        /// <summary>
        /// Creates a new index file with one rectangle per street, built from its bounding box with
        /// longitude as x and latitude as y. The payload is the offset of the street's first link,
        /// which ImportFromRtree resolves back to a street.
        /// </summary>
        static void ExportToRtree(string fileName, ICollection<Street> streets)
        {
            string idxFileName = String.Format("{0}.idx", fileName);
            using (var rTree = new RStarTree(idxFileName, RStarTree.RSTreeOpenMethod.CreateNew))
            {
                foreach (var street in streets)
                {
                    var rect = new RStarTree.typrect
                    {
                        lx = LatLon.from_real(street.BoundingBox.lon1),
                        ly = LatLon.from_real(street.BoundingBox.lat1),
                        hx = LatLon.from_real(street.BoundingBox.lon2),
                        hy = LatLon.from_real(street.BoundingBox.lat2),
                    };
                    var info = new RStarTree.typinfo
                               {
                                   contents = street.Links[0].linkid.offset
                               };
                    rTree.Insert(rect, info);
                }
            }
        }

        static ICollection<Street> ImportFromRtree(string[] directories, string fileName, Rectangle? restrictToArea)
        {
            Set<Street> streets = new Set<Street>();
            // A name that already ends in .idx, in any case, is used as it is; otherwise .idx is
            // appended, so roads becomes roads.idx.
            string indexFileName = Path.GetExtension(fileName).ToLower() == ".idx" ? fileName : String.Format("{0}.idx", fileName);
            foreach (var directory in directories)
            {
                // A directory without the index file is skipped, and streets from every directory
                // where it is found are collected into one Set.
                try
                {
                    using (var rTree = new RStarTree(Path.Combine(directory, indexFileName), RStarTree.RSTreeOpenMethod.OpenExisting))
                    {
                        // With an area, the query uses the box spanned by the area's two corners;
                        // without one, every entry is read.
                        var results = restrictToArea != null
                                          ? rTree.Query(RStarTree.typrect.FromBoundingBox(new BoundingBox(new[]
                                                                                               {
                                                                                                   restrictToArea.Value.p1,
                                                                                                   restrictToArea.Value.p2
                                                                                               })))
                                          : rTree.All();
                        foreach (var result in results)
                        {
                            // Entries carry only an offset, so file index 0 is used for every
                            // lookup.
                            var featureInfo = new FeatureInfo {
                                                                  file = 0,
                                                                  offset = result.Value.contents
                                                              };
                            streets.Add(GBMarshalHelper.QueryStreet(featureInfo));
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                }
            }
            return streets;
        }

        /// <summary>
        /// Writes each link as a two-point LINESTRING from its first point to its last, one per
        /// line, with x as longitude and y as latitude.
        /// </summary>
        static void ExportToWkt(string fileName, ICollection<Street> streets)
        {
            string idxFileName = String.Format("{0}.wkt", fileName);
            using (var stream = File.CreateText(idxFileName))
            {
                foreach (var street in streets)
                {
                    foreach (var link in street.Links)
                    { 
                        LatLon first = link.FirstPoint;
                        LatLon last = link.LastPoint;
                        stream.WriteLine("LINESTRING({0} {1}, {2} {3})", LatLon.from_real(first.Lon), LatLon.from_real(first.Lat),
                            LatLon.from_real(last.Lon), LatLon.from_real(last.Lat));
                    }
                }
            }
        }

        static ICollection<Street> ImportFromRaw(string[] directories, string fileName, Rectangle? restrictToArea)
        {
            Set<Street> streets = new Set<Street>();
            // Uses the same extension rule as the index import, so roads.RAW is kept and roads
            // becomes roads.raw.
            string rawFileName = Path.GetExtension(fileName).ToLower() == ".raw" ? fileName : String.Format("{0}.raw", fileName);
            foreach (var directory in directories)
            {
                try
                {
                    string file = Path.Combine(directory, rawFileName);
                    using (var stream = File.OpenRead(file))
                    {
                        using (var reader = new BinaryReader(stream))
                        {
                            // A record cut short is reported as a corrupted file, with its path.
                            // For example, a 7-byte file yields one 5-byte record and then fails
                            // while reading the next offset.
                            try
                            {
                                // Each record is a 4-byte offset followed by one byte that is read
                                // and discarded.
                                while (stream.Position < stream.Length)
                                {
                                    uint offset = reader.ReadUInt32();
                                    reader.ReadByte();
                                    var featureInfo = new FeatureInfo {
                                                                  file = 0,
                                                                  offset = offset
                                                              };
                                    streets.Add(GBMarshalHelper.QueryStreet(featureInfo));
                                }
                            }
                            catch (EndOfStreamException)
                            {
                                throw new EndOfStreamException(String.Format("Unable to import from {0} - file is corrupted", file));
                            }
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                }
            }
            return streets;
        }

        static void ExportToRaw(string fileName, ICollection<Street> streets)
        {
            // Writes, for every link of every street, its link offset followed by its link number,
            // with no header or count.
            string idxFileName = String.Format("{0}.raw", fileName);
            // Create truncates any existing file, so no stale trailing bytes remain.
            using (var stream = File.Create(idxFileName))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    foreach (var street in streets)
                    {
                        foreach (var link in street.Links)
                        {
                            writer.Write(link.linkid.offset);
                            writer.Write(link.linkno);
                        }
                    }
                }
            }
        }
    }
}
