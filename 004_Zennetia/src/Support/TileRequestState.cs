namespace Support
{
    internal class TileRequestState
    {
        internal System.Drawing.Bitmap TileBitmap;
        internal string CacheKey;
        internal Zennetia.SyraLor.GeoStream.Server.ThreadResult Result;
        /// <summary>
        /// Starts as OK; only a handler that sets another code changes the reported status.
        /// </summary>
        internal System.Net.HttpStatusCode StatusCode = System.Net.HttpStatusCode.OK;
    }
}
