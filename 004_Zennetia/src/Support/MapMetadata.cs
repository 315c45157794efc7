/*
 * Plain record of map metadata: record and index sizes, bounds, scale and origin values, and
 * count/offset pairs for many tables such as nodes, links, shapes, names and grids. A struct
 * without a StructLayout attribute is laid out sequentially, so the declared field order is its
 * marshaled layout and must not be reordered.
 */
namespace Support
{
    internal struct MapMetadata
    {
        /// <summary>
        /// The first four uints sit at byte offsets 0, 4, 8 and 12, so Bounds starts at offset 16.
        /// </summary>
        public uint RecordCount;
        public uint RecordSize;
        public uint IndexOffset;
        public uint IndexLength;
        public UShortBlock Bounds;
        public double MinLatitude;
        public double MinLongitude;
        public float LatitudeScale;
        public float LongitudeScale;
        public double OriginLatitude;
        public float OriginLongitude;
        public float Elevation;
        public Precision Header;
        public CacheStage Footer;
        public Choice Legend;
        public float Tolerance;
        public float Heading;
        public float Speed;
        public uint Checksum;
        public uint Revision;
        public uint Generation;
        public uint Priority;
        public uint ChunkCount;
        public uint ChunkIndex;
        public uint EntryCount;
        public uint EntryOffset;
        public uint NodeCount;
        public uint NodeOffset;
        public uint LinkCount;
        public uint LinkOffset;
        public uint ShapeCount;
        public uint ShapeOffset;
        public uint NameCount;
        public uint NameOffset;
        public uint TurnCount;
        /// <summary>
        /// reserved0 keeps a four-byte slot between TurnCount and SpeedCount; removing it would
        /// move SpeedCount and every later field back by 4 bytes.
        /// </summary>
        private uint reserved0;
        public uint SpeedCount;
        public uint SpeedOffset;
        public uint RestrictionCount;
        public uint RestrictionOffset;
        public uint ZoneCount;
        public uint ZoneOffset;
        public uint TollCount;
        public uint TollOffset;
        public uint PoiCount;
        public uint PoiOffset;
        public uint GridCount;
        public uint GridOffset;
        /// <summary>
        /// reserved1 through reserved32 are 32 uints, so they hold 32 × 4 = 128 bytes at the end of
        /// the record. Being private, they cannot be set from managed code outside the struct.
        /// </summary>
        private uint reserved1;
        private uint reserved2;
        private uint reserved3;
        private uint reserved4;
        private uint reserved5;
        private uint reserved6;
        private uint reserved7;
        private uint reserved8;
        private uint reserved9;
        private uint reserved10;
        private uint reserved11;
        private uint reserved12;
        private uint reserved13;
        private uint reserved14;
        private uint reserved15;
        private uint reserved16;
        private uint reserved17;
        private uint reserved18;
        private uint reserved19;
        private uint reserved20;
        private uint reserved21;
        private uint reserved22;
        private uint reserved23;
        private uint reserved24;
        private uint reserved25;
        private uint reserved26;
        private uint reserved27;
        private uint reserved28;
        private uint reserved29;
        private uint reserved30;
        private uint reserved31;
        private uint reserved32;
    }
}
