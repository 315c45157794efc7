/*
 * Stores map tiles as files under the tile cache folder and reads them back only while their
 * stored expiry lies in the future. Put encodes the image with the current formatter, then appends
 * UTF-8 JSON metadata holding the expiry and then a 4-byte length of that metadata, so a file is
 * laid out as [image][metadata][int32 metadata length]. TryGet reverses this by reading the
 * trailing length first, working out where the image ends, checking the expiry and only then
 * decoding the image. Reads and writes go through retrying helpers that log each failed attempt
 * and the final failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Serialization;
using Zennetia.SyraLor.Util;

namespace Support
{
    /// <summary>
    /// A simple implementation of the ITileCache interface, the passed in image is cached to disk
    /// using a matching file structure to the default GeoStream image layout.
    /// </summary>
    internal class FileTileCache : ITileCache<Image>
    {
        const int MAX_FILE_OPERATION_ATTEMPTS = 4;
        IImageFormatter imageFormatter = new PngImageFormatter();

        /// <summary>
        /// Creates the tile's parent folder when it is missing, then writes the compiled image,
        /// metadata and length trailer to the path built from the key.
        /// </summary>
        public void Put(String key, DateTime expiry, Image tile)
        {
            String filePath = GetAbsolutePathForKey(key);
            int lastIndexOfSlash = filePath.LastIndexOf("/");
            String directory = filePath.Substring(0, lastIndexOfSlash);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            WriteFile(filePath, Compile(tile, expiry));
        }

        public bool TryGet(String key, out Image tile)
        {
            String filePath = GetAbsolutePathForKey(key);

            // A null stream is treated as a cache miss and falls through to return false with a
            // null tile.
            using (Stream readStream = ReadFile(filePath))
            {
                if (readStream != null)
                {
                    // The lengths come from the end of the file: for a 1000-byte file whose last 4
                    // bytes hold 30, the metadata is bytes 966 to 995 and the image is bytes 0 to
                    // 965.
                    int metadataLength = GetMetaDataLength(readStream);
                    int imageLength = GetImageLength(readStream, metadataLength);

                    // An entry whose expiry is at or before the current local time is a miss, even
                    // though the file is still on disk.
                    if (ReadMetadata(readStream, imageLength, metadataLength).Expiry > DateTime.Now)
                    {
                        tile = ReadImage(readStream, imageLength);
                        return true;
                    }
                }

                tile = null;
                return false;
            }            
        }
        
        /// <summary>
        /// Not implemented in this ITileCache Implementation. Use Put instead.
        /// </summary>
        public void PutWithCreationDate(String key, DateTime creationDate, Image tile)
        {
            throw new NotImplementedException("PutWithCreationDate not implemented. Use Put instead.");
        }

        /// <summary>
        /// Not implemented in this ITileCache Implementation. Use TryGet without creation date parameters instead.
        /// </summary>
        public bool TryGet(String key, DateTime minCreationDate, out Image tile, out DateTime creationDate)
        {
            throw new NotImplementedException("TryGet not implemented. Use TryGet without creation date parameters instead.");
        }

        /// <summary>
        /// Write-only: a null dictionary, a missing "ImageFormatter" entry or an entry of another
        /// type leaves the current formatter, PNG by default, in place.
        /// </summary>
        public Dictionary<String, Object> StreamingParameters
        {
            set
            {
                if (value != null)
                {
                    Object imageFormatterObject = null;
                    value.TryGetValue("ImageFormatter", out imageFormatterObject);
                    if (imageFormatterObject is IImageFormatter)
                    {
                        imageFormatter = (IImageFormatter)imageFormatterObject;
                    }
                }
            }
        }

        void WriteFile(string directory, Stream readStream)
        {
            ILogger geoStreamLog = GeoStreamSettings.GeoStreamLog;

            RetryRunner.Retry(() => CacheFileIO.TryWriteFile(directory, readStream),
                           (ex) => geoStreamLog.Info("Failed to cache tile {0}, retrying...", directory),
                           (ex, attempts) => geoStreamLog.LogException(ex, "Failed to cache tile {0} after {1} attempts", directory, attempts));
        }

        Stream ReadFile(string directory)
        {
            ILogger geoStreamLog = GeoStreamSettings.GeoStreamLog;

            return RetryRunner.Retry<Stream>(() => CacheFileIO.TryReadFile(directory),
                           (ex) => geoStreamLog.Info("Failed to cache tile {0}, retrying...", directory),
                           (ex, attempts) => geoStreamLog.LogException(ex, "Failed to load cached tile {0} from disk cache after {1} attempts", directory, attempts));
        }

        /// <summary>
        /// The write order here fixes the file layout that GetMetaDataLength, GetImageLength,
        /// ReadMetadata and ReadImage depend on, so changing one side means changing the other.
        /// </summary>
        Stream Compile(Image image, DateTime expiry)
        {
            TileMetaData metadata = new TileMetaData { Expiry = expiry };

            string json = JSONFormatter.Serialize(metadata);
            byte[] metadataBytes = Encoding.UTF8.GetBytes(json);
            byte[] metadataLength = BitConverter.GetBytes(metadataBytes.Length);

            MemoryStream writeStream = new MemoryStream();
            // Encoding holds a lock on the Image instance so it cannot run at the same time as
            // other code that locks the same image.
            lock (image)
            {
                imageFormatter.SaveIntoStream(image, writeStream);
            }

            writeStream.Write(metadataBytes, 0, metadataBytes.Length);
            writeStream.Write(metadataLength, 0, metadataLength.Length);

            return writeStream;
        }

        int GetMetaDataLength(Stream stream)
        {
            // The trailer is the last 4 bytes, decoded with BitConverter in the machine's byte
            // order, the same order Compile writes it in.
            return BitConverter.ToInt32(CacheFileIO.Slice(stream, (int)stream.Length - 4, 4), 0);
        }

        int GetImageLength(Stream stream, int metaDataLength)
        {
            return (int)stream.Length - 4 - metaDataLength;
        }

        TileMetaData ReadMetadata(Stream stream, int imageLength, int metadataLength)
        {
            string json = Encoding.ASCII.GetString(CacheFileIO.Slice(stream, imageLength, metadataLength));
            return JSONFormatter.Deserialize<TileMetaData>(json);
        }

        Image ReadImage(Stream stream, int imageLength)
        {
            // The image is decoded into a new Bitmap copy so the tile handed back no longer
            // depends on the stream, which is disposed here.
            using (Stream imageStream = CacheFileIO.GetRange(stream, 0, imageLength))
            {
                using (Bitmap bitmap = new Bitmap(imageStream))
                {
                    return new Bitmap(bitmap);
                }
            }
        }

        String GetAbsolutePathForKey(String key)
        {
            return Path.Combine(RepositoryRegistry.TileCacheFolder, key);
        }
    }    
}
