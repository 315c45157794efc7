namespace Zennetia.SyraLor.Navigation
{
    /// <summary>
    /// An IGps that contains another IGps.
    /// </summary>
    public interface IGpsWrapper : IGps
    {
        /// <summary>
        /// The inner IGps
        /// </summary>
        IGps InnerGps { get; }
    }
}
