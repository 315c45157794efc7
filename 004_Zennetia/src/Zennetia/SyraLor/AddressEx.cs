using System;
using Support;

namespace Zennetia.SyraLor
{
	/// <summary>
	/// The address of a route link as directions use it: the public Address, plus each street
	/// name with its highway type, so that a change of road can be told from a change of name.
	/// </summary>
	public class AddressEx
	{
		/// <summary>
		/// Compass headings, in the order of their abbreviations (N, NE, E, ...).
		/// </summary>
		public enum HeadingEnum
		{
			North,
			NorthEast,
			East,
			SouthEast,
			South,
			SouthWest,
			West,
			NorthWest
		}

		/// <summary>
		/// One name of the street; HighwayType is 0 for a name that is not a highway number.
		/// </summary>
		public class NameDesc
		{
			public string Name;
			public int HighwayType;

			public NameDesc(string name, int highwayType)
			{
				Name = name;
				HighwayType = highwayType;
			}
		}

		internal Address m_addr;
		public NameDesc[] Names;

		public AddressEx(int number, string[] names, string city, string region, string postalCode, Country country)
			: this(number, Array.ConvertAll(names ?? new string[0], n => new NameDesc(n, 0)), city, region, postalCode, country)
		{
		}

		public AddressEx(int number, NameDesc[] names, string city, string region, string postalCode, Country country)
		{
			Names = names ?? new NameDesc[0];
			m_addr = new Address
			{
				Number = number,
				ExtendedNameInfo = Array.ConvertAll(Names, n => new Address.NameInfo(n.Name) { IsHighwayName = n.HighwayType != 0 }),
				City = city,
				Region = region,
				PostalCode = postalCode,
				Country = country
			};
		}

		/// <summary>
		/// The address the native engine returned; a highway name counts as highway type 1.
		/// </summary>
		internal AddressEx(GBMarshalHelper.gb_address address)
		{
			m_addr = new Address(address);
			var infos = m_addr.ExtendedNameInfo ?? new Address.NameInfo[0];
			Names = Array.ConvertAll(infos, n => new NameDesc(n.Name, n.IsHighwayName ? 1 : 0));
		}

		public Country Country
		{
			get { return m_addr.Country; }
		}

		public string Region
		{
			get { return m_addr.Region; }
		}

		/// <summary>
		/// All the names joined with " / ", as shown for the link.
		/// </summary>
		public string CatName
		{
			get { return string.Join(" / ", Array.ConvertAll(Names, n => n.Name)); }
		}
	}
}
