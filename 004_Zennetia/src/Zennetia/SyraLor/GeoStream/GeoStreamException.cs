/*
 * Exception carrying an HTTP status code. The message-only constructor leaves StatusCode at the
 * enum's zero default.
 */
using System;
using System.Net;

namespace Zennetia.SyraLor.GeoStream
{
    public class GeoStreamException : Exception
    {
        public HttpStatusCode StatusCode;

        public GeoStreamException(string msg) : base(msg) { }
        public GeoStreamException(string msg, HttpStatusCode statusCode) : base(msg)
        {
            StatusCode = statusCode;
        }

    }
}
