using System.ComponentModel;

using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// The unit system to display.
    /// </summary>
    [MakeNativeEnum("UnitSystem_gen.h", "UnitSystem", "UnitSystem")]
    public enum UnitSystem
    {
        /// <summary>
        /// Unknown unit system (for initialzing).
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Metric - Kms, Meters etc.
        /// </summary>
        Metric = 1,
        /// <summary>
        /// Imperial - Miles, Feet etc.
        /// </summary>
        [Description("Feet")]
        ImperialFeet = 2,
        /// <summary>
        /// Imperial - Miles, Feet etc.
        /// </summary>
        [Description("Yards")]
        ImperialYards = 3
    }
}
