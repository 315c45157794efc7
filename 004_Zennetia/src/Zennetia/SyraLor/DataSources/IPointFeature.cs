namespace Zennetia.SyraLor.DataSources
{
    /// <summary>
    /// A feature represented by a point.
    /// </summary>
    public interface IPointFeature
    {
        /// <summary>
        /// The location of this feature.
        /// </summary>
        LatLon Location { get; }
    }
}
