using System;

namespace LanraVia.Files
{
    /// <summary>
    /// Implemented by marks that carry file metadata.
    /// </summary>
    public interface IMarkFileProperties
    {
        FileProperties Properties { get; set; }
    }

    /// <summary>
    /// Flag values, so a file can be tagged with more than one subtype. None is zero and therefore
    /// matches no bit.
    /// </summary>
    [Flags]
    public enum Subtype
    {
        None = 0,
        Rastermap = 1,
        Vectormap = 2,
        Dem = 4,
        MarksImport = 8,
        Qv5db = 0x10,
        QvmDb = 0x20,
        Package = 0x40,
        Routing = 0x80,
        Poi = 0x100,
        RenderthemeZip = 0x200,
        OsmPbf = 0x400,
        Symbol = 0x800,
        /// <summary>
        /// This value uses a single bit of its own, so a test with HasFlag matches no other subtype.
        /// </summary>
        Photo = 0x1000,
        RAW = 0x2000,
        Video = 0x4000
    }
}
