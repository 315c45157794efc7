using System;
using System.ComponentModel;
using System.Xml;

namespace Support
{
	/// <summary>
	/// Limits a licence to Windows NT 5.x releases; each flag defaults to true, so a new limit
	/// allows every listed version.
	/// </summary>
	class OsVersionLimit : Elrora.Licensing.Limit
	{
		#region :: Private Properties ::
		private bool xp = true;
		private bool two_k = true;
		private bool svrTwo_k = true;
		private bool svrTwo_k3 = true;
		#endregion
		/// <summary>
		/// Create a new instance of an osLimit.
		/// </summary>
		public OsVersionLimit()
		{
		}
		#region :: Public Properties ::
		/// <summary>
		/// Gets a string containing a short description of this limits. This implementation returns "Limit the versions of windows that a license is valid on".
		/// </summary>
		/// <value>A short description.</value>
		public override string Description
		{
			get
			{
				return "Limit the versions of windows that a license is valid on";
			}
		}
		/// <summary>
		/// Gets a string that is the short name of this limit.  This implementation returns "Os Limit".
		/// </summary>
		/// <value>A short name for this limit.</value>
		public override string Name
		{
			get
			{
				return "Os Limit";
			}
		}
		#endregion
		/// <summary>
		/// Checks the current windows os (operating system) against the licensed os. Windows 95/98/ME are not allowed in this implementation.
		/// </summary>
		/// <param name="context">The desginer supplied context.</param>
		/// <param name="type">The implementing type to be licensed.</param>
		/// <param name="instance">The instance to be licensed.</param>
		/// <returns><b>true</b> if the license is valid, and <b>false</b> if the current os as determined from the Environment class is not valid for this license.</returns>
		public override bool IsValid(LicenseContext context, Type type, object instance)
		{
			// Wrong platform. Non WinNT
			if(Environment.OSVersion.Platform != PlatformID.Win32NT) return false;
			// Wrong version.
			int row = Environment.OSVersion.Version.Major;
			// Only major version 5 can pass; every other NT version, older or newer, is rejected
			// whatever the flags say.
			if(row == 5)
			{
				switch(Environment.OSVersion.Version.Minor)
				{
					// 5.0 covers both Windows 2000 flags, so clearing one of them alone does not
					// block 5.0.
					case 0:
						if(two_k || svrTwo_k)
							return true;
						break;
					case 1:
						if(xp)
							return true;
						break;
					// 5.2 is allowed only through the Server 2003 flag.
					case 2:
						if(svrTwo_k3)
							return true;
						break;
				}
			}
			// The reason is set only on failure within a 5.x or later NT version; the earlier
			// non-NT return leaves it untouched.
			License.InvalidReason = "This license is not valid on this opperating system";
			return false;
		}
		#region :: Public Accessors ::
		/// <summary>
		/// Indicates if the License is valid on Windows XP.
		/// </summary>
		[DefaultValue(true), Category("Limits"), Description("Indicates if the License is valid on Windows XP")]
		public bool ValidOnWinXp
		{
			get { return this.xp; }
			set { this.xp = value; }
		}
		/// <summary>
		/// Indicates if the License is valid on Windows 2000.
		/// </summary>
		[DefaultValue(true), Description("Indicates if the License is valid on Windows 2000"), Category("Limits")]
		public bool ValidOnWin2000
		{
			get { return this.two_k; }
			set { this.two_k = value; }
		}
		/// <summary>
		/// Inicates if the License is valid on Windows Server 2000.
		/// </summary>
		[Category("Limits"), DefaultValue(true), Description("Indicates if the License is valid on Windows Server 2000")]
		public bool ValidOnWinServer2000
		{
			get { return this.svrTwo_k; }
			set { this.svrTwo_k = value; }
		}
		/// <summary>
		/// Indicates if the License is valid on Windows Server 2003.
		/// </summary>
		[Description("Indicates if the License is valid on Windows Server 2003"), DefaultValue(true), Category("Limits")]
		public bool ValidOnWinServer2003
		{
			get { return this.svrTwo_k3; }
			set { this.svrTwo_k3 = value; }
		}
		#endregion
		#region :: Externalization Methods ::
		/// <summary>
		/// Loads this limit from the supplied xml node.  Note: the xmlnode that is supplied will be the same object which was supplied
		/// in the SaveToXml method.
		/// </summary>
		/// <param name="limitNode">An xml node from a license.</param>
		/// <returns><b>true</b> if reading the xmlnode was successful, <b>false</b> if it was not successful.</returns>
		public override bool LoadFromXml(XmlNode limitNode)
		{
			// A node of the wrong limit type is rejected before any field is changed.
			if(!IsXmlNodeAlist(limitNode, "Os")) return false;
			// A missing attribute means allowed, which matches SaveToXml writing only the flags
			// that are false.
			if(limitNode.Attributes["winXP"] != null) 
				xp = XmlConvert.ToBoolean(limitNode.Attributes["winXP"].Value);
			else 
				xp = true;
			if(limitNode.Attributes["win2k"] != null) 
				two_k = XmlConvert.ToBoolean(limitNode.Attributes["win2k"].Value);
			else 
				two_k = true;
			if(limitNode.Attributes["winSvr2k"] != null) 
				svrTwo_k = XmlConvert.ToBoolean(limitNode.Attributes["winSvr2k"].Value);
			else 
				svrTwo_k = true;
			if(limitNode.Attributes["winSvr2k3"] != null) 
				svrTwo_k3 = XmlConvert.ToBoolean(limitNode.Attributes["winSvr2k3"].Value);
			else 
				svrTwo_k3 = true;
			return true;
		}
		private void SelectionAttributeAndNodeCreation(XmlNode doc, XmlNode limitNode, string xmlNodeName, bool booleanValue)
		{
			// True flags are left out, so a round trip through SaveToXml and LoadFromXml keeps
			// every value while the XML stays short.
			if(booleanValue == false)
			{
				XmlAttribute selectionAttribute = doc.OwnerDocument.CreateAttribute(xmlNodeName);
				selectionAttribute.Value = XmlConvert.ToString(booleanValue);
				limitNode.Attributes.Append(selectionAttribute);
			}
		}
		/// <summary>
		/// Adds this limit to the supplied xml node.
		/// </summary>
		/// <param name="doc">An xml node, which this limit should add information to.</param>
		/// <returns>The Xml Node created, or <b>null</b> if it was not possible to create an xmlnode.</returns>
		public override XmlNode SaveToXml(XmlNode doc)
		{
			XmlNode limitNode = CreateLimitTypeNode(doc, "Os");
			SelectionAttributeAndNodeCreation(doc, limitNode, "winXP", xp);
			SelectionAttributeAndNodeCreation(doc, limitNode, "win2k", two_k);
			SelectionAttributeAndNodeCreation(doc, limitNode, "winSvr2k", svrTwo_k);
			SelectionAttributeAndNodeCreation(doc, limitNode, "winSvr2k3", svrTwo_k3);
			return limitNode;
		}
		#endregion
	}
}
