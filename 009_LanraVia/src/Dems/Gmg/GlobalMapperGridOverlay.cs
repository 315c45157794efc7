using System;

using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.IO;
using System.Linq;
using System.Text;


namespace LanraVia.Dems.Gmg
{
    /// <summary>
    /// Pack = 1 keeps the struct byte-for-byte equal to the file header (91 bytes, no padding);
    /// field order and types must not change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct PackedHeader_t
    {
        public int mHeaderSize;
        public UInt32 mMagicNumber;
        public Double mMinX;           // Top left X coordinate in projected space
        public Double mMaxY;           // Top left Y coordinate in projected space
        public Double mPixelSizeX;     // Pixel size in X (as determined by projected units and scale factor)
        public Double mPixelSizeY;     // Pixel size in Y (as determined by projected units and scale factor)
        public Int32 mImageWidth;      // Width in pixels
        public Int32 mImageHeight;     // Height in pixels
        public Byte mTilePowerX;      // 1 << mTilePowerX is width of a tile 
        public Byte mTilePowerY;      // 1 << mTilePowerY is height of a tile 
        public SByte mElevUnits;
        public Int32 mMinZ;           // Minimum Z value in this file
        public Int32 mMaxZ;           // Maximum Z value in this file
        public UInt32 mProjOffset;     // Offset of the (optional) projection string 
        public UInt32 mProjSize;       // Size of the (optional) projection string 
        public UInt32 mLayerTableOffset;    // Offset to the layer table
        public UInt32 mLayerTableSize;      // Size of the layer table
        public UInt32 mLayerTableRecSize;   // Size of each layer record
        public UInt32 mTileSizeTableOffset; // Offset to the tile size table
        public UInt32 mTileSizeTableRecSize;// Record size of the tile size table
        public UInt32 mTileTableOffset;     // Offset to the start of the tile table
    };

    /// <summary>
    /// 13 bytes with Pack = 1; the record size in the file may differ, see LoadHeader.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct PackedLayer_t
    {
        public Byte mShift;            // How much to shift from the top layer to get to this layer
        public UInt32 mFirstTileIdx;    // Index of the first tile for this layer
        public UInt32 mTilesPerRow;     // Number of tiles per row
        public UInt32 mTilesPerCol;     // Number of tiles per column
    };

    /// <summary>
    /// Codes follow declaration order: eTileConstant = 0 through eTileDeltaPacked = 14; inserting a
    /// value shifts every later code.
    /// </summary>
    enum TileType_t8
    {
        eTileConstant,
        eTileEmpty,
        eTile1Bit,
        eTile4Bit,
        eTile8Bit,
        eTile16Bit,
        eTile32Bit,
        eTile32BitFloat,
        eTile8BitNoDataRuns,
        eTile16BitNoDataRuns,
        eTileMinAndNoDataRuns,
        eTile8BitRLE,
        eTile16BitRLE,
        eTile32BitRLE,
        eTileDeltaPacked,
        eNumTileTypes
    };

    /// <summary>
    /// Not read from the file directly; filled field by field from PackedLayer_t, and mTileData
    /// stays null here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ResLayer_t
    {
        public Byte mShift;            // How much to shift from the top layer to get to this layer
        public UInt32 mFirstTileIdx;    // Index of the first tile for this layer
        public UInt32 mTilesPerRow;     // Number of tiles per row
        public UInt32 mTilesPerCol;     // Number of tiles per column
        public Int32[][] mTileData;     // 2d array containing the actual tiles
    }
    // *************************************************************************
    // Rectangle2D
    // *************************************************************************
    // Simple class to store some basic rectangle information
    // *************************************************************************
    internal class Rectangle2D
    {
        public double left;
        public double bottom;
        public double right;
        public double top;
        public void setPoints(double _left, double _bottom, double _right, double _top)
        {
            left = _left;
            bottom = _bottom;
            right = _right;
            top = _top;
        }
    }

    // *************************************************************************
    // GMException 
    // *************************************************************************
    // Error exception class
    internal class GMException : Exception
    {
        /// <summary>
        /// The text is returned by what(); it is not passed to the base Message, and the args are
        /// not formatted into it.
        /// </summary>
        string str;
        public GMException(string fmt, params object[] args) //Format for string and arguments it on
            : base()
        {
            str = fmt;
        }
        public string what()
        {
            return str;
        }
    };

