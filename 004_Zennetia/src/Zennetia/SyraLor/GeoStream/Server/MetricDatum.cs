namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>One value a statistics reporter publishes: its key, the value and its unit.</summary>
    public class MetricDatum
    {
        public string Key { get; set; }
        public double Value { get; set; }
        public string Unit { get; set; }
    }
}
