using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

// Information about this assembly is defined by the following
// attributes.
//
// change them to the information which is associated with the assembly
// you compile.

[assembly: CLSCompliant(true)]
[assembly: AssemblyTitle("ZennetiaFramework")]
[assembly: AssemblyDescription("Zennetia Framework")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Zennetia Inc")]
[assembly: AssemblyProduct("ZennetiaFramework")]
[assembly: AssemblyCopyright("Copyright © Zennetia Inc 2006")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// the assembly version has the format "{Major}.{Minor}.{Build}.{Revision}".
// The form "{Major}.{Minor}.*" will automatically update the build and revision,
// and "{Major}.{Minor}.{Build}.*" will update just the revision.

[assembly: AssemblyVersion("4.8.0.0")]

// The following attributes specify the key for the sign of your assembly. See the
// .NET Framework documentation for more information about signing.
// This is not required, if you don't want signing let these attributes like they're.
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyFile("")]

namespace Support {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal sealed class ServerInfoAttribute:Attribute {
		string _serverUrl;
		string _extra;

		public ServerInfoAttribute() { }
		public ServerInfoAttribute(string serverUrl) {
			_serverUrl = serverUrl;
		}
		public ServerInfoAttribute(string serverUrl,string extra) {
			_serverUrl = serverUrl;
			_extra = extra;
		}

		public string ServerUrl {
			get{ return _serverUrl; }
		}
		public string Extra {
			get{ return _extra; }
		}
	}
}
