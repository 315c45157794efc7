/*
 * Sends several API requests in one XML round trip. Child requests are written in list order
 * inside a BatchRq element, and the children of the BatchRsp reply are handed back to them by
 * position, so list order is what pairs each reply with its request.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;

namespace Support
{
    using Zennetia.SyraLor;
    using Zennetia.SyraLor.Exceptions;

    internal class BatchRequest : ApiRequest
    {
        private List<ApiRequest> requests;

        /// <summary>
        /// The arguments are copied into a new list, so later changes to the passed array do not
        /// affect the batch.
        /// </summary>
        public BatchRequest(params ApiRequest[] requests) : base(null)
        {
            this.requests = new List<ApiRequest>(requests);
        }

        /// <summary>
        /// The batch waits for the sum of its children's timeouts: three requests of 5000 ms give
        /// 15000 ms, and an empty batch gives 0.
        /// </summary>
        public override int TimeoutMilliseconds
        {
            get {
                int count = 0;
                foreach (var request in requests) {
                    count += request.TimeoutMilliseconds;
                }
                return count;
            }
        }

        public override string RelativePath { get { return "/batch"; } }

        internal override XmlElement ToXml(XmlDocument doc)
        {
            var batch = doc.CreateElement("BatchRq");
            foreach (var request in requests) {
                batch.AppendChild(request.ToXml(doc));
            }
            return batch;
        }

        internal override void ParseResponse(XmlElement response)
        {
            // Any other root is decoded as an error body; ParseError only builds the exception, so
            // it is thrown here.
            if (response.Name != "BatchRsp")
                throw ChErrorDecoder.ParseError(response);

            // "*" selects child elements only, so text and comment nodes do not count toward the
            // match.
            var responses = response.SelectNodes("*");
            if (responses.Count != requests.Count)
                throw new SerializationException(string.Format("Incorrect number of responses for batch request. Expected {0} got {1}", requests.Count, responses.Count));

            for (int i = 0; i < requests.Count; i++) {
                requests[i].ParseResponse((XmlElement)responses[i]);
            }
        }

        internal override void ReadJsonResponse(JsonDocument json)
        {
            throw new NotSupportedException("Batch requests cannot be written as JSON.");
        }

        internal override void ReadBinaryResponse(ResultReader reader)
        {
            throw new NotSupportedException("Batch requests cannot be read from JSON.");
        }
    }
}
