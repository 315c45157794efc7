using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ExifLibrary {
	// The classes of ExifLibrary that LanraVia.Exif.ExifFile uses, beside ExifLibrary's enums
	// (enums.cs): reading the Exif block (APP1) of a JPEG file into properties and writing it back.
	// A tag value is IFD base (IFD enum) plus the TIFF tag id, as in ExifTag.

	/// <summary>An image file and its Exif properties. Only JPEG files carry properties here.</summary>
	public class ImageFile {
		byte[] _bytes;

		public ImageFileFormat Format { get; private set; }
		public ExifPropertyCollection Properties { get; } = new ExifPropertyCollection();
		/// <summary>The embedded JPEG thumbnail, or null.</summary>
		public byte[] Thumbnail { get; private set; }

		public static ImageFile FromFile(string file) {
			// The whole file stays in memory, because Save copies everything except the old Exif
			// segment from it.
			var img = new ImageFile { _bytes = File.ReadAllBytes(file) };
			var b = img._bytes;
			// The format is chosen by the leading magic bytes. A file that matches none keeps the
			// default Format value and gets no properties.
			if (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8) img.Format = ImageFileFormat.JPEG;
			else if (b.Length > 3 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') img.Format = ImageFileFormat.PNG;
			else if (b.Length > 3 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F') img.Format = ImageFileFormat.GIF;
			else if (b.Length > 3 && ((b[0] == 'I' && b[1] == 'I') || (b[0] == 'M' && b[1] == 'M'))) img.Format = ImageFileFormat.TIFF;
			if (img.Format == ImageFileFormat.JPEG) {
				int app1 = FindExifSegment(b, out int len);
				// Skips marker (2), length (2) and "Exif\0\0" (6) to reach the TIFF header. The
				// length field counts itself and the 6 identifier bytes, so a length of 1000 means
				// 992 TIFF bytes.
				if (app1 >= 0)
					img.ReadTiff(b, app1 + 10, len - 8);
			}
			return img;
		}

		/// <summary>Offset of the APP1 "Exif" marker and its length field value, or -1.</summary>
		static int FindExifSegment(byte[] b, out int len) {
			len = 0;
			// Starts after the two SOI bytes.
			int i = 2;
			// Each step needs a marker byte and a 2-byte length. A non-marker byte ends the scan.
			while (i + 4 <= b.Length && b[i] == 0xFF) {
				byte marker = b[i + 1];
				// The scan stops at start-of-scan or end-of-image, since no metadata segment can
				// follow them.
				if (marker == 0xDA || marker == 0xD9) break;
				// The big-endian segment length includes its own two bytes but not the marker.
				int l = (b[i + 2] << 8) | b[i + 3];
				// APP1 can hold other payloads, so only the "Exif" identifier is accepted.
				if (marker == 0xE1 && i + 10 <= b.Length && Encoding.ASCII.GetString(b, i + 4, 4) == "Exif") {
					len = l;
					return i;
				}
				// The next marker starts after the 2 marker bytes plus the segment length.
				i += 2 + l;
			}
			return -1;
		}

		void ReadTiff(byte[] b, int start, int length) {
			// The first header byte gives the byte order: 'I' means little-endian, anything else
			// big-endian. All offsets below are relative to start.
			var r = new TiffReader(b, start, b[start] == 'I');
			uint ifd0 = r.U32(4);
			// IFD0's next-IFD link is IFD1, the thumbnail IFD.
			uint ifd1 = ReadIfd(r, ifd0, IFD.Zeroth);
			if (ifd1 != 0) {
				ReadIfd(r, ifd1, IFD.First);
				// The thumbnail offset is relative to the TIFF start, hence start + o below.
				var off = Properties.FirstOrDefault(p => p.Tag == ExifTag.ThumbnailJPEGInterchangeFormat)?.Value;
				var tlen = Properties.FirstOrDefault(p => p.Tag == ExifTag.ThumbnailJPEGInterchangeFormatLength)?.Value;
				if (off != null && tlen != null) {
					int o = Convert.ToInt32(off), l = Convert.ToInt32(tlen);
					// A thumbnail reaching past the file is dropped without error.
					if (start + o + l <= b.Length)
						Thumbnail = b.Skip(start + o).Take(l).ToArray();
				}
				// These two entries are dropped even when no thumbnail was taken, because
				// WriteTiff writes them again from Thumbnail. Keeping them would duplicate the
				// entries.
				Properties.RemoveAll(p => p.Tag == ExifTag.ThumbnailJPEGInterchangeFormat || p.Tag == ExifTag.ThumbnailJPEGInterchangeFormatLength);
			}
		}

		/// <summary>Reads one IFD and the IFDs it points to; returns the offset of the next IFD.</summary>
		uint ReadIfd(TiffReader r, uint offset, IFD ifd) {
			// Offset 0 ends an IFD chain. The bounds check stops a bad offset from reading past
			// the block.
			if (offset == 0 || offset + 2 > r.Length) return 0;
			int count = r.U16(offset);
			for (int i = 0; i < count; i++) {
				// Each entry is 12 bytes: id 2, type 2, count 4, then value or offset 4.
				uint e = offset + 2 + (uint)i * 12;
				ushort id = r.U16(e);
				var type = (InterOpType)r.U16(e + 2);
				uint n = r.U32(e + 4);
				int size = TypeSize(type) * (int)n;
				// Values of up to 4 bytes sit in the entry itself. Three RATIONALs, 24 bytes, sit
				// at the offset instead.
				uint dataoff = size <= 4 ? e + 8 : r.U32(e + 8);
				// A huge count can wrap size negative. Such entries, and entries reaching past the
				// block, are skipped.
				if (size < 0 || dataoff + size > r.Length) continue;
				// Adding the IFD base keeps equal ids in different IFDs as distinct tags.
				var tag = (ExifTag)((int)ifd + id);
				// Pointer tags are followed but not kept as properties, since WriteTiff rebuilds
				// them. The next-IFD link of a sub-IFD is ignored.
				if (tag == ExifTag.EXIFIFDPointer) { ReadIfd(r, r.U32(dataoff), IFD.EXIF); continue; }
				if (tag == ExifTag.GPSIFDPointer) { ReadIfd(r, r.U32(dataoff), IFD.GPS); continue; }
				if (tag == ExifTag.InteroperabilityIFDPointer) { ReadIfd(r, r.U32(dataoff), IFD.Interop); continue; }
				Properties.AddRead(ExifProperty.FromRaw(tag, type, n, r.Bytes(dataoff, size), r.LittleEndian));
			}
			return r.U32(offset + 2 + (uint)count * 12);
		}

		/// <summary>
		/// BYTE, ASCII, UNDEFINED and any unknown type count as 1 byte per value.
		/// </summary>
		internal static int TypeSize(InterOpType t) {
			switch (t) {
				case InterOpType.SHORT: case InterOpType.SSHORT: return 2;
				case InterOpType.LONG: case InterOpType.SLONG: case InterOpType.FLOAT: return 4;
				case InterOpType.RATIONAL: case InterOpType.SRATIONAL: case InterOpType.DOUBLE: return 8;
				default: return 1;
			}
		}

		/// <summary>Writes the image to file with a new Exif block built from Properties.</summary>
		public void Save(string file) {
			if (Format != ImageFileFormat.JPEG)
				throw new NotSupportedException("Exif can only be written to JPEG files.");
			var tiff = WriteTiff();
			var ms = new MemoryStream();
			ms.WriteByte(0xFF); ms.WriteByte(0xD8);
			// The segment length is the TIFF size plus 2 length bytes plus 6 identifier bytes, so
			// 992 gives 1000.
			int seglen = tiff.Length + 8;
			ms.WriteByte(0xFF); ms.WriteByte(0xE1);
			ms.WriteByte((byte)(seglen >> 8)); ms.WriteByte((byte)seglen);
			ms.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
			ms.Write(tiff, 0, tiff.Length);
			// This looks in the old bytes, before _bytes is replaced below.
			int old = FindExifSegment(_bytes, out int oldlen);
			int i = 2;
			// If the old Exif segment directly follows SOI it is skipped. Otherwise the segments
			// before it are copied first, then it is skipped. With no old segment, everything
			// after SOI is kept. Example: old = 20 and oldlen = 1000 resume at 1022.
			if (old == 2) i = 2 + 2 + oldlen;
			else if (old > 2) { ms.Write(_bytes, 2, old - 2); i = old + 2 + oldlen; }
			ms.Write(_bytes, i, _bytes.Length - i);
			// Kept, so a second Save finds and replaces the segment just written.
			_bytes = ms.ToArray();
			File.WriteAllBytes(file, _bytes);
		}

		byte[] WriteTiff() {
			// IFD bases are multiples of 100000, so truncating a tag gives its IFD. Entries are
			// sorted by id because TIFF expects ascending tag order.
			var groups = Properties.GroupBy(p => (IFD)((int)p.Tag / 100000 * 100000)).ToDictionary(g => g.Key, g => g.OrderBy(p => (int)p.Tag % 100000).ToList());
			List<ExifProperty> Get(IFD ifd) => groups.TryGetValue(ifd, out var l) ? l : new List<ExifProperty>();
			var w = new TiffWriter();
			// Layout: header, IFD0, Exif IFD, Interop IFD, GPS IFD, IFD1, thumbnail.
			var zeroth = Get(IFD.Zeroth);
			var exif = Get(IFD.EXIF);
			var interop = Get(IFD.Interop);
			var gps = Get(IFD.GPS);
			var first = Get(IFD.First);
			// The Interop IFD hangs off the Exif IFD, so Interop properties alone still need an
			// Exif IFD.
			bool hasExif = exif.Count > 0 || interop.Count > 0, hasGps = gps.Count > 0, hasFirst = first.Count > 0 || Thumbnail != null;
			w.Header();
			uint ifd0 = w.Position;
			// One reserved slot each for the Exif and GPS pointers. They are dequeued in that
			// order, so the Exif block must come first.
			var p0 = w.Ifd(zeroth, (hasExif ? 1 : 0) + (hasGps ? 1 : 0), out uint next0, out var ptrs0);
			if (hasExif) {
				// The pointer is the current position, which is where the IFD written next begins.
				w.Patch(ptrs0.Dequeue(), (ushort)((int)ExifTag.EXIFIFDPointer % 100000), w.Position);
				w.Ifd(exif, interop.Count > 0 ? 1 : 0, out _, out var ptrsE);
				if (interop.Count > 0) {
					w.Patch(ptrsE.Dequeue(), (ushort)((int)ExifTag.InteroperabilityIFDPointer % 100000), w.Position);
					w.Ifd(interop, 0, out _, out _);
				}
			}
			if (hasGps) {
				w.Patch(ptrs0.Dequeue(), (ushort)((int)ExifTag.GPSIFDPointer % 100000), w.Position);
				w.Ifd(gps, 0, out _, out _);
			}
			if (hasFirst) {
				// IFD1 is linked through IFD0's next-IFD field.
				w.SetU32(next0, w.Position);
				w.Ifd(first, Thumbnail != null ? 2 : 0, out _, out var ptrs1);
				if (Thumbnail != null) {
					// The first reserved slot takes the thumbnail offset and the second its
					// length. The offset is the position where the thumbnail is appended.
					uint at = ptrs1.Dequeue(), atlen = ptrs1.Dequeue();
					w.Patch(at, (ushort)((int)ExifTag.ThumbnailJPEGInterchangeFormat % 100000), w.Position);
					w.Patch(atlen, (ushort)((int)ExifTag.ThumbnailJPEGInterchangeFormatLength % 100000), (uint)Thumbnail.Length);
					w.Append(Thumbnail);
				}
			}
			return w.ToArray();
		}

		sealed class TiffReader {
			readonly byte[] _b;
			readonly int _start;
			public readonly bool LittleEndian;
			public TiffReader(byte[] b, int start, bool le) { _b = b; _start = start; LittleEndian = le; }
			public long Length => _b.Length - _start;
			public ushort U16(uint o) => LittleEndian ? (ushort)(_b[_start + o] | _b[_start + o + 1] << 8) : (ushort)(_b[_start + o] << 8 | _b[_start + o + 1]);
			public uint U32(uint o) => LittleEndian
				? (uint)(_b[_start + o] | _b[_start + o + 1] << 8 | _b[_start + o + 2] << 16 | _b[_start + o + 3] << 24)
				: (uint)(_b[_start + o] << 24 | _b[_start + o + 1] << 16 | _b[_start + o + 2] << 8 | _b[_start + o + 3]);
			public byte[] Bytes(uint o, int n) { var r = new byte[n]; Array.Copy(_b, _start + o, r, 0, n); return r; }
		}

		/// <summary>Writes a little-endian TIFF block.</summary>
		sealed class TiffWriter {
			readonly List<byte> _b = new List<byte>();
			public uint Position => (uint)_b.Count;
			/// <summary>
			/// "II", 42, and an IFD0 offset of 8, which holds only because IFD0 is written right
			/// after the 8-byte header.
			/// </summary>
			public void Header() { _b.AddRange(new byte[] { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0 }); }
			void U16(ushort v) { _b.Add((byte)v); _b.Add((byte)(v >> 8)); }
			void U32(uint v) { _b.Add((byte)v); _b.Add((byte)(v >> 8)); _b.Add((byte)(v >> 16)); _b.Add((byte)(v >> 24)); }
			public void SetU32(uint at, uint v) { _b[(int)at] = (byte)v; _b[(int)at + 1] = (byte)(v >> 8); _b[(int)at + 2] = (byte)(v >> 16); _b[(int)at + 3] = (byte)(v >> 24); }
			/// <summary>
			/// Pads to an even length, so the next value starts on a word boundary as TIFF expects.
			/// </summary>
			public void Append(byte[] data) { _b.AddRange(data); if ((_b.Count & 1) != 0) _b.Add(0); }

			/// <summary>Fills a reserved entry with a LONG pointer or value.</summary>
			public void Patch(uint at, ushort id, uint value) {
				_b[(int)at] = (byte)id; _b[(int)at + 1] = (byte)(id >> 8);
				// Type LONG, with one value.
				_b[(int)at + 2] = (byte)InterOpType.LONG; _b[(int)at + 3] = 0;
				SetU32(at + 4, 1);
				SetU32(at + 8, value);
			}

			/// <summary>
			/// Writes an IFD of the properties plus reserved entries (filled later by Patch, whose
			/// offsets come back in order), then the values that do not fit into an entry.
			/// </summary>
			public uint Ifd(List<ExifProperty> props, int reserved, out uint nextptr, out Queue<uint> reservedAt) {
				uint start = Position;
				int n = props.Count + reserved;
				U16((ushort)n);
				var deferred = new List<Tuple<uint, byte[]>>();
				foreach (var p in props) {
					var data = p.ToRaw(out var type, out uint count);
					U16((ushort)((int)p.Tag % 100000));
					U16((ushort)type);
					U32(count);
					// Values of up to 4 bytes go inside the entry, zero-padded to 4.
					if (data.Length <= 4) {
						_b.AddRange(data);
						for (int i = data.Length; i < 4; i++) _b.Add(0);
					}
					else {
						// The offset is filled in once the entries and the next-IFD field are
						// written.
						deferred.Add(Tuple.Create(Position, data));
						U32(0);
					}
				}
				reservedAt = new Queue<uint>();
				for (int i = 0; i < reserved; i++) {
					reservedAt.Enqueue(Position);
					U16(0); U16(0); U32(0); U32(0);
				}
				nextptr = Position;
				// The next-IFD link is 0 until SetU32 links IFD1 to it.
				U32(0);
				foreach (var d in deferred) {
					SetU32(d.Item1, Position);
					Append(d.Item2);
				}
				return start;
			}

			public byte[] ToArray() => _b.ToArray();
		}
	}

	public class ExifPropertyCollection : IEnumerable<ExifProperty> {
		readonly List<ExifProperty> _items = new List<ExifProperty>();

		public IEnumerator<ExifProperty> GetEnumerator() => _items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

		internal void AddRead(ExifProperty p) { _items.Add(p); }
		internal void RemoveAll(Predicate<ExifProperty> match) { _items.RemoveAll(match); }

		public bool Remove(ExifProperty p) => _items.Remove(p);

		/// <summary>A single unsigned rational (e.g. GPSAltitude).</summary>
		public void Add(ExifTag tag, float value) {
			_items.Add(new ExifURational { Tag = tag, Value = MathEx.UFraction32.FromDouble(value) });
		}

		/// <summary>Degrees, minutes and seconds as three unsigned rationals (GPSLatitude/-Longitude).</summary>
		public void Add(ExifTag tag, float d, float m, float s) {
			_items.Add(new ExifProperty { Tag = tag, Value = new[] { MathEx.UFraction32.FromDouble(d), MathEx.UFraction32.FromDouble(m), MathEx.UFraction32.FromDouble(s) } });
		}

		/// <summary>A one-character reference (e.g. GPSLatitudeRef 'N').</summary>
		public void Add(ExifTag tag, byte value) {
			_items.Add(new ExifProperty { Tag = tag, Value = value });
		}
	}

	/// <summary>
	/// One Exif tag and its value: string (ASCII), byte for one-character references, DateTime
	/// for date tags, UFraction32 or UFraction32[] for rationals, numbers or arrays for the rest.
	/// </summary>
	public class ExifProperty {
		public ExifTag Tag { get; set; }
		public string Name => Tag.ToString();
		public object Value { get; set; }

		InterOpType _rawType;
		uint _rawCount;
		byte[] _raw;

		internal static ExifProperty FromRaw(ExifTag tag, InterOpType type, uint count, byte[] data, bool le) {
			ExifProperty p;
			Func<int, uint> u32 = o => le ? (uint)(data[o] | data[o + 1] << 8 | data[o + 2] << 16 | data[o + 3] << 24) : (uint)(data[o] << 24 | data[o + 1] << 16 | data[o + 2] << 8 | data[o + 3]);
			Func<int, ushort> u16 = o => le ? (ushort)(data[o] | data[o + 1] << 8) : (ushort)(data[o] << 8 | data[o + 1]);
			switch (type) {
				case InterOpType.ASCII:
					var s = Encoding.ASCII.GetString(data).TrimEnd('\0');
					// Dates that fail to parse become DateTime's default value. A one-character
					// string is stored as a byte, which ToRaw writes back as ASCII for GPS tags.
					if (tag == ExifTag.DateTimeOriginal || tag == ExifTag.DateTimeDigitized || tag == (ExifTag)((int)IFD.Zeroth + 0x132))
						p = new ExifDateTime { Value = ParseDate(s) };
					else if (tag == ExifTag.GPSDateStamp)
						p = new ExifProperty { Value = ParseDate(s) };
					else if (s.Length == 1)
						p = new ExifProperty { Value = (byte)s[0] };
					else
						p = new ExifProperty { Value = s };
					break;
				case InterOpType.RATIONAL:
					var f = new MathEx.UFraction32[count];
					for (int i = 0; i < count; i++)
						f[i] = new MathEx.UFraction32 { Numerator = u32(i * 8), Denominator = u32(i * 8 + 4) };
					// A single rational becomes an ExifURational; several stay as an array.
					p = count == 1 ? new ExifURational { Value = f[0] } : new ExifProperty { Value = f };
					break;
				case InterOpType.SHORT:
					var sh = new ushort[count];
					for (int i = 0; i < count; i++) sh[i] = u16(i * 2);
					p = new ExifProperty { Value = count == 1 ? (object)sh[0] : sh };
					break;
				case InterOpType.LONG:
					var lo = new uint[count];
					for (int i = 0; i < count; i++) lo[i] = u32(i * 4);
					p = new ExifProperty { Value = count == 1 ? (object)lo[0] : lo };
					break;
				case InterOpType.BYTE:
				case InterOpType.UNDEFINED:
					p = count == 1 ? new ExifProperty { Value = data[0] } : new ExifByteArray { Value = data };
					break;
				default:
					p = new ExifByteArray { Value = data };
					break;
			}
			p.Tag = tag;
			p._rawType = type;
			p._rawCount = count;
			// Raw bytes are kept only for little-endian files, because TiffWriter writes
			// little-endian. Big-endian values are re-encoded from Value.
			p._raw = le ? data : null;
			p._rawValue = p.Value;
			return p;
		}

		object _rawValue;

		static DateTime ParseDate(string s) {
			DateTime.TryParseExact(s, new[] { "yyyy:MM:dd HH:mm:ss", "yyyy:MM:dd" }, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.None, out var d);
			return d;
		}

		/// <summary>The TIFF type, count and little-endian bytes of the value.</summary>
		internal byte[] ToRaw(out InterOpType type, out uint count) {
			// Raw bytes are reused only while Value is still the object that was read. Assigning
			// any value, even an equal boxed number, re-encodes it.
			if (_raw != null && ReferenceEquals(_rawValue, Value)) {
				type = _rawType;
				count = _rawCount;
				return _raw;
			}
			var b = new List<byte>();
			void U32(uint v) { b.Add((byte)v); b.Add((byte)(v >> 8)); b.Add((byte)(v >> 16)); b.Add((byte)(v >> 24)); }
			switch (Value) {
				case string s:
					type = InterOpType.ASCII; b.AddRange(Encoding.ASCII.GetBytes(s + "\0")); count = (uint)b.Count; break;
				case DateTime d:
					type = InterOpType.ASCII;
					b.AddRange(Encoding.ASCII.GetBytes(d.ToString(Tag == ExifTag.GPSDateStamp ? "yyyy:MM:dd" : "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "\0"));
					count = (uint)b.Count; break;
				// A byte in the GPS tag range is written as an ASCII character plus NUL, count 2.
				// GPSAltitudeRef is excluded and stays a BYTE.
				case byte c when Tag > (ExifTag)IFD.GPS && Tag < (ExifTag)IFD.Interop && Tag != ExifTag.GPSAltitudeRef:
					type = InterOpType.ASCII; b.Add(c); b.Add(0); count = 2; break;
				case byte c:
					type = InterOpType.BYTE; b.Add(c); count = 1; break;
				case byte[] a:
					// Keeps the type read from the file, such as BYTE, when there is one.
					type = _raw != null ? _rawType : InterOpType.UNDEFINED; b.AddRange(a); count = (uint)a.Length; break;
				case MathEx.UFraction32 f:
					type = InterOpType.RATIONAL; U32(f.Numerator); U32(f.Denominator); count = 1; break;
				case MathEx.UFraction32[] fa:
					type = InterOpType.RATIONAL; foreach (var f in fa) { U32(f.Numerator); U32(f.Denominator); } count = (uint)fa.Length; break;
				case ushort us:
					type = InterOpType.SHORT; b.Add((byte)us); b.Add((byte)(us >> 8)); count = 1; break;
				case ushort[] usa:
					type = InterOpType.SHORT; foreach (var v in usa) { b.Add((byte)v); b.Add((byte)(v >> 8)); } count = (uint)usa.Length; break;
				case uint ui:
					type = InterOpType.LONG; U32(ui); count = 1; break;
				case uint[] uia:
					type = InterOpType.LONG; foreach (var v in uia) U32(v); count = (uint)uia.Length; break;
				// Unknown value types write no data and a count of 0.
				default:
					type = InterOpType.UNDEFINED; count = 0; break;
			}
			return b.ToArray();
		}

		public override string ToString() {
			switch (Value) {
				case MathEx.UFraction32[] fa: return string.Join(" ", fa.Select(f => f.ToString()));
				// GPS reference bytes are shown as characters, for example 'N'.
				case byte c when Tag > (ExifTag)IFD.GPS && Tag < (ExifTag)IFD.Interop: return ((char)c).ToString();
				case Array a: return string.Join(" ", a.Cast<object>());
				case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss");
				default: return Value?.ToString() ?? "";
			}
		}
	}

	public class ExifDateTime : ExifProperty {
		/// <summary>
		/// This hides the base Value. The cast throws when the base holds some other type.
		/// </summary>
		public new DateTime Value { get => (DateTime)base.Value; set => base.Value = value; }
	}

	public class ExifURational : ExifProperty {
		public new MathEx.UFraction32 Value { get => (MathEx.UFraction32)base.Value; set => base.Value = value; }
		public float ToFloat() => (float)(double)Value;
	}

	public class ExifByteArray : ExifProperty {
		public new byte[] Value { get => (byte[])base.Value; set => base.Value = value; }
	}

	public static class MathEx {
		public struct UFraction32 {
			public uint Numerator;
			public uint Denominator;

			/// <summary>The value with denominator 10000 (enough for GPS seconds and metres).</summary>
			public static UFraction32 FromDouble(double d) {
				// The sign is dropped and the resolution is 0.0001: 12.3456 gives 123456/10000.
				return new UFraction32 { Numerator = (uint)Math.Round(Math.Abs(d) * 10000), Denominator = 10000 };
			}

			/// <summary>
			/// A zero denominator yields 0 rather than infinity or NaN.
			/// </summary>
			public static explicit operator double(UFraction32 f) => f.Denominator == 0 ? 0 : (double)f.Numerator / f.Denominator;

			public override string ToString() => ((double)this).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