    /// <summary>
    /// Reads by seeking within the given stream, which this class disposes.
    /// </summary>
    class MemoryMappedFile_t : IDisposable
    {
        private Stream stream;
        public int gFileOffset;
        UInt32 lastoffset_ushort;

        public MemoryMappedFile_t(Stream filestream)
        {
            stream = filestream;
            gFileOffset = 0;
        }

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Dispose(); // close file
                stream = null;
            }
        }

        public void ReadBytes(UInt32 offset, Byte[] buffer)
        {
            stream.Seek(offset, SeekOrigin.Begin );
            stream.Read(buffer, 0, buffer.Length);
        }

        public string ReadString(UInt32 offset, UInt32 size)
        {
            Byte[] b = new byte[size];
            ReadBytes(offset, b);
            return Encoding.UTF8.GetString(b, 0, b.Length);
        }

        public UInt16 ReadUShort(UInt32 offset)
        {
            // The Seek is skipped when this offset is exactly 2 past the previous one, because the
            // stream already sits there. Unsigned wrap makes any backward offset differ from 2.
            // This relies on no other read happening between consecutive calls.
            if ((offset - lastoffset_ushort) != 2)
            { //we can still just read forward for next uint.
                stream.Seek(offset, SeekOrigin.Begin);
            }
            lastoffset_ushort = offset;

            var buffer = new byte[2];
            stream.Read(buffer, 0, 2);

            // Little-endian: bytes 0x34, 0x12 give 0x1234.
            return (UInt16)(buffer[0] + (buffer[1] << 8));
        }

        /// <summary>
        /// A size of 0 reads the whole struct. A smaller size reads only a prefix and leaves the
        /// rest zero; the buffer is always at least the struct size, so marshaling never reads past
        /// it. Example: a 9-byte layer record fills mShift and mFirstTileIdx, and the other fields
        /// stay 0.
        /// </summary>
        public T ReadStruct<T>(UInt32 offset, int size) where T : struct
        {
            //size is optional.
            int structsize = Marshal.SizeOf(typeof(T));
            if (size == 0)
            {
                size = structsize;
            }
            Byte[] buffer = new Byte[Math.Max(size, structsize)];
            stream.Seek(offset, SeekOrigin.Begin);
            stream.Read(buffer, 0, size);

            return ByteArrayToStructure<T>(buffer);

        }

        unsafe private T ByteArrayToStructure<T>(byte[] bytes) where T : struct
        {
            // Pinned so the pointer stays valid while marshaling.
            fixed (byte* p = &bytes[0])
            {
                return (T)Marshal.PtrToStructure((IntPtr)p, typeof(T));
            }
        }
    } // CMemoryMappedFile

    /// <summary>
    /// the class to export
    /// </summary>
    public partial class GlobalMapperGridOverlay : IDisposable
    {
        class TileCacheEntry_t
        {
            public float[] mData ;     // The 2d tile stored as a series of floats
            public Int32 mStartCol;    // The start column for this tile data, may not be mStartCol*mTileWidth since tiles may be clipped at the edge
            public Int32 mStartRow;    // The start row for this tile data, may not be mStartRow*mTileHeight since tiles may be clipped at the edge
        };
        private List< ResLayer_t> mResLayerList = new List<ResLayer_t>();  // All the data associated with each resolution layer
        private ResLayer_t mCurResLayer;            // The current resolution layer being used
        private ResLayer_t mLastDrawnResLayer;      // Resolution layer from almost rendered
        private MemoryMappedFile_t mFile;                       // The memory mapped file handle
        private long mFileOffset;
        private string mFilename;                   // Filename to the .gmg elevation
        private bool mLoaded;                        // Has the file been loaded yet?
        private Double [] mModelTiePoints = new Double [6];           // Model tie points
        private double [] mPixelScale = new double[2];             // Pixel scale in X and Y
        private Int32 mElevUnits;                    // Elevation value units passed to callback
        private Int32 mImageWidth, mImageHeight;     // Image width and height
        private Byte mTilePowerX, mTilePowerY;       // Width and height of a tile in power of 2
        private UInt32 mTileSamples;                  // Number of samples per tile total
        private const Int32 mcNoDataValue = 0x7FFFFFFF; // Internal use only for int data values
        /// <summary>
        /// The float sentinel for no-data samples, checked in GetElevation.
        /// </summary>
        private const float mcNoDataValueFloat = -2147483648f; // Internal use only for float data values
        private string mProjection;                  // Projection string if available
        private Dictionary<UInt32, TileCacheEntry_t > mTileCache;   // Tiles stored in memory when in use by this program
        /// <summary>
        /// 2 MiB (2097152 bytes) budget for cached tile data.
        /// </summary>
        const Int32 MAX_TILE_CACHE_SIZE = 0x200000;
        private UInt32 mTileCacheSize;

        private float mMaxSampleValue;               // Maximum sample value
        private float mMinSampleValue;               // Minimum sample value
        List<Tuple<UInt32, int>> mTileInfoList = new List<Tuple<UInt32, int>>(); // Tile offset and size list

        double mMetersPerPixel;                      // Representative GSD of the imagery

        private Rectangle2D d_boundingRect = new Rectangle2D();

        /// <summary>
        /// Reads nothing; Load must succeed before elevations are available.
        /// </summary>
        public GlobalMapperGridOverlay(Stream filestream)
        {
            mElevUnits = 0;
            mImageHeight = 0;
            mImageWidth = 0;
            mMaxSampleValue = (float)0.0;
            mMetersPerPixel = 0.0;
            mMinSampleValue = (float)0.0;
            mTileCache = new Dictionary<uint, TileCacheEntry_t>();
            mTileCacheSize = 0;
            mTilePowerX = 0;
            mTilePowerY = 0;
            mTileSamples = 0;


            mFile = new MemoryMappedFile_t(filestream);
        }

        public void Dispose()
        {
            if (mFile != null)
            {
                mFile.Dispose();
            }
            mFile = null;
        }

        /// <summary>
        /// Get basic map information for this GMG/GMQ file
        /// </summary>
        public MapsInfo GetInfo()
        {
            MapsInfo mapInfo = new MapsInfo();
            mapInfo.iWidthPixels = mImageWidth;
            mapInfo.iHeightPixels = mImageHeight;
            mapInfo.iTileWidthPixels = (1 << mTilePowerX);
            mapInfo.iTileHeightPixels = (1 << mTilePowerY);
            // Ceiling division: width 1000 with 256-pixel tiles gives 4 tiles.
            mapInfo.iWidthInTiles = (mapInfo.iWidthPixels + mapInfo.iTileWidthPixels - 1) / mapInfo.iTileWidthPixels;
            mapInfo.iHeightInTiles = (mapInfo.iHeightPixels + mapInfo.iTileHeightPixels - 1) / mapInfo.iTileHeightPixels;
            mapInfo.szProjection = mProjection;
            mapInfo.fTmScaleX = mPixelScale[0];
            mapInfo.fTmScaleY = mPixelScale[1];
            mapInfo.afCoeff[0, 0] = this.mModelTiePoints[3];
            mapInfo.afCoeff[0, 1] = this.mModelTiePoints[4];
            // These come from CalculateBoundingRect, in the header's coordinate units.
            mapInfo.north = d_boundingRect.top;
            mapInfo.west = d_boundingRect.left;
            mapInfo.south = d_boundingRect.bottom;
            mapInfo.east = d_boundingRect.right;
            mapInfo.iElevationUnits = mElevUnits;

            mapInfo.mMaxSampleValue = mMaxSampleValue;
            mapInfo.mMinSampleValue = mMinSampleValue;

            return mapInfo;
        }

        /// <summary>
        /// Any exception yields false and leaves mLoaded unset, so GetElevationMeter then returns
        /// Error.
        /// </summary>
        public bool Load()
        {
            try
            {
                PackedHeader_t hdr = new PackedHeader_t();

                if (!LoadHeader(ref hdr))
                {
                    throw new GMException("Unable to load header information.");
                }

                // Must follow LoadHeader, since it needs the tie points, pixel scale and image
                // size.
                CalculateBoundingRect();

                // Finish initialization of the class and allocate buffers
                mTileCacheSize = mResLayerList[0].mTilesPerRow * 2;

                UInt32 bytes = mTileSamples * sizeof(Single);

                if ((bytes * mTileCacheSize) < MAX_TILE_CACHE_SIZE)
                {
                    mTileCacheSize = MAX_TILE_CACHE_SIZE / bytes; //can't be bigger than dem size
                    mTileCacheSize = mTileCacheSize > 2 ? mTileCacheSize : 2;
                }

                // Load the tile index
                this.LoadTileIndex(hdr, this.mTileInfoList);

                // Optionally load the projection string
                if (hdr.mProjSize > 0)
                {
                    // When the projection size is 0, mProjection stays null.
                    this.mProjection = this.mFile.ReadString(hdr.mProjOffset, hdr.mProjSize);
                }

                this.mLoaded = true;
            }
            catch (GMException ge)
            {
                return false;
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Return elevation in meters
        /// </summary>
        public ElevationResult GetElevationMeter(double lat, double lon, ref float aElev)
        {
            if (this.mLoaded)
            {

                // (0, 0) returns Ok with 0 without a lookup, so a real sample at that point is
                // never read.
                if (lat == 0 && lon == 0)
                {
                    aElev = 0;
                    return ElevationResult.Ok;
                }
                // The inputs are compared directly with the header's top-left coordinates, so they
                // must be in the same units. Example: minX 10, pixel 0.001, lon 10.0025 gives x =
                // 2.5, which becomes column 2.
                double x = (lon - mModelTiePoints[3]) / mPixelScale[0];
                double y = (mModelTiePoints[4] - lat) / mPixelScale[1];

                // The cast truncates toward zero, so x in (-1, 0) becomes 0 and the point is
                // looked up instead of being out of bounds.
                var ix = (Int32)x;
                var iy = (Int32)y;
                var retVal = this.GetElevation(iy, ix, ref aElev);

                if (retVal == ElevationResult.Ok)
                {
                    // Units 1 and 2 are scaled to meters; any other value is returned unscaled.
                    if (this.mElevUnits == 0)
                    {
                        // Elevation in meters callback is in meters
                    }
                    else if (this.mElevUnits == 1)
                    {
                        // Elevation in decimeters callback is in meters
                        aElev /= 10f;
                    }
                    else if (this.mElevUnits == 2)
                    {
                        // Elevation in centimeters, callback is in meters
                        aElev /= 100f;
                    }
                }
                else
                {
                    // Error return
                    aElev = 0;
                }

                return retVal;
            }
            return ElevationResult.Error;
        }
        /// <summary>
        /// Example: 0xB6, index 2, count 3 gives 0b101 = 5. The count must stay below 32, because
        /// the int shift count wraps.
        /// </summary>
        UInt32 Getubits(UInt32 theCurValue, Int32 theBitIndex, Int32 theBitCount)
        {
            // Copy out the bits we are interested in
            var tmp = theCurValue >> theBitIndex;

            // Figure out what the bit mask is:
            var bitmask = (1 << theBitCount) - 1;

            // Mask the bits we are not interested in:
            return (UInt32)(tmp & bitmask);
        }

        void CalculateBoundingRect()
        {
            // Get top left and lower right points using tie points
            // Tie points are at 0.5, 0.5 corner center of pixel, so subtract 0.5 to get actual range of the data
            double left, top;
            double right, bottom;
            double G1 = mModelTiePoints[0];
            double G2 = mModelTiePoints[1];

            // Example: minX 100, pixel 10, width 50 gives left 95 and right 595.
            left = mModelTiePoints[3] - G1 * mPixelScale[0];
            top = mModelTiePoints[4] + G2 * mPixelScale[1];
            right = left + mImageWidth * mPixelScale[0];
            bottom = top - mImageHeight * mPixelScale[1];

            d_boundingRect.setPoints(left, bottom, right, top);
        }

        ElevationResult GetElevation(Int32 aRow, Int32 aCol, ref float aElev)
        {
            // Very similar to getPixelValue but it does not interpolate between lowest detailed pixels
            aElev = mcNoDataValueFloat;

            // Bounds checking
            if (aRow < 0 || aRow >= mImageHeight || aCol < 0 || aCol >= mImageWidth)
            {
                // Bounds are checked at full resolution, before the layer shift.
                return ElevationResult.OutOfBounds;
            }

            // Get the row & col at the current resolution level
            aRow >>= mCurResLayer.mShift;
            aCol >>= mCurResLayer.mShift;

            // If not in the cache, read it
            UInt32 tileIdx = (UInt32)(aRow >> mTilePowerY) * mCurResLayer.mTilesPerRow + (UInt32)(aCol >> mTilePowerX);
            // Example: 256-pixel tiles, row 600, col 300, 4 tiles per row: 2 * 4 + 1 = 9, plus the
            // layer's first tile index.
            tileIdx += mCurResLayer.mFirstTileIdx;
            TileCacheEntry_t pcE = null;
            if (!mTileCache.ContainsKey(tileIdx))
            {
                pcE = new TileCacheEntry_t();
                pcE.mData = new float[mTileSamples];
                unsafe
                {
                    fixed (float *pd = & pcE.mData[0])
                    {
                        // Load the tile into memory
                        this.LoadTile(tileIdx, pd);
                    }
                }

                // Store the starting row and column in this tile
                pcE.mStartCol = (aCol >> mTilePowerX) << mTilePowerX;
                // Tile origin: the row rounded down to a multiple of the tile height, e.g. 600
                // becomes 512.
                pcE.mStartRow = (aRow >> mTilePowerY) << mTilePowerY;

                // Add the tile into the cache
                if (mTileCache.Count >= mTileCacheSize)
                {
                    // When the cache is full it is emptied in one step, so every tile is reloaded
                    // on next use.
                    mTileCache.Clear();
                }
                mTileCache.Add(tileIdx, pcE);
            }
            else
            {
                pcE = mTileCache[tileIdx];
            }

            // Offset into the current tile
            Int32 rowOffset = aRow - pcE.mStartRow;
            Int32 colOffset = aCol - pcE.mStartCol;
            // Row-major layout within the tile, with a row stride equal to the tile width.
            Int32 finalOffset = (rowOffset << mTilePowerX) + colOffset;

            // Find the color/elevation value
            aElev = pcE.mData[finalOffset];

            // Handle NODATA specially
            if (aElev == mcNoDataValueFloat)
            {
                // The stored float is compared exactly against the no-data sentinel.
                return ElevationResult.NoValue;
            }

            return ElevationResult.Ok;
        }

        /// <summary>
        /// Decodes a delta-packed tile. A 4-bit header plus 4 gives the delta width (4–19 bits).
        /// Each sample after the first is a direction bit plus a delta. Odd rows are written right
        /// to left.
        /// </summary>
        unsafe void LoadDeltaPackedTile(Byte* aTileData, float* aDataBuf, Int32 aStartVal)
        {
            *aDataBuf = aStartVal;

            // Sample 0 is aStartVal, which is why r = 0, c = 0 is skipped below.
            Byte bitIdx = 0;

            // Example: header bits 0101 (5) give 9-bit deltas.
            uint bitCount = this.ReadBitsFromBuffer(ref aTileData, ref bitIdx, 4) + 4;

            UInt32 dirBit, bitSample, hold;
            UInt32 maxBitSample = (((UInt32)1 << (Int32)bitCount) - 1);
            Int32 curVal = aStartVal;

            // Serpentine order: with a 4-wide tile, row 1 col 0 lands at index 4 + 4 - 0 - 1 = 7.
            for (UInt32 r = 0; r < (1 << mTilePowerY); r++)
            {
                for (UInt32 c = 0; c < (1 << mTilePowerX); c++)
                {
                    if ((r == 0) && (c == 0))
                        continue;

                    // Read in a directional bit.  0 means subtract, 1 means add
                    dirBit = this.ReadBitsFromBuffer(ref aTileData, ref bitIdx, 1);

                    // Read in the delta
                    bitSample = this.ReadBitsFromBuffer(ref aTileData, ref bitIdx, (Byte)bitCount);

                    // An all-ones delta means "continue": more chunks are read and added until one
                    // is not all ones. Example with 4 bits: 15, 15, 3 gives a delta of 33.
                    if (bitSample == maxBitSample)
                    {
                        do
                        {
                            hold = this.ReadBitsFromBuffer(ref aTileData, ref bitIdx, (Byte)bitCount);
                            bitSample += hold;
                        } while (hold == maxBitSample);
                    }

                    // A direction bit of 1 subtracts and 0 adds.
                    if (dirBit != 0)
                        curVal -= (Int32)bitSample;
                    else
                        curVal += (Int32)bitSample;

                    // Transpose for raster writing
                    UInt32 tOutIndex = (r << mTilePowerX); //Only needs col set for transpose
                                                           //Case 1: isOdd = even row
                                                           //Case 2: isOdd = odd row - even column
                                                           //both need same row writing
                    tOutIndex += ((r & 1) != 0) ? ((UInt32)1 << mTilePowerX) - c - 1 : c;

                    *(aDataBuf + tOutIndex) = curVal;
                }
            }
        }


        /// <summary>
        /// Set by LoadHeader from the magic number.
        /// </summary>
        public bool NeedActivation { get; private set; }
        unsafe bool LoadHeader(ref PackedHeader_t aHdr)
        {
            // The caller passes a new struct, so mHeaderSize is 0 here and ReadStruct reads the
            // full 91-byte header.
            aHdr = mFile.ReadStruct<PackedHeader_t>(0, aHdr.mHeaderSize);

            // These are in meters, projected coordinates (like UTM)
            // Corners are at 0.5, 0.5 since it is the center of the pixel
            this.mModelTiePoints[0] = 0.5;
            // Tie points sit at pixel centres (0.5, 0.5); CalculateBoundingRect uses this to reach
            // the outer edges.
            this.mModelTiePoints[1] = 0.5;
            this.mModelTiePoints[2] = 0;
            this.mModelTiePoints[3] = aHdr.mMinX;   // Top left X in projected units
            this.mModelTiePoints[4] = aHdr.mMaxY;   // Top left Y in projected units
            this.mModelTiePoints[5] = 0;
            this.mPixelScale[0] = aHdr.mPixelSizeX; // Dimensions of a sample in X
            this.mPixelScale[1] = aHdr.mPixelSizeY; // Dimensions of a sample in Y

            this.mElevUnits = aHdr.mElevUnits;
            this.mImageWidth = aHdr.mImageWidth;
            this.mImageHeight = aHdr.mImageHeight;
            // Checked before the shift below: a sum of 32 or more would overflow 1u << sum.
            if (aHdr.mTilePowerX + aHdr.mTilePowerY >= 32)
            {
                return false;
            }
            this.mTilePowerX = aHdr.mTilePowerX;
            this.mTilePowerY = aHdr.mTilePowerY;
            this.mTileSamples = (UInt32)1 << (this.mTilePowerX + this.mTilePowerY);
            this.mMinSampleValue = aHdr.mMinZ;
            this.mMaxSampleValue = aHdr.mMaxZ;

            // Calculate the dimensions of the lowest detailed level
            if ((aHdr.mLayerTableRecSize > 0) && (aHdr.mLayerTableSize > 0))
            {
                // Read the table
                UInt32 recordCount = aHdr.mLayerTableSize / aHdr.mLayerTableRecSize;

                // Integer division drops a trailing partial record; e.g. 40 / 13 gives 3 records.
                if (recordCount == 0)
                {
                    return false;
                }

                for (UInt32 idx = 0; idx < recordCount; idx++)
                {
                    // Reads min(13, record size) bytes: larger records are read only for their
                    // first 13 bytes, and smaller ones leave the tail fields zero.
                    var loadSize = sizeof(PackedLayer_t) < aHdr.mLayerTableRecSize ? (UInt32)sizeof(PackedLayer_t) : aHdr.mLayerTableRecSize;
                    PackedLayer_t packedLayer = this.mFile.ReadStruct<PackedLayer_t>(aHdr.mLayerTableOffset + idx * aHdr.mLayerTableRecSize, (int)loadSize);
                    ResLayer_t resLayer = new ResLayer_t();

                    resLayer.mShift = packedLayer.mShift;
                    resLayer.mFirstTileIdx = packedLayer.mFirstTileIdx;
                    resLayer.mTilesPerCol = packedLayer.mTilesPerCol;
                    resLayer.mTilesPerRow = packedLayer.mTilesPerRow;
                    this.mResLayerList.Add(resLayer);
                }

                // Layer 0 is used for every lookup and for cache sizing.
                this.mCurResLayer = this.mResLayerList[0];
                this.mLastDrawnResLayer = this.mCurResLayer;
            }
            else
            {
                return false;
            }

            // Two magic values are accepted; the second also sets NeedActivation. This check runs
            // only after the layer table is read, so mResLayerList may already be filled when the
            // header is rejected.
            UInt32 magic = 195934928;
            var magic2 = magic + 1;
            this.NeedActivation = (aHdr.mMagicNumber == magic2) ? true : false;

            return ((aHdr.mMagicNumber == magic) || (this.NeedActivation == true)) ? true : false;
        }


        // We pass the destination pointer as the first argument instead of the source pointer because that's what google does:
        // http://src.chromium.org/viewvc/chrome/trunk/src/third_party/cld/base/basictypes.h?revision=16032&view=markup
        unsafe void Memcpy(Int32* dst, Byte* src, Int32 count)
        {
            // The count is in bytes, not elements; all the overloads copy bytes the same way.
            var out_char = (Byte*)dst;
            while (count-- != 0)
            {
                *out_char++ = *src++;
            }
        }
        unsafe void Memcpy(UInt32* dst, Byte* src, Int32 count)
        {
            var out_char = (Byte*)dst;
            while (count-- != 0)
            {
                *out_char++ = *src++;
            }
        }
        unsafe void Memcpy(Single* dst, Byte* src, Int32 count)
        {
            var out_char = (Byte*)dst;
            while (count-- != 0)
            {
                *out_char++ = *src++;
            }
        }
        unsafe void Memcpy(UInt16* dst, Byte* src, Int32 count)
        {
            var out_char = (Byte*)dst;
            while (count-- != 0)
            {
                *out_char++ = *src++;
            }
        }
        /// <summary>
        /// Tile sizes are stored minus one as ushorts, and tiles lie back to back from
        /// mTileTableOffset. Example: entries 99 and 199 give tiles at T (100 bytes) and T + 100
        /// (200 bytes). Sizes range from 1 to 65536.
        /// </summary>
        void LoadTileIndex(PackedHeader_t aHdr, List< Tuple<UInt32, Int32>> aTileInfoList)
        {
            // Counts tiles across all layers, since the tables cover every layer.
            UInt32 totalTiles = 0;

            // Figure out the total number of tiles
            Int32 i;
            for (i = 0; i < this.mResLayerList.Count; i++)
            {
                totalTiles += this.mResLayerList[i].mTilesPerCol * this.mResLayerList[i].mTilesPerRow;
            }

            // Read the tile size table, for each size we read from that table, read one more entry from the tile offset table
            UInt32 tileSizeOffset = aHdr.mTileSizeTableOffset;
            UInt32 tileOffset = aHdr.mTileTableOffset;
            for (UInt32 idx = 0; idx < totalTiles; idx++)
            {
                UInt16 packedSize = this.mFile.ReadUShort(tileSizeOffset);
                aTileInfoList.Add(new Tuple<UInt32, Int32>(tileOffset, packedSize + 1));

                tileOffset += ((UInt32)packedSize + 1);
                tileSizeOffset += aHdr.mTileSizeTableRecSize;
            }

        }

        void GetMinMaxSampleValue(ref float aMin, ref float aMax)
        {
            aMin = this.mMinSampleValue;
            aMax = this.mMaxSampleValue;
        }


        // Read Bits From Buffer - This pulls bits from a continuous byte buffer
        unsafe UInt32 ReadBitsFromBuffer(ref Byte* aInputBuf, ref Byte aBitIdx, Byte aNumBits)
        {
            UInt32 bits;
            Byte bitAtBit0;

            bits = 0;
            bitAtBit0 = 0;
            while (aNumBits > 0)
            {
                // Copies at most up to the end of the current byte, so each Getubits call covers
                // 1–8 bits.
                Byte numBitsToCopy = (Byte)(aNumBits < (8 - aBitIdx) ? aNumBits : (8 - aBitIdx));
                UInt32 targetBits = Getubits(*aInputBuf, aBitIdx, numBitsToCopy);

                bits |= targetBits << bitAtBit0;

                aNumBits -= numBitsToCopy;
                aBitIdx += numBitsToCopy;
                bitAtBit0 += numBitsToCopy;
                if (aBitIdx == 8)
                {
                    aBitIdx = 0;
                    ++aInputBuf;
                }
            }

            return bits;
        }

        // Update Overview Tile
        // The caller should already be doing the handling of aDataBuf being NULL since aTileRow & aTileCol is relative to the lowest level of detail
        void UpdateOverviewTile(PackedHeader_t aHdr, ResLayer_t aLayer, Int32[] aDataBuf, uint aTileRow, uint aTileCol)
        {
        }

        IntPtr GetTileDIB(uint uTileX, uint uTileY)
        {
            return IntPtr.Zero;
        }




    }
}
