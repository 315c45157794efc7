using System;
using System.Net;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
    #region General Exceptions
    /// <summary>
    /// An authentication failure exception
    /// </summary>
    [Serializable]
    public class AuthenticationException : GeoStreamException
    {
        /// <summary>
        /// Base type for sign-in failures; the status code tells callers which HTTP status the
        /// server reported.
        /// </summary>
        public AuthenticationException(string msg) : base(msg) {}
        public AuthenticationException(string msg, HttpStatusCode statusCode) : base(msg, statusCode) { }

        /// <summary>
        /// Gets the description of this exception
        /// </summary>
        public virtual string Description { get { return GetType().Name; } }
    };

    /// <summary>
    /// Authentication is required for this operation
    /// </summary>
    [Serializable]
    public class AuthenticationRequiredException : AuthenticationException {
        /// <summary>
        /// Authentication is required for this operation exception
        /// </summary>
        public AuthenticationRequiredException()
            :base("Authentication is required for this operation on this server.", HttpStatusCode.Unauthorized)
        { }
    }

    /// <summary>
    /// GeoStream authentication token has expired
    /// </summary>
    [Serializable]
    public class AuthenticationTokenExpiredException : AuthenticationException
    {
        /// <summary>
        /// GeoStream authentication token has expired
        /// </summary>
        internal AuthenticationTokenExpiredException()
            : base("Your client's permission to access the server has expired. Please re-authenticate.", HttpStatusCode.Unauthorized)
        { }
    }

    /// <summary>
    /// User credentials cound not be authenticated
    /// </summary>
    [Serializable]
    public class NoSuchUserException : AuthenticationException {
        /// <summary>
        /// User credentials cound not be authenticated
        /// </summary>
        internal NoSuchUserException(string username)
            : base("The server does not recognize your username: " + username, HttpStatusCode.Forbidden)
        {}
    }

    /// <summary>
    /// User account and id mismatch
    /// </summary>
    [Serializable]
    public class NoSuchUserIdException : AuthenticationException
    {
        /// <summary>
        /// User account and ID mismatch
        /// </summary>
        internal NoSuchUserIdException(ulong userId)
            : base("Your user id: " + userId + " is invalid, and may have been compromised", HttpStatusCode.Unauthorized)
        {}
    }

    /// <summary>
    /// User account expired
    /// </summary>
    [Serializable]
    public class UserExpiredException : AuthenticationException
    {
        /// <summary>
        /// User account expired
        /// </summary>
        internal UserExpiredException()
            : base("The date is outside the range of dates allowed for your username.", HttpStatusCode.Forbidden)
        {}
    }

    /// <summary>
    /// Unatuorized consquences due to bad username or password
    /// </summary>
    [Serializable]
    public class UnauthorizedException : AuthenticationException {
        /// <summary>
        /// unauthorized dues to bad username or password
        /// </summary>
        internal UnauthorizedException()
            : base("Your username or password is wrong.", HttpStatusCode.Unauthorized)
        { }
    }
    #endregion

    #region White Listed Consequences
    /// <summary>
    /// The IP is blocked and must be whitelisted in order to authenticate
    /// </summary>
    [Serializable]
    public class UnauthorizedIpException : AuthenticationException
    {
        /// <summary>
        /// The public property of type System.Net.IPAddress
        /// </summary>
        public readonly IPAddress ip;
        /// <summary>
        ///  The IP is blocked and must be whitelisted in order to authenticate
        /// </summary>
        /// <param name="addr">The IP which has tried to authenticate</param>
        internal UnauthorizedIpException(IPAddress addr)
            : base("Your IP address: " + addr + " is not permitted to use this server under your username", HttpStatusCode.Forbidden)
        { 
            // Stored so Description can report the refused address; Description fails with a null
            // reference if addr is null.
            ip = addr; 
        }

        /// <summary>
        /// Return the description plus IP address 
        /// </summary>
        public override string Description { get { return base.Description + "," + ip.ToString(); } }
    }

    /// <summary>
    /// Exception for requests whose valid time exceeds the allowed maximum
    /// </summary>
    [Serializable]
    public class RequestedValidTimeTooLongException : AuthenticationException
    {
        /// <summary>
        /// Maximum valid time the server allows, in minutes, also appended to Description.
        /// </summary>
        public readonly UInt32 maxmins;

        /// <summary>
        /// Exception for requests whose valid time exceeds the allowed maximum
        /// </summary>
        /// <param name="maxmins">The maximum allowed number of minutes</param>
        internal RequestedValidTimeTooLongException(UInt32 maxmins)
            : base("The requested valid time is too long, the maximum allowed is " + maxmins + " minutes", HttpStatusCode.BadRequest)
        {
            this.maxmins = maxmins;
        }

        /// <summary>
        /// Return the description plus max minutes allowed
        /// </summary>
        public override string Description { get { return base.Description + "," + maxmins.ToString(); } }
    }
    #endregion

    #region GeoStream Verification Consequences
    /// <summary>
    /// Unable to connect to the GeoStream server
    /// </summary>
    [Serializable]
    public class UnableToConnectException : Exception
    {
        /// <summary>
        /// Derives from Exception rather than AuthenticationException, so handlers that catch only
        /// sign-in failures do not see it.
        /// </summary>
        internal UnableToConnectException() : base("An error occurred attempting to contact the specified GeoStream server.") { }
    }

    /// <summary>
    /// The GeoStream server does not meet the minimum required version number
    /// </summary>
    [Serializable]
    public class GeostreamVersionTooOldException : Exception
    {
        /// <summary>
        /// Both the server's version and the required minimum are kept so callers can report or
        /// compare them.
        /// </summary>
        public readonly Version version, minVersion;
        /// <summary>
        /// The GeoStream server is too old
        /// </summary>
        /// <param name="version">The version of the dated GeoStream server</param>
        /// <param name="minVer">The mininum required version required</param>
        internal GeostreamVersionTooOldException(Version version, Version minVer)
            : base("The GeoStream server (version " + version + ") is too old to work with.  It must be at least version " + minVer)
        { 
            this.version = version;
            this.minVersion = minVer;
        }
    }
    #endregion
}
