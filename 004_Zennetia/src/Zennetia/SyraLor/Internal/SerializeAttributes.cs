/*
 * Declares marker and option attributes read by the JSON serialization code. SerializeAttribute
 * gives a member an optional output name and a version range bounded by StartAtVersion and
 * StopAtVersion, plus a GeoStreamMode condition. JSONSerializableAttribute marks a type and
 * defaults its deserialize stage to Full. JSONSerializeVersionSpecific gives a type an alternative
 * serialized name when the version is below a threshold.
 */
using System;

namespace Zennetia.SyraLor.Internal
{
    [AttributeUsage(AttributeTargets.Enum)]
    public class JSONSerializeAsInt : Attribute
    {

    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class OptionalMemberAttribute : Attribute
	{
	
	}
	
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class SerializeAttribute : Attribute
    {
        public string SerializeAs;

        internal Version m_StartAtVersion = new Version(0,0,0,0);
        internal Version m_StopAtVersion = new Version(MaxPossibleVersion);

        /// <summary>
        /// Static initializers run before any instance is built, so this string is ready when
        /// m_StopAtVersion is initialized.
        /// </summary>
        internal static string MaxPossibleVersion = string.Format("{0}.{0}.{0}.{0}", int.MaxValue);
        
        public SerializeAttribute(){}

        public SerializeAttribute(string SerializeAs)
        {
            this.SerializeAs = SerializeAs;
        }

        /// <summary>
        /// The setters parse the text with System.Version, so a malformed version string throws
        /// when the attribute is constructed.
        /// </summary>
        public string StartAtVersion { get { return m_StartAtVersion.ToString(); } set { m_StartAtVersion = new Version(value); } }
        public string StopAtVersion { get { return m_StopAtVersion.ToString(); } set { m_StopAtVersion = new Version(value); } } 

        public GeoStreamMode OnlyIf { get; set; }
    }

    [Unobfuscated]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=false, Inherited=false)]
    public class JSONSerializableAttribute : Attribute
    {
        public JSONSerializableAttribute()
        {
            DeserializeStage = JSONDeserializeStage.Full;
        }

        public String SerializeAs { get; set; }
        public JSONDeserializeStage DeserializeStage { get; set; }
        public string UseAssembly { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public class JSONSerializeVersionSpecific : Attribute
    {
        public JSONSerializeVersionSpecific(){}
        public String SerializeAs { get; set; }
        public String RemoveSuffix { get; set; }

        public string VersionLessThan { get; set; }
        private Version m_versionLessThan;
        /// <summary>
        /// Parses VersionLessThan once on first use and caches the result. Later changes to the
        /// property are not picked up.
        /// </summary>
        private Version getMaxVersion()
        {
            if (m_versionLessThan == null)
            {
                m_versionLessThan = new Version(VersionLessThan);
            }
            return m_versionLessThan;
        }

        /// <summary>
        /// The comparison is strict: with VersionLessThan "2.0", version 1.9 returns true and 2.0
        /// returns false.
        /// </summary>
        internal bool IsVersionLessThan(Version version)
        {
            if (version < getMaxVersion())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An explicit SerializeAs takes precedence over suffix removal. For example, with
        /// RemoveSuffix "V2", the class name "PointV2" becomes "Point", and a name without that
        /// suffix is returned unchanged.
        /// </summary>
        internal string GetSerializedName(string className)
        {
            if (!string.IsNullOrEmpty(SerializeAs))
            {
                return SerializeAs;
            }
            else if (!string.IsNullOrEmpty(RemoveSuffix) && className.EndsWith(RemoveSuffix))
            {
                return className.Substring(0, (className.Length - RemoveSuffix.Length));
            }

            return className;
        }
    }
}
