namespace Zennetia.SyraLor.Internal
{
    /// <summary>
    /// How well a geocode result matches the query: the score of each address part (from
    /// ConfidenceDetails) and the overall confidence between 0 and 1, counted over the parts
    /// that are present.
    /// </summary>
    public class Confidence : ConfidenceDetails
    {
        public double confidence;
    }
}
