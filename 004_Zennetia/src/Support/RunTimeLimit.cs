/*
 * A licensing limit that accepts a license only when the usage mode is Runtime, so any other mode,
 * such as design time, fails with a localized reason. It stores itself in XML config as a Limit
 * element whose type attribute is "Runtime".
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Xml;
using Elrora.Licensing.Encryption;

namespace Support
{
	// RunTimeOnly limit
	internal class RuntimeLimit : Elrora.Licensing.Limit
	{
		public RuntimeLimit(): base() { }

		public override string Description
		{ 
			get { return AssemblyLocalizer.CallingLocalizer.GetString("MRTL_Description"); } 
		}
		
		public override string Name
		{
			get { return "Run-Time"; }
		}

		public override bool IsLicenseValid(LicenseContext context, Type type, object instance)
		{
			if (context.UsageMode == LicenseUsageMode.Runtime)
				return true;

			License.InvalidReason = AssemblyLocalizer.CallingLocalizer.GetString("E_RuntimeOnly");
			return false;
		}
		
		public override bool MatchesConfigNode(XmlNode node)
		{
			// The comparison is case-sensitive under the invariant culture, so "runtime" or
			// "RUNTIME" does not match.
			if (String.Compare(node.Attributes["type"].Value, "Runtime", false, System.Globalization.CultureInfo.InvariantCulture) != 0)
					return false;
			return true;
		}

		public override XmlNode CreateConfigNode(XmlNode parent)
		{
			XmlNode limitNode = parent.OwnerDocument.CreateElement("Limit");
			
			XmlAttribute attr = parent.OwnerDocument.CreateAttribute("type");
			attr.Value = "Runtime";

			limitNode.Attributes.Append(attr);
			// The new node is attached to parent before it is returned, and its type value is what
			// MatchesConfigNode accepts.
			parent.AppendChild(limitNode);
			return limitNode;
		}
	}
}
