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

        // The names the tile page reads: the failure message is kept in CacheKey.
        internal string ErrorMessage { get { return CacheKey; } set { CacheKey = value; } }
        internal System.Net.HttpStatusCode Status { get { return StatusCode; } set { StatusCode = value; } }
        internal System.Drawing.Bitmap CreatedTile { get { return TileBitmap; } set { TileBitmap = value; } }
    }
}
