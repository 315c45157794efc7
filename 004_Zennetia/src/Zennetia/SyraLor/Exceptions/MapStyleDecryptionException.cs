using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Can occur if license key is wrong while loading mapstyle xml file.
	/// </summary>
	[Serializable]
	public class MapStyleDecryptionException :Exception
	{
		/// <summary>
		/// Raised when a map style file cannot be decrypted, for example because the licence key is
		/// wrong.
		/// </summary>
		internal MapStyleDecryptionException(string text)
			: base(text)
		{}
		
		protected MapStyleDecryptionException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
