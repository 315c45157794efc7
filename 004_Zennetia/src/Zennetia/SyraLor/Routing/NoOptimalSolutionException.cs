using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Routing
{
	/// <summary>
	/// While attempting to find an optimal route stop ordering a transition was found that had no optimal route.
	/// This means there was no solution that could work with the supplied transition restrictions.
	/// You may want to consider breaking journeys into portions that can be honored.
	/// </summary>
	[Serializable]
	public class NoOptimalSolutionException : Exception
	{
		/// <summary>
		/// Internal, so only the library raises it, and always with this fixed message.
		/// </summary>
		internal NoOptimalSolutionException() : base("Failed to find optimal route stop ordering.")
		{ }

		/// <summary>
		/// Serialization constructor, needed so the exception can be rebuilt when it crosses an
		/// application domain or is deserialized.
		/// </summary>
		protected NoOptimalSolutionException(SerializationInfo info, StreamingContext context) : base (info, context)
		{ }
	}
}
