/*
 * Attribute holding one name string, allowed once per field and set only through the constructor.
 */
using System;
using System.Xml.XPath;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	class LookupNameAttribute : Attribute
	{
		public LookupNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
