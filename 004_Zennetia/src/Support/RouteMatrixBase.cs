namespace Support
{
    /// <summary>Common base of the route matrix implementations (local network, GeoStream server).</summary>
    internal abstract class RouteMatrixBase
    {
    }
}
