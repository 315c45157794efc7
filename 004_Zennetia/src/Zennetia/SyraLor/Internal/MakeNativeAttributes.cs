using System;

namespace Zennetia.SyraLor.Internal
{
	/// <summary>
	/// Marks members whose names must be kept as they are in the built assembly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct|AttributeTargets.Enum|AttributeTargets.Constructor|AttributeTargets.Method|AttributeTargets.Property|AttributeTargets.Field|AttributeTargets.Event|AttributeTargets.Interface|AttributeTargets.Delegate)]
	[Unobfuscated]
	internal class UnobfuscatedAttribute : Attribute
	{
	}

	/// <summary>
	/// This attribute should be placed on structs that need to be exported to a native header.
	/// </summary>
	[AttributeUsage(AttributeTargets.Struct)]
	[Unobfuscated]
	internal class MakeNativeStruct : Attribute
	{
		public string headerName;
		public string structName;
		/// <summary>
		/// These initializers never stick. Every constructor chains to the five-argument one, which
		/// overwrites cName and pack.
		/// </summary>
		public string cName = "";
		public int pack = 0;
		/// <summary>
		/// Empty unless a caller passes namespaces, and null only if a caller passes null.
		/// </summary>
		public string[] nativeNamespaces;

		public MakeNativeStruct(string headerName, string structName) :
			this(headerName, structName, "", 0)
		{
		}

		public MakeNativeStruct(string headerName, string structName, string cName) :
			this(headerName, structName, cName, 0)
		{
		}

		public MakeNativeStruct(string headerName, string structName, int pack) :
			this(headerName, structName, "", pack)
		{
		}

		/// <summary>
		/// Namespaces with no C name: cName is set to empty.
		/// </summary>
		public MakeNativeStruct(string headerName, string structName, string[] nativeNamespaces, int pack) :
			this(headerName, structName, nativeNamespaces, pack, "")
		{
		}

		/// <summary>
		/// No namespaces: an empty array is passed, with pack as given.
		/// </summary>
		public MakeNativeStruct(string headerName, string structName, string cName, int pack) :
			this(headerName, structName, new string[0], pack, cName)
		{
		}

		public MakeNativeStruct(string headerName, string structName, string[] nativeNamespaces, int pack, string cName)
		{
			this.headerName = headerName;
			this.structName = structName;
			this.pack = pack;
			this.cName = cName;
			this.nativeNamespaces = nativeNamespaces;
		}
	}

	/// <summary>
	/// This attribute should be placed on enums that need to be exported to a native header.
	/// </summary>
	[Unobfuscated]
	[AttributeUsage(AttributeTargets.Enum)]
	internal class MakeNativeEnum : Attribute
	{
		public readonly string HeaderName;
		public readonly string EnumName;
		public readonly string PrefixName;

		public MakeNativeEnum(string headerName, string enumName, string prefixName)
		{
			this.HeaderName = headerName;
			this.EnumName = enumName;
			this.PrefixName = prefixName;
		}

	    /// <summary>
	    /// PrefixName stays null here, so readers must handle a missing prefix.
	    /// </summary>
	    public MakeNativeEnum(string headerName, string enumName)
	    {
	        HeaderName = headerName;
	        EnumName = enumName;
	    }
	}

	[Unobfuscated]
	[AttributeUsage(AttributeTargets.Field)]
	internal class CustomNativeName : Attribute
	{
		public string name;
		/// <summary>
		/// False unless the two-argument constructor sets it.
		/// </summary>
		public bool keepPrefix;

		public CustomNativeName(string name) { this.name = name; }
		public CustomNativeName(string name, bool keepPrefix) { this.name = name; this.keepPrefix = keepPrefix; }
	}

	[Unobfuscated]
	[AttributeUsage(AttributeTargets.Field)]
	internal class CustomNativeType : Attribute
	{
		public string type;
		public CustomNativeType(string type) { this.type = type; }
	}

	[Unobfuscated]
	[AttributeUsage(AttributeTargets.Field)]
	internal class CustomNativeArray : Attribute
	{
		public string type;
		public string size;
		/// <summary>
		/// Sizes are kept as text so a literal count and a macro name are emitted the same way; 16
		/// becomes "16".
		/// </summary>
		public CustomNativeArray(string type, int size) { this.type = type; this.size = size.ToString(); }
		public CustomNativeArray(string type, string macroSizeDefinition) { this.type = type; this.size = macroSizeDefinition; }
	}
}

namespace Support
{
	/// <summary>
	/// Names the script and source files an enum is exported to.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum)]
	internal class SourceFileAttribute : Attribute
	{
		public readonly string JSFileName;
		public readonly string EnumName;
		public readonly string FileName;

		public SourceFileAttribute(string jsFileName, string enumName, string fileName)
		{
			JSFileName = jsFileName;
			EnumName = enumName;
			FileName = fileName;
		}
	}

	/// <summary>
	/// The default value to use on the native side.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class NativeDefault : Attribute
	{
		public string DefaultValue;

		public NativeDefault(string defaultValue)
		{
			DefaultValue = defaultValue;
		}
	}

	/// <summary>
	/// The native type name that a managed type corresponds to.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class NativeTypeAttribute : Attribute
	{
		public string type;

		public NativeTypeAttribute(string type)
		{
			this.type = type;
		}
	}
}
