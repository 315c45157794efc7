/*
 * Opens a web request to AxiomUri and returns its response body stream, which the caller must
 * dispose.
 */
using System;
using System.IO;
using System.Net;

namespace Support
{
	class HttpTrafficStreamSource : RemoteTransport
	{
		public HttpTrafficStreamSource() { }

		public override Stream Send(TimeSpan timeout, IStreamSerializer serializer)
		{
			var request = WebRequest.Create(AxiomUri);
            return request.GetResponse().GetResponseStream();
		}
	}
}
