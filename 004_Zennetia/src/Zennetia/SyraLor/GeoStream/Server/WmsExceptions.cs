/*
 * Declares two internal, serializable exceptions derived from WmsFetchException for failed WMS
 * fetches. One adds a fixed prefix to its message, and the other can carry an inner exception.
 */
#region Using Directives

using Zennetia.SyraLor;

#endregion Using Directives

// ReSharper disable CheckNamespace
namespace Zennetia.SyraLor.GeoStream.Server
// ReSharper restore CheckNamespace
{
    #region Using Directives
    
    using System;
    #endregion
    
    [Serializable]
    internal class WmsImageryCacheFetchException : WmsFetchException
    {
        #region Constructors

        /// <summary>
        /// Passes null as the base constructor's inner exception, so this exception never records a
        /// cause.
        /// </summary>
        internal WmsImageryCacheFetchException(String message)
            : base(message, null)
        {
        }

        #endregion Constructors

        #region Public Properties

        public override String Message
        {
            get
            {
                // Builds the prefix on every read; if base.Message is "timeout", callers see
                // "Error fetching Wms Imagery: timeout".
                return "Error fetching Wms Imagery: " + base.Message;
            }
        }

        #endregion Public Properties
    }
    
    [Serializable]
    internal class WmsDataUnavailableException : WmsFetchException
    {
        #region Constructors

        internal WmsDataUnavailableException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Use this overload to keep the underlying failure as the inner exception.
        /// </summary>
        internal WmsDataUnavailableException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion Constructors
    }
}
