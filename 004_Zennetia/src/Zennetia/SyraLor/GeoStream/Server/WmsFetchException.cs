/*
 * Defines the WebException subtype that the WMS tile renderer throws for failed, timed-out or
 * rejected tile fetches.
 */
namespace Zennetia.SyraLor.GeoStream.Server
{
    [global::System.Serializable]
    internal class WmsFetchException : global::System.Net.WebException
    {

        internal WmsFetchException(string message)
            : base(message)
        {
        }

        internal WmsFetchException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
