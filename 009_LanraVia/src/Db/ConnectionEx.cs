/*
 * Lets an external data provider, or a GPS device that carries one, appear as a mark in lists next
 * to maps and other containers. It has no child records, and Save does nothing. Whether it is
 * read-only depends only on whether its provider can upload.
 */
using System;
using System.Linq;
using LanraVia.Geo;
using LanraVia.Cyterix;
using LanraVia.Maps;


namespace LanraVia.Db
{
    /// <summary>
    /// Class that wraps an (external data provider) connection as a Mark (container)
    /// It cannot have child records
    /// </summary>
    public class ConnectionEx : IMarkEx
    {
        /// <summary>
        /// constructor for reading a ConnectionEx from the connections table
        /// </summary>
        /// <param name="connection"></param>
        public ConnectionEx(Connection connection) 
        {
            Mark = connection;
            // A new random ID is drawn for each wrapper, so two wrappers around the same
            // connection get different IDs.
            ID = DbExtensions.NewRandomID;
        }

        public ConnectionEx(GpsDevice gpsdevice)
        {
            Mark = gpsdevice;
            // Only this constructor sets the provider. The Connection constructor leaves it unset,
            // and IsReadOnly then gets whatever CanUpload returns for that.
            ExternalDataProvider = gpsdevice.ExternalDataProvider;
            ID = DbExtensions.NewRandomID;
        }

        public EnumsConsts.eDatatypes Datatype => EnumsConsts.eDatatypes.Connection;



        public IExternalDataProvider ExternalDataProvider { get; set; }

        /// <summary>
        /// Nothing is written back from here; connection records are not saved through this
        /// wrapper.
        /// </summary>
        public void Save(bool full_save)
        { 
        }

        /// <summary>
        /// This is decided by the provider's upload ability, not by a viewmodel as other wrappers
        /// do.
        /// </summary>
        public bool IsReadOnly => !DataProviderHelper.CanUpload(ExternalDataProvider);


        public IMark Mark { get; set; }

        public ViewModel Viewmodel { get; set; }

        public Segments Track { get; set; }

        public LocationArea BoundingBox { get; }

        public VectorMap VectorMap { get; set; }

        public bool Hidden { get; set; }

        public string Name2 { get; set; }

        public bool NeedRecalc { get; set; }

        public long ID { get; set; }

        public LocationVector Vector { get; set; }

        public IMarkEx Clone => throw new NotSupportedException();
        public Coordinate Startpoint => throw new NotSupportedException();
        public MouseHit MouseHit { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public void SetVectorStart(Coordinate coo)
        {

        }

        public override string ToString()
        {
            return Mark.Name;
        }

        public int CompareTo(object obj)
        {
            // Sorting is by name. The other object may be another ConnectionEx or a MapEx.
            return Mark.Name.CompareTo(obj is ConnectionEx other ? other.Mark.Name : (obj as MapEx).Mark.Name);
        }
    }
}
