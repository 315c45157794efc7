/*
 * Licensing exception family: InvalidLicenseException is the common base and three subclasses mark
 * separate expiry cases, so callers can catch the base to handle any licence failure or a subclass
 * for one case. Each carries only a message text and can be deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Zennetia.SyraLor.Exceptions
{
	/// <summary>
	/// Summary description for LicenseException.
	/// </summary>
	[Serializable]
	public class InvalidLicenseException : Exception
	{
		internal InvalidLicenseException(string text)
			: base (text)
		{}

		protected InvalidLicenseException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}

	/// <summary>
	/// A distinct type lets callers catch this expiry apart from the other licence errors.
	/// </summary>
	[Serializable]
	public class SDKExpiredException : InvalidLicenseException
	{
		internal SDKExpiredException(string text)
			: base (text)
		{}
		
		protected SDKExpiredException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}

	[Serializable]
	public class TrialExpiredException : InvalidLicenseException
	{
		internal TrialExpiredException(string text)
			: base (text)
		{}
		
		protected TrialExpiredException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}

	[Serializable]
	public class TestLicenseExpiredException : InvalidLicenseException
	{
		internal TestLicenseExpiredException(string text)
			: base (text)
		{}
		
		protected TestLicenseExpiredException( 
			SerializationInfo info, 
			StreamingContext context) : 
			base(info,context) 
		{} 
	}
}
