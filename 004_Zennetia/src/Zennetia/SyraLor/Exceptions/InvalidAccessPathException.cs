using System;
using System.Runtime.Serialization;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Exceptions;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Exception thrown when required access paths are missing.
	/// </summary>
	[Serializable()]
	public class InvalidAccessPathException : Exception { 
		/// <summary>
		/// Internal, so only this library can raise it.
		/// </summary>
		internal InvalidAccessPathException( string message ) : base( message ) {}
		/// <summary>
		/// Deserialization constructor; without it, the exception cannot be rebuilt after crossing
		/// process boundaries.
		/// </summary>
		protected InvalidAccessPathException( SerializationInfo info, StreamingContext context ) : base( info, context ) {}
	} 
}
