using System;
using System.Net;

namespace Support
{
	/// <summary>
	/// An IPv4 address range: an address and the number of leading bits (0 to 32) that must
	/// match, written "192.168.1.0/24".
	/// </summary>
	internal class IpRange
	{
		public IpRange(IPAddress address, uint mask)
		{
			if (mask > 32)
			{
				throw new ArgumentOutOfRangeException("mask", "An IPv4 mask has at most 32 bits");
			}
			Address = address;
			Mask = mask;
		}

		public IPAddress Address { get; private set; }

		/// <summary>The same as Address.</summary>
		public IPAddress Ip { get { return Address; } }

		/// <summary>The number of leading bits that must match.</summary>
		public uint Mask { get; private set; }

		/// <summary>Reads "address/bits"; an address alone must match in all 32 bits.</summary>
		public static IpRange Parse(string text)
		{
			string[] parts = text.Trim().Split('/');
			uint mask = parts.Length > 1 ? uint.Parse(parts[1].Trim()) : 32u;
			return new IpRange(IPAddress.Parse(parts[0].Trim()), mask);
		}

		public bool IsIpInRange(IPAddress ip)
		{
			if (Mask == 0)
			{
				return true;
			}
			byte[] range = Address.GetAddressBytes();
			byte[] candidate = ip.GetAddressBytes();
			if (range.Length != 4 || candidate.Length != 4)
			{
				return false;
			}
			uint bits = 0xFFFFFFFFu << (int)(32 - Mask);
			return (ToUInt(range) & bits) == (ToUInt(candidate) & bits);
		}

		public bool Contains(IPAddress ip)
		{
			return IsIpInRange(ip);
		}

		static uint ToUInt(byte[] bytes)
		{
			return (uint)bytes[0] << 24 | (uint)bytes[1] << 16 | (uint)bytes[2] << 8 | bytes[3];
		}

		public override string ToString()
		{
			return string.Format("{0}/{1}", Address, Mask);
		}
	}
}
