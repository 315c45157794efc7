using Support;

namespace Zennetia.SyraLor.Routing
{
    internal partial class IntersectionDescription
    {
        /// <summary>
        /// The names a link side is known by, for CompareLinkNames: every name of the street when
        /// the street is known, otherwise just the name given (which may be null or blank).
        /// </summary>
        private static string[] ExtractNames(ref FeatureInfo street, uint link, string name)
        {
            if (street == FeatureInfo.Empty || street == FeatureInfo.Unknown)
            {
                return new[] { name };
            }
            Street data = GBMarshalHelper.QueryStreet(street);
            if (data == null || data.Names == null || data.Names.Length == 0)
            {
                return new[] { name };
            }
            return data.Names;
        }
    }
}
