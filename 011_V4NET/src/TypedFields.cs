using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using fbl;
using FBL;

namespace V4NET
{
	public unsafe partial class VBLOB
	{
		public VBLOB(I_Field* inField) : base(inField) { }

		public override void __setInternalPointer(I_Field* inField)
		{
			base.__setInternalPointer(inField);
			// The blob pointer is the same field pointer, cast after the base has stored it.
			mpBlob = (I_FldBlob*)inField;
		}

		/// <summary>
		/// The segment size is kept in the field's Param.
		/// </summary>
		public virtual uint SegmentSize => (uint)D.Param;
		public virtual bool IsCompressed => (D.Flags & EVFlag.fCompressed) != 0;
		/// <summary>
		/// An empty field, or a value that is not a byte array, gives 0.
		/// </summary>
		public virtual uint DataSize => (uint)((D.Value as byte[])?.Length ?? 0);
		/// <summary>
		/// After this, ReadData returns null.
		/// </summary>
		public virtual void DeleteData() => D.SetValue(null);
		public virtual byte[] ReadData() => D.Value as byte[];
		public virtual void WriteData(byte[] inData) => D.SetValue(inData);
		public virtual void FromFile(string inLocation) => D.SetValue(File.ReadAllBytes(inLocation));
		/// <summary>
		/// An empty field writes a zero-length file rather than failing.
		/// </summary>
		public virtual void ToFile(string inLocation) => File.WriteAllBytes(inLocation, ReadData() ?? new byte[0]);
	}

	public unsafe partial class VPicture
	{
		/// <summary>
		/// The JPEG quality used by the two shorter WritePictureAs overloads.
		/// </summary>
		int mDefQuality = 80;

		public virtual EVPictType PictureType
		{
			get
			{
				byte[] b = ReadData();
				// Fewer than 4 bytes counts as unknown, even though only the first 2 are tested.
				if (b == null || b.Length < 4) return EVPictType.kUnknown;
				// These are the standard file signatures: FF D8 for JPEG, "II" or "MM" for TIFF
				// byte order, "BM" for BMP.
				if (b[0] == 0xFF && b[1] == 0xD8) return EVPictType.kJPG;
				if ((b[0] == 'I' && b[1] == 'I') || (b[0] == 'M' && b[1] == 'M')) return EVPictType.kTIFF;
				if (b[0] == 'B' && b[1] == 'M') return EVPictType.kWinDIB;
				return EVPictType.kUnknown;
			}
		}

		public virtual int DefQuality { get => mDefQuality; set => mDefQuality = value; }

		/// <summary>The stored picture as a System.Drawing.Image; null when the field is empty.</summary>
		public virtual object ReadPicture()
		{
			byte[] b = ReadData();
			// The MemoryStream is left open, because an Image from FromStream needs its stream for
			// as long as it lives.
			return b == null || b.Length == 0 ? null : System.Drawing.Image.FromStream(new MemoryStream(b));
		}

