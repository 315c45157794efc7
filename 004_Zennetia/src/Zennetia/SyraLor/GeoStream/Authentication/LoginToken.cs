/*
 * Pairs a login ID with a fresh random GUID, both set once by an in-assembly constructor and
 * exposed read-only.
 */
using System;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
	public class LoginToken
	{
		private Guid m_Randomness;
		private ulong m_LoginID;
		
		internal LoginToken(ulong loginID)
		{
			m_Randomness = Guid.NewGuid();
			m_LoginID = loginID;
		}
		
		public Guid Randomness { get { return m_Randomness; }	}
		public ulong LoginID { get { return m_LoginID; }	}
	}
}
