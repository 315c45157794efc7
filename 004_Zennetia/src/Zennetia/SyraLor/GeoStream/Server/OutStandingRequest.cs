/*
 * Describes one in-flight request by method name, a process-wide sequence ID and its creation
 * time, and reports its elapsed running time through ToString.
 */
using System;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class OutStandingRequest
	{
		private static object syncRoot = new object();
		private static ulong NextID = 0;

		private ulong ID;
		private string m_MethodName;
		DateTime startTime = DateTime.Now;

		public OutStandingRequest(string methodName)
		{
			// The lock makes concurrent constructions draw distinct IDs from the shared counter.
			lock (syncRoot)
			{
				ID = NextID++;
			}

			this.MethodName = methodName;
		}

		public string MethodName
		{
			get { return m_MethodName; }
			private set { m_MethodName = value; }
		}

		public override string ToString()
		{
			return string.Concat("Runningtime: ", DateTime.Now - startTime, " ID: ", ID, " MethodName: ", MethodName);
		}
	}
}
