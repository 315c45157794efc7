using System.Drawing;
using System.Net;
using System.Web;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Represents a Tile. Contains both Request and Responses.
    /// </summary>
    public interface ITile
    {
        /// <summary>
        /// Gets the Http request.
        /// </summary>
        /// <returns>A System.Web.HttpRequest.</returns>
        HttpRequest Request { get; }

        /// <summary>
        /// Gets the Http response.
        /// </summary>
        /// <returns>A System.Web.HttpResponse.</returns>
        HttpResponse Response { get; }

        /// <summary>
        /// Add an HTTP header to an HTTP response.
        /// </summary>
        /// <param name="name">The name of the HTTP header to append.</param>
        /// <param name="value">The value of the HTTP header to append.</param>
        void ResponseAppendHeader(string name, string value);

        /// <summary>
        /// Writes the output to the HTTP response.
		/// </summary>
        /// <param name="imageBytes">Image bytes.</param>
        /// <param name="offset">Offset of the first byte from the imageBytes.</param>
        /// <param name="count">Byte count.</param>
        void ResponseWriteToOutput(byte[] imageBytes, int offset, int count);

        /// <summary>
        /// Writes a file directly to an HTTP response output stream.
        /// </summary>
        /// <param name="filename">The name of the file to write to HTTP response.</param>
        void ResponseTransmitFile(string filename);

        /// <summary>
        /// Gets value indicating whether output to HttpResponse is still buffered or flushed.
        /// </summary>
        bool ResponseIsClientConnected { get; }
		
        /// <summary>
        /// Sets or gets header message Expires.
        /// </summary>
        int ResponseExpires { get; set; }

        /// <summary>
        /// Gets or sets the Cache-Control policy for this System.Web.HttpCachePolicy.
        /// </summary>
        string ResponseCacheControl { get; set; }

        /// <summary>
        /// Gets the caching policy (expiration time, privacy policy, validation clauses, and so on) of a Web page.
        /// </summary>
        HttpCachePolicy ResponseCaching { get; }
		
        /// <summary>
        /// Gets or sets the HTTP MIME type of the output stream.
        /// </summary>
        string ResponseContentType { get; set; }
		
        /// <summary>
        /// Prepares error message to be sent to client
        /// </summary>
        /// <param name="ex">Exception thrown within Geostream Server</param>
        void RespondErrorMessage(System.Exception ex);

        /// <summary>
        /// Prepares error message to be sent to client
        /// </summary>
        /// <param name="message">Error message to be sent</param>
        /// <param name="httpStatusCode">HTTP status code to be sent</param>
        void RespondErrorMessage(string message, HttpStatusCode httpStatusCode);

        /// <summary>
        /// Fetches the server layer parameters using parameter source, constructs a supertile with
        /// default style and provided parameters.
        /// </summary>
        SuperTile GenerateSuperTile(TileParams tileParams, MapStyle style, System.Collections.Generic.Dictionary<string, float> parameters, TileRequestType reqT, string wmsLayer, MapType mapType, IMapRenderer renderer, TileCacheSettings cacheSettings);

        /// <summary>
        /// Sets style object on new supertile and use provided other supertile to slice from.
        /// </summary>
        SuperTile GenerateSuperTile(MapStyle style, TileCacheSettings cacheSettings, SuperTile[] superTiles);

        /// <summary>
        /// Writes an HTTP bitmap to a response stream
        /// </summary>
        /// <param name="bmp">The HTTP bitmap being written to the response</param>
        void WritePNGToResponse(Bitmap bmp);

        /// <summary>
        /// Writes an HTTP bitmap to a response stream replacing its output.
        /// </summary>
        /// <param name="bmp">The HTTP bitmap being written to the response stream</param>
        /// <param name="imageSizeBytes">Returns the size of the resulting image in bytes</param>
        void WritePNGToResponse(Bitmap bmp, out int imageSizeBytes);
        
    }
}
