using System;
using System.Text;
using Zennetia.SyraLor.IO;
using Support;

namespace Zennetia.SyraLor.Internal
{
	/// <summary>
	/// Provides normalized string information for a searched term.
	/// More structured than <see cref="NameIndRecSplit" />, this
	/// class provides you with a full name as well as individual pieces
	/// such as base, prefix, and suffix.
	/// </summary>
	/// <remarks>
	/// Normalization applies any <see cref="AttributeValue" /> synonyms,
	/// such as "St -> street", "20 -> twentieth", "Texs -> Texas". Normalization
	/// can be applied to cities, attributes, etc... For more details
	/// please see <see cref="NameIndRecSplit" />.
	/// 
	/// All strings are encoded in UTF8.
	/// </remarks>
	/// <seealso cref="NameIndRecSplit" />
	public class NameInformation
	{
		private const int StringLength = 256;
		internal readonly GBMarshalHelper.gb_name_info nameInfo;
		private readonly byte[] fullName;

		private string str;

		internal NameInformation(string fullName, Int32 fileNo, UInt32 nameId)
		{
			this.FullName = fullName;
			// Keep the UTF-8 bytes because the native name info gives positions and lengths in
			// bytes of this encoding, not character indices. Slicing the string directly would
			// misplace parts after any multi-byte character.
			this.fullName = Encoding.UTF8.GetBytes(fullName);

			// Retrieve the name info.
			IntPtr pNInfo = NativeBindings.OpenHandle(fileNo, nameId);
			// The name info is copied out into the struct before the handle is closed, so every
			// property below reads only managed data.
			NativeBindings.GetNameInfo(pNInfo, out nameInfo);
			NativeBindings.CloseHandle(pNInfo);
		}

		/// <summary>
		/// Flag to check whether we have any detailed information for certain
		/// parts of the name.
		/// </summary>
		public bool HasDetail
		{
			get { return nameInfo.hasNameInfo != 0; }
		}

		/// <summary>
		/// The full name searched for.
		/// </summary>
		public string FullName
		{
			get
			{
				return str;
			}
			private set
			{
				str = value;
			}
		}

		/// <summary>
		/// Retrieves the Prefix, if the source word contained one.
		/// For instance for a search of "E pecos st", "E" is the prefix.
		/// </summary>
		public string Prefix
		{
			get
			{
				// Without detail, every part, including this one, comes back as an empty string
				// rather than a slice.
				if (nameInfo.hasNameInfo == 0)
					return string.Empty;
				// Position and length are unsigned native values cast to int. The slice is taken
				// on the UTF-8 bytes and then decoded, so "E Pecos St" with prefix position 0 and
				// length 1 gives "E".
				byte[] b = ByteString.Substring(fullName, nameInfo.mno.prefix.pos, nameInfo.mno.prefix.len);
				return Encoding.UTF8.GetString(b, 0, b.Length);
			}
		}

		/// <summary>
		/// The [Type] After section of the string, for instance "E Pecos [St]",
		/// where <see cref="TypeAfter" /> would be "St"
		/// </summary>
		public string TypeAfter
		{
			get
			{
				if (nameInfo.hasNameInfo == 0)
					return string.Empty;
				byte[] b = ByteString.Substring(fullName, nameInfo.mno.typAft.pos, nameInfo.mno.typAft.len);
				return Encoding.UTF8.GetString(b, 0, b.Length);
			}
		}
        
		/// <summary>
		/// The base or core name of the search. For instance for a search on "E Pecos Street",
		/// The base name would be the "Pecos" bit in the middle.
		/// </summary>
		public string Basename
		{
			get
			{
				if (nameInfo.hasNameInfo == 0)
					return string.Empty;
				// Unlike the other parts, base location and length are used without a cast.
				byte[] b = ByteString.Substring(fullName, nameInfo.baseLoc, nameInfo.baseLen);
				return Encoding.UTF8.GetString(b, 0, b.Length);
			}
		}

		/// <summary>
		/// The Type Before section. For street names this might be a street type,
		/// such as "Street", "Avenue", "Circle", etc...
		/// [Type Before]Pecos[TypeAfter].
		/// </summary>
		public string TypeBefore
		{
			get
			{
				if (nameInfo.hasNameInfo == 0)
					return string.Empty;
				byte[] b = ByteString.Substring(fullName, nameInfo.mno.typBef.pos, nameInfo.mno.typBef.len);
				return Encoding.UTF8.GetString(b, 0, b.Length);
			}
		}

		/// <summary>
		/// The suffix section for a search. For instance for the search "Pecos street nw",
		/// the TypeAfter would be "street", and the Suffix would be "nw".
		/// </summary>
		public string Suffix
		{
			get
			{
				if (nameInfo.hasNameInfo == 0)
					return string.Empty;
				byte[] b = ByteString.Substring(fullName, nameInfo.mno.suffix.pos, nameInfo.mno.suffix.len);
				return Encoding.UTF8.GetString(b, 0, b.Length);
			}
		}

		/// <summary>
		/// Gets the normalized string for the <paramref name="fileNo"/> file.
		/// </summary>
		/// <param name="fileNo">The file number.</param>
		/// <param name="str">The string to normalize.</param>
		/// <returns>The normalized string.</returns>
		/// <seealso cref="NameInformation" />
		public static string GetNormalizedString(int fileNo, string str)
		{
			IntPtr source = StringUtil.ToNativeUtf8(str);
			// The output buffer is fixed at 256 bytes. Its size is passed to the native call so
			// the normalized result is written within it.
			IntPtr dest = NativeMemory.AllocGlobal(StringLength);
			// Both native buffers are freed in the finally block, so they are released even if the
			// native call throws.
			try
			{
				NativeBindings.SetRecordData(fileNo, source, dest, StringLength);

				return StringUtil.FromNativeUtf8(dest);
			}
			finally
			{
				NativeMemory.FreeGlobal(source);
				NativeMemory.FreeGlobal(dest);
			}
		}
	}
}