		public virtual void WritePictureAs(object inPic) => WritePictureAs(inPic, EVPictType.kJPG, mDefQuality);
		public virtual void WritePictureAs(object inPic, EVPictType inType) => WritePictureAs(inPic, inType, mDefQuality);
		/// <summary>Stores an Image (or its bytes) as JPEG (with inQuality), TIFF or BMP.</summary>
		public virtual void WritePictureAs(object inPic, EVPictType inType, int inQuality)
		{
			// Raw bytes are decoded first so they can be encoded again in the requested type.
			if (inPic is byte[] raw) inPic = System.Drawing.Image.FromStream(new MemoryStream(raw));
			var img = inPic as System.Drawing.Image ?? throw new VException(VStatus.kWrongArgument, "WritePictureAs takes an Image or its bytes");
			var ms = new MemoryStream();
			// Any type other than TIFF and WinDIB, kUnknown included, is stored as JPEG.
			if (inType == EVPictType.kTIFF) img.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
			else if (inType == EVPictType.kWinDIB) img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
			else
			{
				// First throws when no JPEG encoder is installed.
				var codec = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
				var ps = new System.Drawing.Imaging.EncoderParameters(1);
				// Quality runs 0 to 100; higher keeps more detail in a larger file.
				ps.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, inQuality);
				img.Save(ms, codec, ps);
			}
			WriteData(ms.ToArray());
		}
	}

	public unsafe partial class VText
	{
		public override void __setInternalPointer(I_Field* inField)
		{
			base.__setInternalPointer(inField);
			mpStringField = (I_FldString*)inField;
		}

		public virtual bool IndexByWords { get => D.IndexByWords; set => D.IndexByWords = value; }
		public virtual string SplitToWords(string inStr) => Words.Split(inStr, D.Style);
	}

	public unsafe partial class VString
	{
		public override void __setInternalPointer(I_Field* inField)
		{
			base.__setInternalPointer(inField);
			mpStringField = (I_FldString*)inField;
		}

		public virtual uint MaxLength => (uint)D.Param;
		public virtual bool IndexByWords { get => D.IndexByWords; set => D.IndexByWords = value; }
		public virtual string SplitToWords(string inStr) => Words.Split(inStr, D.Style);
	}

	/// <summary>Splits text into the words an index by words holds, one per line, skipping what the index style ignores.</summary>
	internal static class Words
	{
		public static string Split(string inStr, IndexStyleData inStyle)
		{
			// Ignored words may be separated by spaces, commas or semicolons. With no style,
			// nothing is ignored.
			var ignore = (inStyle?.IgnoreWords ?? "").Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
			// Example: "The cat, a dog" with IgnoreLength 1 and IgnoreWords "the" gives
			// "cat\ndog".
			var words = Regex.Matches(inStr ?? "", @"\w+").Cast<Match>().Select(m => m.Value)
				.Where(w => w.Length > (inStyle?.IgnoreLength ?? 0) && !ignore.Contains(w, StringComparer.OrdinalIgnoreCase));
			return string.Join("\n", words);
		}
	}

	public unsafe partial class VBinaryLink
	{
		/// <summary>
		/// Each setter saves the field metadata at once.
		/// </summary>
		public virtual uint MaxLength { get => (uint)D.Param; set { D.Param = (int)value; D.SaveMeta(); } }
	}

	public unsafe partial class VDouble
	{
		public virtual short Precision { get => D.Precision; set { D.Precision = value; D.SaveMeta(); } }
		public virtual short Scale { get => D.Scale; set { D.Scale = value; D.SaveMeta(); } }
	}

	public unsafe partial class VFloat
	{
		public virtual short Precision { get => D.Precision; set { D.Precision = value; D.SaveMeta(); } }
		public virtual short Scale { get => D.Scale; set { D.Scale = value; D.SaveMeta(); } }
	}

	public unsafe partial class VDate
	{
		/// <summary>
		/// An empty value reads as DateTime.MinValue, so Year, Month and Day all read 1.
		/// </summary>
		DateTime Current => D.Value is DateTime d ? d : DateTime.MinValue;
		/// <summary>
		/// Each part setter rebuilds the whole date from the other parts; for example, setting Day
		/// to 31 while Month is 2 throws kBadValue.
		/// </summary>
		public virtual int Year { get => Current.Year; set => Set(value, Current.Month, Current.Day); }
		public virtual int Month { get => Current.Month; set => Set(Current.Year, value, Current.Day); }
		public virtual int Day { get => Current.Day; set => Set(Current.Year, Current.Month, value); }
		public virtual void Set(int inYear, int inMonth, int inDay) => D.SetValue(Make(() => new DateTime(inYear, inMonth, inDay)));
		public virtual void SetDate(DateTime inValue) => D.SetValue(inValue);
		public virtual DateTime GetDate() => Current;

		/// <summary>
		/// Turns a range error from DateTime into a VException with kBadValue.
		/// </summary>
		internal static DateTime Make(Func<DateTime> inMake)
		{
			try { return inMake(); }
			catch (ArgumentOutOfRangeException) { throw new VException(VStatus.kBadValue, "Not a valid date or time"); }
		}
	}

	public unsafe partial class VTime
	{
		DateTime Current => D.Value is DateTime d ? d : DateTime.MinValue;
		/// <summary>
		/// The other parts are read through the getters, so an empty field starts from
		/// 00:00:00.000.
		/// </summary>
		public virtual int Hour { get => Current.Hour; set => Set(value, Minute, Second, MilliSecond); }
		public virtual int Minute { get => Current.Minute; set => Set(Hour, value, Second, MilliSecond); }
		public virtual int Second { get => Current.Second; set => Set(Hour, Minute, value, MilliSecond); }
		public virtual int MilliSecond { get => Current.Millisecond; set => Set(Hour, Minute, Second, value); }
		public virtual void Set(int inHour, int inMinute, int inSecond, int inMilliSecond) =>
			D.SetValue(VDate.Make(() => new DateTime(1, 1, 1, inHour, inMinute, inSecond, inMilliSecond)));
		public virtual void Set(int inHour, int inMinute, int inSecond) => Set(inHour, inMinute, inSecond, 0);
		public virtual void SetTime(DateTime inValue) => D.SetValue(inValue);
		public virtual DateTime GetTime() => Current;
	}

	public unsafe partial class VDateTime
	{
		DateTime Current => D.Value is DateTime d ? d : DateTime.MinValue;
		void Set(int y, int mo, int d, int h, int mi, int s, int ms) => D.SetValue(VDate.Make(() => new DateTime(y, mo, d, h, mi, s, ms)));
		DateTime C => Current;
		public virtual int Year { get => C.Year; set => Set(value, C.Month, C.Day, C.Hour, C.Minute, C.Second, C.Millisecond); }
		public virtual int Month { get => C.Month; set => Set(C.Year, value, C.Day, C.Hour, C.Minute, C.Second, C.Millisecond); }
		public virtual int Day { get => C.Day; set => Set(C.Year, C.Month, value, C.Hour, C.Minute, C.Second, C.Millisecond); }
		public virtual int Hour { get => C.Hour; set => Set(C.Year, C.Month, C.Day, value, C.Minute, C.Second, C.Millisecond); }
		public virtual int Minute { get => C.Minute; set => Set(C.Year, C.Month, C.Day, C.Hour, value, C.Second, C.Millisecond); }
		public virtual int Second { get => C.Second; set => Set(C.Year, C.Month, C.Day, C.Hour, C.Minute, value, C.Millisecond); }
		public virtual int MilliSecond { get => C.Millisecond; set => Set(C.Year, C.Month, C.Day, C.Hour, C.Minute, C.Second, value); }
		public virtual void SetDateTime(DateTime inValue) => D.SetValue(inValue);
		public virtual DateTime GetDateTime() => Current;
	}

	public unsafe partial class VObjectPtr
	{
		public override void __setInternalPointer(I_Field* inField)
		{
			base.__setInternalPointer(inField);
			// Binds the kObjectPtr link whose pointer field is this field; it is null when there
			// is none or the field is unbound.
			LinkData l = inField == null ? null : inField->D.Table.Db.Links.FirstOrDefault(x => x.PtrField == inField->D && x.Kind == EVLinkKind.kObjectPtr);
			mpVNETLink = l == null ? null : (VLink2)Wrap.Link(l);
		}

		public virtual IVTable Target
		{
			get => Wrap.Table(D.Target);
			// The setter always throws.
			set => throw new VException(VStatus.kNotSupported, "The target of an ObjectPtr field is fixed when it is created");
		}

		/// <summary>Fills this pointer from a relational key: each record points to the target record whose
		/// inPrimaryKey equals its own inForeignKey.</summary>
		public virtual void ConvertFromRDB(IVField inPrimaryKey, IVField inForeignKey)
		{
			FieldData pk = Wrap.Of(inPrimaryKey), fk = Wrap.Of(inForeignKey);
			TableData owner = D.Table;
			foreach (uint id in owner.AllIds())
			{
				// Loads the record first so fk.Value is read from it.
				owner.Load(id);
				// A null key, or no match, gives 0; the search stops at the first hit.
				uint target = fk.Value == null ? 0 : pk.Find(pk.Equal(fk.Value), null, true, 1).Items.FirstOrDefault();
				// Reloads so that the update goes to record id even if the lookup moved the
				// current record.
				owner.Load(id);
				// 0 means no match and is stored as null, which clears the pointer.
				D.SetValue(target == 0 ? null : target);
				owner.UpdateRecord();
			}
		}
	}
}
