using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// All possible turn directions.
    /// </summary>
    [JSONSerializeAsInt]
    public enum TurnDirection
    {
        /// <summary>
        /// No direction.
        /// </summary>
        None = 0,
        /// <summary>
        /// Left (counter clockwise).
        /// </summary>
        Left = -1,
        /// <summary>
        /// Right (clockwise).
        /// </summary>
        Right = 1
    }
}
