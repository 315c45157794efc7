using System;
using System.IO;
using System.Text;
using System.Xml;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Routing;

namespace Support
{
    /// <summary>
    /// A request to the contraction-hierarchy (routing) server, sent by CalculationDispatcher
    /// through a transport. The request is an XML document (see <see cref="Save"/>); the answer
    /// comes back as XML, JSON or the binary matrix form, and ReadResponse hands it to the
    /// matching reader of the subclass.
    /// </summary>
    internal abstract class ApiRequest
    {
        /// <summary>
        /// Told the routing parameters the server has data for when it answers that it has none
        /// for the ones asked (MissingDataError), so the next request can use them.
        /// </summary>
        private readonly Action<RoutingStrategy, VehicleSpec> configure;

        protected ApiRequest(Action<RoutingStrategy, VehicleSpec> configure)
        {
            this.configure = configure;
        }

        /// <summary>How long the answer may take; negative means no limit.</summary>
        public virtual int TimeoutMilliseconds
        {
            get { return -1; }
        }

        /// <summary>The path of the service on the server, for example "/matrix".</summary>
        public abstract string RelativePath { get; }

        /// <summary>Extra query parameters of the request URL ("name=value&amp;...").</summary>
        public virtual string QueryString
        {
            get { return string.Empty; }
        }

        /// <summary>The form the answer is asked in: Stopped XML, Playing JSON, Paused binary.</summary>
        public virtual PlaybackState Format
        {
            get { return PlaybackState.Stopped; }
        }

        public virtual string HttpMethod
        {
            get { return "POST"; }
        }

        /// <summary>Called with the network id when the server sends route candidates along.</summary>
        internal Action<Guid, CalculationDispatcher> CandidatesCallback { get; set; }

        internal void AddCandidates(Guid networkId, CalculationDispatcher client)
        {
            CandidatesCallback(networkId, client);
        }

        /// <summary>The request element; requests sent without a body (GET) have none.</summary>
        internal virtual XmlElement ToXml(XmlDocument doc)
        {
            throw new NotSupportedException(GetType().Name + " is sent without a request document.");
        }

        /// <summary>Reads an XML answer.</summary>
        internal virtual void ParseResponse(XmlElement response)
        {
            throw new NotSupportedException(GetType().Name + " has no XML answer.");
        }

        /// <summary>Reads a JSON answer.</summary>
        internal virtual void ReadJsonResponse(JsonDocument json)
        {
            throw new NotSupportedException(GetType().Name + " has no JSON answer.");
        }

        /// <summary>Reads a binary answer.</summary>
        internal virtual void ReadBinaryResponse(ResultReader reader)
        {
            throw new NotSupportedException(GetType().Name + " has no binary answer.");
        }

        /// <summary>Reads a raw answer of a GET request.</summary>
        public virtual void ReadContent(Stream stream)
        {
        }

        /// <summary>
        /// Reads the answer in the form it came in. An Error element from the server becomes
        /// its exception; for missing data the parameters offered are passed on first.
        /// </summary>
        internal virtual void ReadResponse(ResultReader reader)
        {
            switch (reader.Format)
            {
                case PlaybackState.Paused:
                    ReadBinaryResponse(reader);
                    break;
                case PlaybackState.Playing:
                    ReadJsonResponse(new JsonDocument(new StreamReader(reader, Encoding.UTF8).ReadToEnd()));
                    break;
                default:
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(reader);
                    if (doc.DocumentElement.Name == "Error")
                    {
                        Exception error = ChErrorDecoder.ParseError(doc.DocumentElement);
                        var missing = error as MissingChDataException;
                        if (missing != null && configure != null && missing.AvailableCHs != null && missing.AvailableCHs.Count > 0)
                        {
                            configure(missing.AvailableCHs[0].Strategy, missing.AvailableCHs[0].VehicleSpec);
                        }
                        throw error;
                    }
                    ParseResponse(doc.DocumentElement);
                    break;
            }
        }

        /// <summary>Writes the request: an XML document whose root is the request element.</summary>
        internal void Save(Stream stream)
        {
            var doc = new XmlDocument();
            doc.AppendChild(ToXml(doc));
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                doc.Save(writer);
            }
        }
    }
}
