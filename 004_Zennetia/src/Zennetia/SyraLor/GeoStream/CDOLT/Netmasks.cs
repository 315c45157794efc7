using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
	[Serializable]
	[DebuggerStepThrough]
	[GeneratedCode("xsd", "2.0.50727.312")]
	[XmlType(AnonymousType = true)]
	[XmlRoot(Namespace = "", IsNullable = false)]
	[DesignerCategory("code")]
	public class Netmasks
	{
		private string[] netmaskField;

		public Netmasks()
		{
		}

		[XmlElement("netmask")]
		public string[] netmask
		{
			get { return netmaskField; }
			set { netmaskField = value; }
		}
	}
}
