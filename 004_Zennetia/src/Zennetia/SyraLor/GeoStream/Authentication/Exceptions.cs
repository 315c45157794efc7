namespace Zennetia.SyraLor.GeoStream.Authentication
{
    /// <summary>
    /// Exceptions that can be thrown during authentication.
    /// </summary>
    public enum Exceptions
    {
        /// <summary>
        /// The user was not authenticated.
        /// </summary>
        AuthenticationRequiredException,

        /// <summary>
        /// The request references an authentication token that used to be valid but has expired
        /// </summary>
        AuthenticationTokenExpiredException,

        /// <summary>
        /// The user was authenticated but they don't exist.
        /// </summary>
        NoSuchUserException,

        /// <summary>
        /// The request references a user id that doesn't exist.
        /// </summary>
        NoSuchUserIdException,

        /// <summary>
        /// The user was authenticated but haven't been granted access.
        /// </summary>
        UnauthorizedException,

        /// <summary>
        /// The user doesn't have permission to log in from this IP.
        /// </summary>
        UnauthorizedIpException,

        /// <summary>
        /// Too long of a validity length was requested
        /// </summary>
        RequestedValidTimeTooLongException
    }
}
