/*
 * Builds a cost-matrix request for the "/matrix" path and decodes the response one row at a time.
 * ToXml writes a CostMatrixRq element holding the vehicle, strategy and stops. ReadResponse
 * dispatches on the stream's Format to a binary, JSON or XML reader, and each passes rows to the
 * row delegate as a row index with its costs. After the body is read, candidates are added when
 * the stream reports them on, a network id is present and a candidates callback is set.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;

using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.InternalAPI.Routing;

namespace Support
{
    #region CostMatrixRequest
    internal class CostMatrixRequest : RouteRequestBase
    {
        private LatLon[] m_locations;
        private RoutingStrategy m_strategy;
        private VehicleSpec m_vehicle;
        private Action<int, CostProfile[]> m_rowDelegate;      

        internal CostMatrixRequest(LatLon[] locations, RoutingStrategy strategy, VehicleSpec vehicle, Action<int, CostProfile[]> rowDelegate, Action<RoutingStrategy, VehicleSpec> serialisationCallback, params CostType[] types) : base(types, serialisationCallback)
        {
            this.m_locations = locations;
            this.m_strategy = strategy;
            m_rowDelegate = rowDelegate;
            this.m_vehicle = vehicle;         
        }

        public override int TimeoutMilliseconds
        {
            // The timeout grows linearly with the number of locations: 10 locations give 480000
            // ms, or eight minutes.
            get { return m_locations.Length * 48000; }
        }

        public override string RelativePath
        {
            get { return "/matrix"; }
        }

        public override PlaybackState Format
        {
            get { return PlaybackState.Paused; }
        }

        public LatLon[] Locations
        {
            // Returns a copy of the array, so callers cannot replace entries in the stored
            // locations.
            get { return (LatLon[])m_locations.Clone(); }
        }

        internal override XmlElement ToXml(XmlDocument m_doc)
        {
            XmlElement request = m_doc.CreateElement("CostMatrixRq");
            request.SetAttribute("version", "1.0");

            // Vehicle, strategy and stops are each written into the same CostMatrixRq element, in
            // that order.
            m_vehicle.ToXml(request);
            m_strategy.ToXml(request);
            StopsEncoder.WriteStops(request, m_locations);

            return request;
        }

        internal void ReadCostMatrix(ResultReader reader)
        {
            using (XmlReader m_doc = XmlReader.Create(reader))
            {
                // If the CostMatrixRsp element or its Costs descendant is missing, a seekable
                // stream is parsed again from the start as a document, and an Error root element
                // becomes an exception through ChErrorDecoder. A stream that cannot seek raises a
                // SerializationException instead.
                if (!m_doc.ReadToFollowing("CostMatrixRsp") || !m_doc.ReadToDescendant("Costs"))
                {
                    if (reader.CanSeek)
                    {
                        reader.Position = 0;
                        XmlDocument xml = new XmlDocument();
                        xml.XmlResolver = null;
                        xml.Load(reader);
                        if (xml.DocumentElement.Name.Equals("Error"))
                        {
                            throw ChErrorDecoder.ParseError(xml.DocumentElement);
                        }
                    }
                    else
                    {
                        throw new SerializationException("Error while decoding a response from the CH server.");
                    }
                }
                // Reads one row per location, each expected to hold locations.Length entries, so n
                // locations produce an n-by-n matrix delivered in row order 0 to n-1.
                for (int i = 0; i < m_locations.Length; ++i)
                {
                    m_rowDelegate(i, MatrixSerializer.ReadArrayFromXmlReader(m_doc, m_locations.Length));
                }
            }
        }

        internal override void ReadResponse(ResultReader stream)
        {
            switch (stream.Format)
            {
                case PlaybackState.Paused:
                    ReadBinaryResponse(stream);
                    break;
                case PlaybackState.Playing:
                    StreamReader tmpReader = new StreamReader(stream);
                    string s = tmpReader.ReadToEnd();
                    JsonDocument jo = new JsonDocument(s);
                    ReadJsonResponse(jo);
                    break;
                case PlaybackState.Stopped:
                    ReadCostMatrix(stream);
                    break;
            }  
            if (stream.CandidatesState == SwitchState.On)
            {
                Guid? networkId = stream.NetworkId;
                if (networkId.HasValue && CandidatesCallback != null)
                {
                    stream.Close();
                    AddCandidates(stream.NetworkId.Value, stream.Client);
                }
            }
        }

        internal override void ReadJsonResponse(JsonDocument jo)
        {
            if (jo.Contains("error"))
            {
                throw new ServerException((string)jo["error"]);
            }
        }

        internal override void ReadBinaryResponse(ResultReader stream)
        {
            // Reads one row per location, but each row's index comes from the stream itself, so
            // rows reach the delegate in whatever order the stream holds them.
            int i = 0;
            for (; i < m_locations.Length; ++i)
            {
                int indexOfRow;
                CostProfile[] data = MatrixSerializer.ReadEntries(stream, out indexOfRow);
                m_rowDelegate(indexOfRow, data);
            }
        }
    }
    #endregion
}
