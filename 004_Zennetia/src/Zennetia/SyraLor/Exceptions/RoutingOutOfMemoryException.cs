/*
 * Out-of-memory exception specific to routing, so handlers catching OutOfMemoryException also
 * receive it; only this assembly constructs it with a message.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for RoutingOutOfMemoryException.
	/// </summary>
	[Serializable]
	public class RoutingOutOfMemoryException : OutOfMemoryException
	{
		internal RoutingOutOfMemoryException(string text)
			: base(text)
		{}
		
		protected RoutingOutOfMemoryException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
