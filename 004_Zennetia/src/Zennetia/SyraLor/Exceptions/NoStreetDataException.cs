using System;
using System.Runtime.Serialization;
using Zennetia.SyraLor.GeoFence;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// When a stop routed or stop set is not within a region of your repository, 
	/// this exception will be thrown.  If the stop has been defined by a latlon 
	/// value in the repository (h_proj for example), there will be no other exception.
	/// </summary>
	[Serializable]
	public class NoStreetDataException : ArgumentOutOfRangeException
	{
		/// <summary>
		/// This is the route or stop set that failed to load.
		/// </summary>
		public RouteStop Stop;

		/// <summary>
		/// The one-argument base constructor takes a parameter name, so text ends up as ParamName
		/// rather than Message. Stop carries the failing stop but is not restored on
		/// deserialisation.
		/// </summary>
		internal NoStreetDataException(string text, RouteStop rs)
			: base(text)
		{	Stop = rs;
		}

		protected NoStreetDataException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
