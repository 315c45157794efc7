using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Mapping
{
    /// <summary>
    /// The type of label.
    /// </summary>
    [MakeNativeEnum("LabelType.h", "label_type", "LABELTYPE_")]
    internal enum LabelType
    {
        /// <summary>
        /// A point label.
        /// </summary>
        Point = 0,

        /// <summary>
        /// A line label.
        /// </summary>
        Line = 1,

        /// <summary>
        /// A polygon label.
        /// </summary>
        Poly = 2
    }
}
