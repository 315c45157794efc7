/*
 * Two method attributes carry RPC metadata: one gives an exposed name, a synchronous flag
 * defaulting to false and an optional GeoStreamMode, the other a maximum expected processing time
 * in milliseconds.
 */
using System;

namespace Zennetia.SyraLor.GeoStream.Server
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class JsonRpcMethodAttribute : Attribute
	{
		// This is a positional argument
		public JsonRpcMethodAttribute(string name, bool synchronous = false)
		{
			Name = name;
			IsSynchronous = synchronous;
		}

		public string Name
		{
			get;
			private set;
		}
		public bool IsSynchronous
		{
			get;
			private set;
		}

		public Zennetia.SyraLor.Internal.GeoStreamMode GeoStreamMode
		{
			get;
			set;
		}
	}


	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class MaximumExpectedProcessingTimeAttribute : Attribute
	{
		/// <summary>
		/// The constructor turns int.MaxValue milliseconds into a TimeSpan of roughly 24.8 days.
		/// </summary>
		public const int NoTimeLimit = int.MaxValue;

		// This is a positional argument
		public MaximumExpectedProcessingTimeAttribute(int milliseconds)
		{
			Value = TimeSpan.FromMilliseconds(milliseconds);
		}
		public TimeSpan Value
		{
			get;
			private set;
		}
	}
}
