/*
 * Static helpers shared across the program: loading embedded resources, checking and editing image
 * headers by their signature bytes, keeping CRC sidecar files for change detection, packing ARGB
 * colors, filtering strings and building HTML links, XML/JSON/BSON serialization, clamping numbers
 * and wrapping angles, bit flags, and parsing assembly names. No member holds instance state; the
 * only shared static data are the precomputed color properties and OADateBase. The PNG predicates
 * gate GetPngSize, IsPngPalette and PngUpdateResolutionDpi. FileHasChangedCrc and UpdateCrc both
 * go through GetFileCrc32, and the JSON methods share SkipReadonlyPropertiesResolver and
 * AppTypesBinder. Many methods catch exceptions and report failure as null, an empty string, false
 * or default(T) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.Xml.Serialization;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace LanraVia
{
    /// <summary>
    /// Helper Methods des EIProjektes
    /// </summary>
    public class HelperX
    {
        /// <summary>
        /// Writes every manifest resource name to the debug output, using the assembly that
        /// contains HelperX when none is passed. Both resource readers call it when a lookup fails.
        /// Debug.WriteLine output appears only in builds that define DEBUG.
        /// </summary>
        public static void PrintAllResources(Assembly assembly=null)
        {
            if(assembly==null)
                assembly = typeof(HelperX).GetTypeInfo().Assembly;
            foreach (var resourceName in assembly.GetManifestResourceNames())
            {
                Debug.WriteLine(resourceName);
            }
        }
        /// <summary>
        /// Text aus einem UTF8 codierten internem Textfile laden
        /// </summary>
        public static string ReadTextFromResource(string resourcename, Assembly assembly=null)
        {
            // A missing resource makes GetManifestResourceStream return null, and the StreamReader
            // constructor then throws. The catch turns that into a resource listing and a null
            // result. Disposing the reader also closes the resource stream. StreamReader decodes
            // as UTF-8 unless a byte order mark says otherwise.
            try
            {
                if (assembly == null)
                    assembly = typeof(HelperX).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream(resourcename);
                string text;
                using (var reader = new System.IO.StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
                return text;
            }
            catch (Exception)
            {
                PrintAllResources(assembly);
                return null;
            }
        }
        /// <summary>
        /// Gibt eine fullname.png nach byte[] zurück
        /// </summary>
        public static byte[] ReadImageFromResource(string resourcename,Assembly assembly=null)
        {
            // Reads the whole resource into an array sized from stream.Length. A missing resource
            // lists all names and breaks into an attached debugger before returning null. Any
            // exception also gives null.
            try
            {
                if (assembly==null)
                    assembly = typeof(HelperX).GetTypeInfo().Assembly;
                using (var stream = assembly.GetManifestResourceStream(resourcename))
                {
                    if(stream==null)
                    {
                        PrintAllResources();
                        if(Debugger.IsAttached)
                            Debugger.Break();
                        return null;
                    }
                    byte[] ba = new byte[stream.Length];
                    stream.Read(ba, 0, ba.Length);
                    return ba;
                }

            }
            catch (Exception )
            {
                return null;
            }
        }
        /// <summary>
        /// Verkleinert das Bild so dass es im angegebenen Rahmen mittig reinpasst
        /// </summary>
        public static void CenterFitImage(float image_w, float image_h, float fitin_w, float fitin_h, out float left, out float top, out float width, out float height)
        {
            // Uses the smaller of the two scale ratios so both sides fit, then centers the
            // leftover space. Example: a 200x100 image in a 100x100 frame gives ratios 0.5 and 1,
            // so the ratio is 0.5, the size is 100x50, left is 0 and top is 25. When the image is
            // smaller than the frame, the ratio exceeds 1 and the result is scaled up.
            float ratio_x = fitin_w / image_w;
            float ratio_y = fitin_h / image_h;
            float ratio = Math.Min(ratio_x, ratio_y);
            width = image_w * ratio;
            height = image_h * ratio;
            left = (fitin_w - width) / 2;
            top = (fitin_h - height) / 2;
        }

        /// <summary>
        /// The non-short-circuit | runs all three signature checks. True if any one matches. TIFF
        /// and SVG are not included.
        /// </summary>
        public static bool IsImage(byte[] bytes)
        {
            return IsImageJpg(bytes) | IsImagePng(bytes) | IsImageBmp(bytes);
        }
        /// <summary>
        /// In the PNG layout the IHDR width sits big-endian at bytes 16-19 and the height at 20-23.
        /// Each is reversed into the byte order BitConverter reads on little-endian hosts. Example:
        /// bytes 00 00 01 00 give width 256. Non-PNG input sets both sizes to 0 and returns false.
        /// </summary>
        public static bool GetPngSize(byte[] bytes, out int width, out int height)
        {
            if (IsImagePng(bytes))
            {
                byte[] warr = new byte[] { bytes[19], bytes[18], bytes[17], bytes[16] };
                width = BitConverter.ToInt32(warr, 0);
                byte[] harr = new byte[] { bytes[23], bytes[22], bytes[21], bytes[20] };
                height = BitConverter.ToInt32(harr, 0);
                return true;
            }
            width = 0;
            height = 0;
            return false;
        }

        /// <summary>
        /// Byte 25 is the IHDR color type in the PNG layout, and value 3 means an indexed palette
        /// image.
        /// </summary>
        public static bool IsPngPalette(byte[] bytes)
        {
            if (IsImagePng(bytes))
            {
                byte colortype = bytes[24];
                byte colortype2 = bytes[25];
                return colortype2 == 3;
            }
            return false;
        }

        /// <summary>
        /// Reads the whole file into memory and runs it through Crypt.Crc32. A missing file throws
        /// from File.ReadAllBytes.
        /// </summary>
        public static uint GetFileCrc32(string filename)
        {
            byte[] data = System.IO.File.ReadAllBytes(filename);
            var crc32 = new Crypt.Crc32();
            crc32.AddData(data);
            return crc32.Crc32Value;
        }
        /// <summary>
        /// The checksum lives in a sidecar file named filename plus ".crc", as decimal text. A
        /// missing or unparsable sidecar counts as changed, so new files are always reported. Call
        /// UpdateCrc after handling the file so that the next check reports false.
        /// </summary>
        public static bool FileHasChangedCrc(string filename)
        {
            string crcfile = filename + ".crc";
            if(!File.Exists(crcfile))
                return true;
            string crcstring = File.ReadAllText(crcfile);
            if (!UInt32.TryParse(crcstring, out uint crc))
                return true;
            return GetFileCrc32(filename) != crc;
        }

        public static void UpdateCrc(string filename)
        {
            // Writes the current checksum as the decimal text that FileHasChangedCrc parses,
            // overwriting any previous sidecar.
            System.IO.File.WriteAllText(filename + ".crc", GetFileCrc32(filename).ToString());
        }
        /// <summary>
        /// Änder die relativ an jedem PNG enthaltenen DPI Werte, um die Auflösung zu halten.
        /// Unnötige Änderungen in der DPI lassen das PNG wachsen.
        /// </summary>
        public static bool PngUpdateResolutionDpi(ref byte[] bytes, int newdpi)
        {
            // Sets both pHYs resolution fields of a PNG to newdpi, with the unit set to metre, and
            // fixes the chunk CRC. With exactly one "pHYs" match, the chunk is edited in place
            // only if its unit is 1 and either rounded dpi differs. Otherwise it returns false and
            // leaves the bytes untouched. With zero or several matches, a new chunk is inserted
            // and the array is replaced through ref. Non-PNG input returns false.
            if (IsImagePng(bytes))
            {
                byte[] pattern = new byte[]{0x70, 0x48, 0x59, 0x73};
                // PatternAt yields the positions where the four bytes "pHYs" occur. Each position
                // is the chunk type start, so the data follows 4 bytes later.
                var starts = bytes.PatternAt(pattern).ToList();
                if(starts.Count==1)
                {
                    // Chunk layout from the type start: X per unit at +4, Y at +8, unit byte at
                    // +12, CRC at +13. All multi-byte values are big-endian, so each group is
                    // reversed for BitConverter.
                    int xstart = starts[0] + 4;// 4=("pHYs")
                    byte[] dataX = new byte[] { bytes[xstart+3], bytes[xstart + 2], bytes[xstart + 1], bytes[xstart ] };
                    int xdpi = BitConverter.ToInt32(dataX, 0);
                    int ystart = starts[0] + 8;
                    byte[] dataY = new byte[] { bytes[ystart + 3], bytes[ystart + 2], bytes[ystart + 1], bytes[ystart] };
                    int ydpi = BitConverter.ToInt32(dataY, 0);
                    int measure_unit_start = starts[0] + 8 + 4;
                    byte measure_unit = bytes[measure_unit_start];
                    int crc_start = starts[0] + 8 + 4 + 1;
                    byte[] dataC = new byte[] { bytes[crc_start + 3], bytes[crc_start + 2], bytes[crc_start + 1], bytes[crc_start] };
                    uint originalCrc = BitConverter.ToUInt32(dataC, 0);
                    byte[] dataarray = new byte[13];
                    // The PNG chunk CRC covers the 4 type bytes plus the 9 data bytes, which is
                    // why exactly 13 bytes from the type start are hashed.
                    Array.Copy(bytes, starts[0], dataarray, 0, 13);
                    var crc32 = new Crypt.Crc32();
                    crc32.AddData(dataarray);
                    if (measure_unit == 1)
                    {
                        // Unit 1 stores pixels per metre. Multiplying by this factor and rounding
                        // gives dpi. Example: 3780 × 0.025403546 ≈ 96.03, which rounds to 96.
                        int oldXdpi = (int)Math.Round(xdpi * 0.025403546f, 0);
                        int oldYdpi = (int)Math.Round(ydpi * 0.025403546f, 0);

                        if (oldXdpi != newdpi || oldYdpi != newdpi)
                        {
                            // The reverse conversion truncates. Example: 300 dpi gives (int)(300 /
                            // 0.025403546) = 11809, written big-endian into both the X and Y
                            // fields.
                            byte[] newdpibytes = BitConverter.GetBytes((int)(newdpi / 0.025403546f));
                            bytes[xstart + 3] = newdpibytes[0]; bytes[xstart + 2] = newdpibytes[1]; bytes[xstart + 1] = newdpibytes[2]; bytes[xstart + 0] = newdpibytes[3];
                            bytes[ystart + 3] = newdpibytes[0]; bytes[ystart + 2] = newdpibytes[1]; bytes[ystart + 1] = newdpibytes[2]; bytes[ystart + 0] = newdpibytes[3];
                            // The CRC is recomputed after the new values are written, because it
                            // covers the changed data bytes.
                            dataarray = new byte[13];
                            Array.Copy(bytes, starts[0], dataarray, 0, 13);
                            var crc32new = new Crypt.Crc32();
                            crc32new.AddData(dataarray);
                            byte[] crcnew = BitConverter.GetBytes(crc32new.Crc32Value);
                            bytes[crc_start + 3] = crcnew[0]; bytes[crc_start + 2] = crcnew[1]; bytes[crc_start + 1] = crcnew[2]; bytes[crc_start + 0] = crcnew[3];
                            return true;
                        }
                    }
                }
                else
                {
                    // A complete 21-byte pHYs chunk: length 9, type "pHYs", 8 bytes for X and Y,
                    // unit 1 (metre), and 4 CRC bytes filled in below.
                    var header = new byte[] { 0,0,0,0x9, 0x70, 0x48, 0x59, 0x73,0,0,0,0,0,0,0,0, 1, 0, 0, 0, 0};
                    byte[] newdpibytes = BitConverter.GetBytes((int)(newdpi / 0.025403546f));
                    int xstart = 8;// 4=("pHYs")
                    int ystart = 8 + 4;
                    header[xstart + 3] = newdpibytes[0]; header[xstart + 2] = newdpibytes[1]; header[xstart + 1] = newdpibytes[2]; header[xstart + 0] = newdpibytes[3];
                    header[ystart + 3] = newdpibytes[0]; header[ystart + 2] = newdpibytes[1]; header[ystart + 1] = newdpibytes[2]; header[ystart + 0] = newdpibytes[3];
                    byte[] dataarray = new byte[13];
                    Array.Copy(header, 4, dataarray, 0, 13);
                    var crc32new = new Crypt.Crc32();
                    crc32new.AddData(dataarray);
                    byte[] crcnew = BitConverter.GetBytes(crc32new.Crc32Value);
                    // Within this header the type starts at offset 4, so the CRC follows the 13
                    // hashed bytes at offset 17.
                    int crc_start = 17;
                    header[crc_start + 3] = crcnew[0]; header[crc_start + 2] = crcnew[1]; header[crc_start + 1] = crcnew[2]; header[crc_start + 0] = crcnew[3];
                    // Offset 33 is just past the 8-byte signature and the 25-byte IHDR chunk (4
                    // length + 4 type + 13 data + 4 CRC). The new chunk therefore becomes the
                    // second chunk.
                    int header_start = 33;
                    byte[] newbytes = new byte[bytes.Length+header.Length];
                    Array.Copy(bytes, 0, newbytes, 0, header_start);
                    Array.Copy(header, 0, newbytes, header_start, header.Length);
                    int restbytes = bytes.Length - header_start;
                    Array.Copy(bytes, header_start, newbytes, header_start + header.Length, restbytes);
                    bytes = newbytes;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Tests the first four PNG signature bytes and requires more than 5 bytes in total. Null
        /// gives false.
        /// </summary>
        public static bool IsImagePng(byte[] bytes)
        {
            if (bytes == null)
                return false;
            const int lenpng = 4;
            if (bytes.Length > (lenpng + 1) && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47)
                return true;
            return false;
        }
        /// <summary>
        /// Accepts both TIFF byte orders: "II" followed by 42 little-endian, or "MM" followed by 42
        /// big-endian.
        /// </summary>
        public static bool IsImageTif(byte[] bytes)
        {
            if (bytes == null)
                return false;
            const int len_tif = 4;
            if (bytes.Length > (len_tif + 1)
                && (bytes[0] == 0x49 && bytes[1] == 0x49 && bytes[2] == 0x2a && bytes[3] == 0
                || bytes[0] == 0x4d && bytes[1] == 0x4d && bytes[2] == 0 && bytes[3] == 0x2a))
                return true;
            return false;
        }
        /// <summary>
        /// Only the two "BM" bytes are checked. The length must exceed 15, which is just past the
        /// 14-byte file header.
        /// </summary>
        public static bool IsImageBmp(byte[] bytes)
        {
            if (bytes == null)
                return false;
            const int len = 14;
            if (bytes.Length > (len + 1) && bytes[0] == 0x42 && bytes[1] == 0x4D)
                return true;
            return false;
        }

        /// <summary>
        /// Looks for "svg" in the text that ToStringByteArray(10) makes from the bytes, so it
        /// relies on that tag appearing near the start.
        /// </summary>
        public static bool IsSvg(byte[] bytes)
        {
            if (bytes == null)
                return false;
            return bytes.ToStringByteArray(10).ContainsCaseInvariant("svg");
        }
        /// <summary>
        /// Requires both the JPEG start marker FF D8 at the front and the end marker FF D9 as the
        /// last two bytes, so truncated or padded files fail.
        /// </summary>
        public static bool IsImageJpg(byte[] bytes)
        {
            if (bytes == null)
                return false;
            int len = bytes.Length;
            const int lenjpg = 5;
            if (len > (lenjpg) && bytes[0] == 0xff && bytes[1] == 0xd8 && bytes[len - 2] == 0xff && bytes[len - 1] == 0xd9)
                return true;
            return false;
        }
        /// <summary>
        /// Daten im UTF8-Format in einen Stream kopieren
        /// </summary>
        public static void CopyStringStream(string utf8string, System.IO.Stream writestream)
        {
            // Encodes the text as UTF-8 without a byte order mark and appends it at writestream's
            // current position. The stream is not rewound or closed.
            try
            {
                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(utf8string)))
                {
                    ms.CopyTo(writestream);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies from the source stream's current position to its end, then decodes the collected
        /// bytes as UTF-8. The source is left open.
        /// </summary>
        public static string CopyStringStream(System.IO.Stream sourcestream)
        {
            try
            {
                using (MemoryStream writestream = new MemoryStream())
                {
                    sourcestream.CopyTo(writestream);
                    return new UTF8Encoding().GetString(writestream.ToArray(), 0, (int)writestream.Length);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// liest einen UTF8 Text Stream aus
        /// </summary>
        public static string ReadStringStream(System.IO.Stream stream)
        {
            // Disposing the reader also closes the passed stream. Any read error yields an empty
            // string instead of an exception.
            try
            {
                string text;
                using (var reader = new System.IO.StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
                return text;
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
        /// <summary>
        /// liest einen UTF8 Text Stream zeilenweise aus
        /// </summary>
        public static IEnumerable<string> ReadLinesStream(System.IO.Stream stream)
        {
            // A lazy iterator: nothing is read until enumeration starts. The reader and the stream
            // close when enumeration completes or the enumerator is disposed. Line endings are
            // stripped from each line.
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    yield return line;
            }
        }
        /// <summary>
        /// Kopiert den Inhalt eines Streams nach byte[]
        /// </summary>
        public static byte[] CopyStreamToByteArray(System.IO.Stream sourcestream)
        {
            // Copies from the current position to the end. Exceptions propagate to the caller.
            try
            {
                using (MemoryStream writestream = new MemoryStream())
                {
                    sourcestream.CopyTo(writestream);
                    return writestream.ToArray();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each component is masked to 8 bits and shifted into place. An alpha of 128 or more sets
        /// the sign bit, so opaque colors are negative ints. Example: alpha 255 with white is
        /// 0xFFFFFFFF, which is -1.
        /// </summary>
        public static int Argb2Color(int a, int r, int g, int b)
        {
            int result = 0
                | (a & 0xFF) << 24
                | (r & 0xFF) << 16
                | (g & 0xFF) << 8
                | (b & 0xFF) << 0;
            return result;
        }
        public static int Rgb2Color(int r, int g, int b)
        {
            // Alpha is fixed at fully opaque.
            int a = 0xff;
            int result = 0
                | (a & 0xFF) << 24
                | (r & 0xFF) << 16
                | (g & 0xFF) << 8
                | (b & 0xFF) << 0;
            return result;
        }
        public static int Argb2Color(double a, double r, double g, double b)
        {
            // Components in the range 0..1 are scaled to 0..255 and truncated. Example: 0.5 gives
            // 127, not 128.
            return Argb2Color((int)(a * 255), (int)(r * 255), (int)(g * 255), (int)(b * 255));
        }
        /// <summary>
        /// Evaluated once, during static initialization of HelperX.
        /// </summary>
        public static int ColorWhite { get; } = Rgb2Color(255,255,255);
        public static int ColorBlack { get; } = Rgb2Color(0, 0, 0);
        public static int ColorGrey { get; } = Rgb2Color(100, 100, 100);
        public static int ColorBlue { get; } = Rgb2Color(0, 0, 255);
        public static int ColorGreen { get; } = Rgb2Color(0, 255, 0);
        public static int ColorLightBlue { get; } = Rgb2Color(100, 100, 255);

        /// <summary>
        /// Hue is in degrees and is split into six 60° sectors. f is the position within the
        /// sector, and p, q and t are the ramp values. Example: hue 120, saturation 1, brightness 1
        /// gives index 2, f 0, p 0, t 0, which is pure green. A hue of 360 or above, or below 0,
        /// gives an index with no case, so r, g and b stay 0 (black). Saturation of 0 or less gives
        /// grey at the given brightness.
        /// </summary>
        public static int Hsb2Color(float hue, float saturation, float brightness, float alpha = 1)
        {
            float r = 0;
            float g = 0;
            float b = 0;

            if (saturation <= 0)
            {
                r = g = b = brightness;
            }
            else
            {
                float i = hue / 60f;
                int index = (int)Math.Floor(i);
                float f = i - index;
                float p = brightness * (1 - saturation);
                float q = brightness * (1 - saturation * f);
                float t = brightness * (1 - saturation * (1 - f));

                switch (index)
                {
                    case 0:
                        r = brightness;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = brightness;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = brightness;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = brightness;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = brightness;
                        break;
                    case 5:
                        r = brightness;
                        g = p;
                        b = q;
                        break;
                    default:
                        break;
                }
            }
            return Argb2Color(alpha, r, g, b);
        }
        /// <summary>
        /// wendet einen Alphawert auf eine Farbe an. Dabei wird ganz einfach die Farbe mit Weiß gemischt
        /// </summary>
        /// <param name="color">die Ausgangsfarbe</param>
        /// <param name="alpha">der Transparenzwert</param>
        public static int ApplyAlpha2Color(int color, double alpha)
        {
            // Keeps the RGB bytes and replaces alpha with (1 - alpha) × 255. Example: alpha 0.25
            // gives 191. The indices assume BitConverter's little-endian order, where [0] is blue
            // and [2] is red.
            var cbytesa = Color2Argb(color);
            return Argb2Color((int)((1 - alpha) * 255), cbytesa[2], cbytesa[1], cbytesa[0]);
        }

        /// <summary>
        /// On little-endian hosts the result is ordered blue, green, red, alpha, which is the
        /// reverse of the name.
        /// </summary>
        public static byte[] Color2Argb(int color)
        {
            return BitConverter.GetBytes(color);
        }
        /// <summary>
        /// Reorders the little-endian bytes into red, green, blue and alpha floats in the range
        /// 0..1.
        /// </summary>
        public static float[] Color2FloatRGBA(int color)
        {
            byte[] bytes = BitConverter.GetBytes(color);
            return new float[] { bytes[2] / 255f, bytes[1] / 255f, bytes[0] / 255f, bytes[3] / 255f };
        }
        public static byte Color2Alpha(int color)
        {
            byte[] bytes = BitConverter.GetBytes(color);
            return bytes[3];
        }
        /// <summary>
        /// Count() may enumerate the whole sequence. Null counts as empty.
        /// </summary>
        public static bool IsListNotEmpty<T>(IEnumerable<T> list)
        {
            if (list == null)
                return false;
            if (list.Count() == 0)
                return false;
            return true;
        }
        public static bool IsListEmpty<T>(IEnumerable<T> list)
        {
            if (list == null)
                return true;
            if (list.Count() == 0)
                return true;
            return false;
        }
        /// <summary>
        /// aus einer Liste mit Werten den nächstgelegenen zu einer angegebenen Zahl suchen
        /// </summary>
        /// <param name="array_of_values">Liste mit zahlen</param>
        /// <param name="d">suchende Zahl</param>
        public static double ArrayGetClosest(List<double> array_of_values, double d)
        {
            // Assumes the list is sorted ascending. It stops at the first value above d and picks
            // whichever neighbour is nearer, with ties going to the larger one. Example: [1, 4,
            // 10] with d = 6 gives distances 2 and 4, so it returns 4. If d exceeds all values,
            // the last one is returned. An empty list makes Last() throw.
            for (int i = 0; i < array_of_values.Count; i++)
            {
                var value = array_of_values[i];
                if (d == value)
                    return d;
                if (value > d)
                {
                    if (i == 0)
                        return array_of_values[0];
                    double distanceLEFT = d - array_of_values[i - 1];
                    double distanceRIGHT = value - d;
                    if (distanceLEFT < distanceRIGHT)
                        return array_of_values[i - 1];
                    else
                        return array_of_values[i];
                }
            }
            return array_of_values.Last();
        }

        public static string HtmlLink(string link, string name=null, bool always=false)
        {
            if (name == null)
                name = link;
            if (link.Contains("@"))
                return $"<a href=\"mailto://{link}\" target=\"_blank\">{name}</a>";
            if (link.StartsWith("http",StringComparison.CurrentCultureIgnoreCase))
                return $"<a href=\"{link}\" target=\"_blank\">{name}</a>";
            if (always || link.StartsWith("www.", StringComparison.CurrentCultureIgnoreCase))
                return $"<a href=\"http://{link}\" target=\"_blank\">{name}</a>";
            return null;
         }
        public static bool ReplaceLinkHtml(ref string info, string start)
        {
            // Only the first occurrence of start is converted. The marker text stays in front of
            // the generated anchor.
            int lastindex = info.IndexOf(start);
            if (lastindex==-1)
                return false;
            lastindex += start.Length;
            // The do/while increments before testing, so the link text spans at least two
            // characters. It ends at the first comma, space, CR or LF, or at the end of the
            // string.
            int endindex = lastindex+1;
            do
            {
                endindex++;
            }
            while (endindex < info.Length && info[endindex] != ',' && info[endindex] != ' ' && info[endindex] != '\n'  && info[endindex] != '\r');
            string html = LanraVia.HelperX.HtmlLink(info.Substring(lastindex, endindex - lastindex), always: true);
            string first = info.Substring(0, lastindex);
            string last = (endindex < info.Length) ? info.Substring(endindex) : "";
            info = first + html + last;
            return true;
        }
        public static void AddToString(ref string text, string seperator, string addtext)
        {
            // Null or empty additions are ignored. Text that is null or whitespace-only is
            // replaced rather than given a leading separator.
            if (string.IsNullOrEmpty(addtext))
                return;
            if (string.IsNullOrWhiteSpace(text))
                text = addtext;
            else
                text += seperator + addtext;
        }
        public static void AddLine(ref string text, string addtext)
        {
            AddToString(ref text, Environment.NewLine, addtext);
        }
        /// <summary>
        /// Keeps only decimal digits. A null value throws when enumerated.
        /// </summary>
        public static string Filter_09(string value)
        {
            string checkstring = "01234567890";
            string ret = "";
            string n = value;
            foreach (char c in n)
                if (checkstring.IndexOf(c) >= 0)
                    ret += c;
            return ret;
        }
        /// <summary>
        /// Keeps digits, the dot and the minus sign, in their original positions. The result is not
        /// checked to be a valid number.
        /// </summary>
        public static string Filter_digit(string value)
        {
            string checkstring = "01234567890.-";
            string ret = "";
            string n = value;
            foreach (char c in n)
                if (checkstring.IndexOf(c) >= 0)
                    ret += c;
            return ret;
        }
        /// <summary>
        /// Like Filter_digit, but also keeps commas.
        /// </summary>
        public static string Filter_digitcomma(string value)
        {
            string checkstring = "01234567890,.-";
            string ret = "";
            string n = value;
            foreach (char c in n)
                if (checkstring.IndexOf(c) >= 0)
                    ret += c;
            return ret;
        }
        /// <summary>
        /// Keeps ASCII letters, digits, the dot and the underscore, plus spaces when allow_blank is
        /// set. Null or empty input returns an empty string.
        /// </summary>
        public static string Filter_09azAZ(string value, bool allow_blank = false)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            string checkstring = "._01234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (allow_blank)
                checkstring += " ";
            string ret = "";
            string n = value;
            foreach (char c in n)
                if (checkstring.IndexOf(c) >= 0)
                    ret += c;
            return ret;
        }
        /// <summary>
        /// Each rejected character is replaced by the whole replace string, which may be empty or
        /// longer than one character.
        /// </summary>
        public static string Filter_09azAZ_replace(string value, string replace)
        {
            string checkstring = "._01234567890abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string ret = "";
            string n = value;
            foreach (char c in n)
                if (checkstring.IndexOf(c) >= 0)
                    ret += c;
                else
                    ret += replace;


            return ret;
        }
        /// <summary>
        /// Nur die Zeichen aus "az09_" bleiben übrig
        /// </summary>
        public static string StringAZ_09(string s, bool allow_blank = false)
        {
            // Spaces become underscores and the text is lowercased before filtering, so letters
            // outside a–z, such as umlauts, are dropped. Example: "Hello World!" gives
            // "hello_world".
            string result = "";
            string allowedchars = "0123456789abcdefghijklmnopqrstuvwxyz_";
            if (allow_blank)
                allowedchars += " ";
            char[] chars = s.Replace(" ", "_").ToLower().ToCharArray();
            foreach (var c in chars)
            {
                if (allowedchars.Contains(c.ToString()))
                    result += c;
            }
            return result;
        }
        /// <summary>
        /// Uses local time in 24-hour form, so the strings sort chronologically as text.
        /// </summary>
        public static string NowToString()
        {
            return DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }

        /// <summary>
        /// Removes the characters the current platform forbids in file names. The rest are kept
        /// unchanged.
        /// </summary>
        public static string ProperFilename(string filename)
        {
            char[] invalidchars = Path.GetInvalidFileNameChars();
            string ret = "";
            string n = filename;
            foreach (char c in n)
                if (!invalidchars.Contains(c))
                    ret += c;
            return ret;
        }
        /// <summary>
        /// Erstellt einen 8 Byte "Shorthash" des Textes
        /// </summary>
        public static string GetHash8(string text)
        {
            // 123456789 ist der Mindestwert
            int start = 123456789;
            // Adds the UTF-8 byte values to the seed, so texts with the same bytes in any order
            // collide. The seed is 0x75BCD15, which is seven hex digits, hence the padding to
            // eight. Example: "A" (65) gives 0x75BCD56, which becomes "075BCD56".
            var bytes = Encoding.UTF8.GetBytes(text);
            foreach (var b in bytes)
                start += b;
            string shorthash = start.ToString("X4");
            if(shorthash.Length<8)
                shorthash = new string('0',8-shorthash.Length)+shorthash;
            return shorthash;
        }
        /// <summary>
        /// Text am Zeilenanfang schneiden
        /// </summary>
        public static string TruncMaxLines(string value, int maxlines)
        {
            // Splits on CRLF, LF or CR and keeps the first maxlines lines. Rejoining with
            // Environment.NewLine normalizes the line endings. maxlines 0 gives an empty string.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            string[] arr = value.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Take(maxlines).ToArray();
            return string.Join(Environment.NewLine, arr);
        }
        public static string RemoveHtmlTags(string value)
        {
            if (value != null)
            {
                // Only the exact lowercase <br> and <p> become line breaks, and a single pass
                // collapses doubled newlines. The non-greedy pattern then strips each tag. Because
                // '.' does not match a newline, a tag that spans lines is left in place.
                value = value.Replace("<br>", "\n").Replace("<p>", "\n").Replace("\n\n", "\n");
                value= System.Text.RegularExpressions.Regex.Replace(value, "<.*?>", string.Empty);
            }
            return value;
        }
        /// <summary>
        /// Parses the text as UTF-8 with XmlSerializer. On any failure it returns default(T) and
        /// passes the exception out. On success the out exception is null.
        /// </summary>
        public static T DeserialiseXmlString<T>(string xml, out Exception exception)
        {
            try
            {
                exception = null;
                using (MemoryStream ms = new MemoryStream(new UTF8Encoding().GetBytes(xml)))
                {
                    var ser = new XmlSerializer(typeof(T));
                    return (T)ser.Deserialize(ms);
                }
            }
            catch (Exception e)
            {
                exception = e;
                return default(T);
            }
            
        }
        /// <summary>
        /// Returns an empty string and the caught exception on failure, and null in exception on
        /// success.
        /// </summary>
        public static string SerialiseXmlString<T>(T data, out Exception exception)
        {
            try
            {
                exception = null;
                using (MemoryStream ms = new MemoryStream())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(ms, data);
                    return new UTF8Encoding().GetString(ms.ToArray(), 0, (int)ms.Length);
                }
            }
            catch (Exception e)
            {
                exception = e;
                return "";
            }
        }

        /// <summary>
        /// Passing namespaces controls the xmlns declarations that are written. Failures are
        /// rethrown.
        /// </summary>
        public static string SerialiseXmlString<T>(T data, XmlSerializerNamespaces namespaces = null)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    if (namespaces == null)
                        serializer.Serialize(ms, data);
                    else 
                        serializer.Serialize(ms, data, namespaces);
                    return new UTF8Encoding().GetString(ms.ToArray(), 0, (int)ms.Length);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Writes BSON using SkipReadonlyPropertiesResolver, so only settable properties without
        /// SQLite's Ignore attribute are stored. Any failure returns null.
        /// </summary>
        public static byte[] SerialiseJsonBinary<T>(T original_object)
        {

            try
            {
                using (var ms = new System.IO.MemoryStream())
                using (BsonWriter writer = new BsonWriter(ms))
                {
                    JsonSerializer serializer = new JsonSerializer()
                    {
                        ContractResolver = new SkipReadonlyPropertiesResolver()
                    };
                    serializer.Serialize(writer, original_object);
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Null input or any read error yields default(T). No custom resolver is used when reading.
        /// </summary>
        public static T DeserialiseJsonBinary<T>(Byte[] bytes)

        {
            try
            {
                if(bytes==null)
                    return default(T);
                using (var ms = new System.IO.MemoryStream(bytes))
                using (BsonReader reader = new BsonReader(ms))

                {
                    JsonSerializer serializer = new JsonSerializer();

                    return serializer.Deserialize<T>(reader);
                }
            }
            catch (Exception )
            {
                return default(T);
            }
        }
        
        public static T DeserialiseJsonString<T>(string json)
        {
            try
            {
                // Text lacking either brace is rejected. Trailing characters after the last '}' or
                // ']' are cut off. Example: "{\"a\":1}xyz" becomes "{\"a\":1}". Null input throws
                // inside the try and so also returns default(T).
                if (!json.Contains("{") || !json.Contains("}"))
                    return default(T);
                int end1 = json.LastIndexOf('}');
                int end2 = json.LastIndexOf(']');
                int end = Math.Max(end1, end2);
                if (end < json.Length - 1)
                {
                    json = json.Substring(0, end + 1);
                }
                // TypeNameHandling.Auto honours $type entries, and AppTypesBinder limits them to
                // the allowed types. Null values in the JSON leave the target members at their
                // defaults.
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    SerializationBinder = new AppTypesBinder(typeof(T).GetTypeInfo().Assembly),
                    NullValueHandling = NullValueHandling.Ignore
                };

                return JsonConvert.DeserializeObject<T>(json, jsonSettings);
            }
            catch (Exception )
            {
                return default(T);
            }
        }
        /// <summary>
        /// Rejects any $type whose resolved type fails IsAllowed by throwing
        /// JsonSerializationException. DeserialiseJsonString turns that into default(T).
        /// </summary>
        private class AppTypesBinder : DefaultSerializationBinder
        {
            private readonly Assembly allowed;
            public AppTypesBinder(Assembly allowed) { this.allowed = allowed; }
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                    throw new JsonSerializationException("Type not allowed: " + typeName);
                return type;
            }
            private bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, recursively.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                TypeInfo info = type.GetTypeInfo();
                if (info.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
                    return true;
                // Types from T's assembly or from HelperX's assembly are accepted.
                if (info.Assembly == allowed || info.Assembly == typeof(HelperX).GetTypeInfo().Assembly)
                    return true;
                // Other types must be generics from the assembly that holds List<T>, with every
                // type argument allowed in turn. Example: List<string> passes. Non-generic library
                // types other than string, decimal and DateTime are rejected.
                return info.IsGenericType && info.Assembly == typeof(List<>).GetTypeInfo().Assembly && type.GenericTypeArguments.All(IsAllowed);
            }
        }
        /// <summary>
        /// Keeps only properties that have a setter and lack SQLite.IgnoreAttribute, including one
        /// inherited from an overridden member.
        /// </summary>
        private class SkipReadonlyPropertiesResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
            {
                var props = type.GetRuntimeProperties().ToList();
                var usethisprops = props.Where(p=>p.CanWrite && !p.IsDefined(typeof(SQLite.IgnoreAttribute),true)).Select(p => p.Name).ToList();
                // Filters the base contract by name. Fields are not in the name list, so they are
                // dropped as well.
                return base.CreateProperties(type, memberSerialization).Where(p => usethisprops.Contains(p.PropertyName)).
                    ToList();
            }
        }
        /// <summary>
        /// Ein Object in Json String konvertieren
        /// </summary>
        public static string SerialiseJsonString<T>(T data, bool skipreadonlyproperties = false)
        {
            // Output is indented. $type is written only where the runtime type differs from the
            // declared one, and reference loops are skipped rather than thrown. Any failure gives
            // an empty string.
            try
            {
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    ContractResolver = skipreadonlyproperties ? new SkipReadonlyPropertiesResolver() : null
                };
                return JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented, jsonSettings);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Applies the minimum first, then the maximum, so if minValue &gt; maxValue the result is
        /// maxValue. Example: ClipD(5, 0, 3) gives 3.
        /// </summary>
        public static double ClipD(double n, double minValue, double maxValue)
        {
            return Math.Min(Math.Max(n, minValue), maxValue);
        }
        public static void Clip(ref double n, double minValue, double maxValue)
        {
            n = Math.Min(Math.Max(n, minValue), maxValue);
        }
        public static void Clip(ref float n, float minValue, float maxValue)
        {
            n = Math.Min(Math.Max(n, minValue), maxValue);
        }
        public static void Clip(ref int n, int minValue, int maxValue)
        {
            n = Math.Min(Math.Max(n, minValue), maxValue);
        }

        /// <summary>
        /// Zero means "unset", so the other value wins. Example: (0, 5) gives 5 and (3, 5) gives 3.
        /// Two zeros give 0.
        /// </summary>
        public static int MinIfNotNull(int v1, int v2)
        {
            if (v1 == 0)
                return v2;
            if (v2 == 0)
                return v1;
            return Math.Min(v1, v2);
        }
        /// <summary>
        /// Same zero-as-unset rule as the int overload. It is an exact comparison with 0.0.
        /// </summary>
        public static double MinIfNotNull(double v1, double v2)
        {
            if (v1 == 0)
                return v2;
            if (v2 == 0)
                return v1;
            return Math.Min(v1, v2);
        }

        /// <summary>
        /// gibt an ob sich eine Zahl zwischen zwei anderen Zahlen befindet
        /// </summary>
        public static bool IsBetween(int x, int xu, int xo)
        {
            // Inclusive at both ends, with the bounds accepted in either order. Example:
            // IsBetween(5, 10, 1) is true.
            if (xu > xo)
                return (x >= xo && x <= xu);
            else
                return (x >= xu && x <= xo);
        }
        /// <summary>
        /// gibt an ob sich eine Zahl zwischen zwei anderen Zahlen befindet
        /// </summary>
        public static bool IsBetween(double x, double xu, double xo)
        {
            // Inclusive range, with bounds in either order. A NaN x gives false.
            if (xu > xo)
                return (x >= xo && x <= xu);
            else
                return (x >= xu && x <= xo);
        }
        /// <summary>
        /// Values beyond ±1000 are treated as invalid and reset to 0. The loops then bring d into
        /// [-360, 360). Example: 725 becomes 5 and -400 becomes -40, while -360 stays -360.
        /// </summary>
        public static void Fix360(ref double d)
        {
            if (d < -1000 || d > 1000)
            {
                d = 0;
            }
            while (d >= 360)
            {
                d = d - 360;
            }
            while (d < -360)
            {
                d = d + 360;
            }

        }
        /// <summary>
        /// Same ±1000 reset, then wraps into [-180, 180]. Example: 190 becomes -170, while 180 and
        /// -180 are kept.
        /// </summary>
        public static void Fix180(ref double d)
        {
            if (d < -1000 || d > 1000)
            {
                d = 0;
            }
            while (d > 180)
            {
                d = d - 360;
            }
            while (d < -180)
            {
                d = d + 360;
            }

        }
        /// <summary>
        /// Builds key=value lines in the order title, local timestamp, type, message, then one
        /// level of inner exception, then the optional stack trace.
        /// </summary>
        public static string CreateExeptionMessage(Exception ex, bool incl_stacktrace = true, string title = null)
        {
            var info = new StringBuilder();
            if (!string.IsNullOrEmpty(title))
                info.AppendLine("title=" + title);
            info.AppendLine("date=" + DateTime.Now.ToString());
            info.AppendLine("type=" + ex.GetType().ToString());
            if (ex.Message != null)
                info.AppendLine("message=" + ex.Message);
            if (ex.InnerException != null)
            {
                info.AppendLine("innertypee" + ex.InnerException.GetType().ToString());
                info.AppendLine("innermessage=" + ex.InnerException.Message);
            }
            if (incl_stacktrace)
                info.AppendLine("stacktrace=" + ex.StackTrace);
            return info.ToString();
        }
        /// <summary>
        /// The base day of the OLE Automation date format. Whole days count from it and fractions
        /// give the time of day.
        /// </summary>
        static DateTime OADateBase = new DateTime(1899, 12, 30);
        /// <summary>
        /// Example: 1.5 is the base plus one day and 12 hours.
        /// </summary>
        public static DateTime FromOADate(double oadate)
        {
            return OADateBase.AddDays(oadate);
        }
        /// <summary>
        /// The inverse of FromOADate, using the same base. Times before the base give negative
        /// values.
        /// </summary>
        public static double ToOADate(DateTime date)
        {
            TimeSpan span = (date - OADateBase);
            return span.TotalDays;
        }


        public static string TodayToString()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }


        /// <summary>
        /// Uses the same formats as TodayToString and NowToString, so stamps from either helper
        /// compare alike.
        /// </summary>
        public static string DateToString(DateTime _date, bool justdate = false)
        {
            if (justdate)
                return _date.ToString("yyyyMMdd");
            return _date.ToString("yyyyMMdd_HHmmss");
        }


        /// <summary>
        /// löscht bzw. setzt ein einzelnes Bit
        /// </summary>
        /// <param name="v">der Containervariable</param>
        /// <param name="flag">1 mit bitverschiebung nach links, 1,2,4,8,...,128,256,...,32768,...</param>
        public static void FlagClear(ref int v, int flag)
        {
            // The OR sets the bits and the XOR then toggles them off, so every bit in flag ends
            // cleared. Example: v 0110 with flag 0010 gives 0100.
            v = v | flag;
            v = v ^ flag;
        }
        public static void FlagSet(ref int v, int flag)
        {
            v = v | flag;
        }
        public static void FlagSet(ref long v, long flag)
        {
            v = v | flag;
        }
        /// <summary>
        /// Sets the bits, then clears them again when setflag is false.
        /// </summary>
        public static void FlagSet(ref int v, int flag, bool setflag)
        {
            v = v | flag;
            if (!setflag)
                v = v ^ flag;
        }
        public static void FlagSet(ref long v, long flag, bool setflag)
        {
            v = v | flag;
            if (!setflag)
                v = v ^ flag;
        }
        /// <summary>
        /// With a multi-bit flag, all of its bits must be set. A flag of 0 is always true.
        /// </summary>
        public static bool IsFlagSet(int v, int flag)
        {
            return (v & flag) == flag;
        }
        public static bool IsFlagSet(long v, long flag)
        {
            return (v & flag) == flag;
        }
        /// <summary>
        /// True only when none of flag's bits are set in v.
        /// </summary>
        public static bool IsFlagNotSet(int v, int flag)
        {
            return (v & flag) == 0;
        }
        /// <summary>
        /// Neuer Waypoint-Name aus Anzahl und Format
        /// </summary>
        public static string NewWpName(int number, string format)
        {
            // Applies a numeric format string. Example: "000" with 7 gives "007". A format that
            // throws falls back to the plain number.
            try
            {
                return number.ToString(format);
            }
            catch (Exception)
            {
                return number.ToString();
            }
        }

        /// <summary>
        /// Replaces path separators and colons with underscores, collapses double underscores once,
        /// and trims underscores at the ends. Example: "C:\\a\\b.txt" gives "C_a_b.txt".
        /// </summary>
        public static string NameFromFilename(string filename)
        {
            return filename.Replace("\\", "_").Replace(":", "_").Replace("/", "_").Replace("__", "_").Trim('_');
        }
        public static string AddNowToFilename(string file)
        {
            // The directory part is dropped. The timestamp goes between the name and its
            // extension.
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file);
            return name + "_" + HelperX.NowToString() + ext;
        }
        /// <summary>
        /// Versionskram muss vor AssemblyName.Version beginnen
        /// </summary>
        public static string CutCulture(string assembly_fullname)
        {
            // Keeps the text before ", Culture", which is the name and version part of an assembly
            // full name. Input without that marker is returned unchanged.
            int cut = assembly_fullname.IndexOf(", Culture");
            if (cut > 0)
                return assembly_fullname.Substring(0, cut);
            return assembly_fullname;
        }
        public static string GetVersion(string assembly_fullname)
        {
            // Skips the 10 characters of ", Version=" and takes the text up to ", Culture". If
            // either marker is missing, the whole input is returned.
            int start = assembly_fullname.IndexOf(", Version");
            int end = assembly_fullname.IndexOf(", Culture");
            if (start > 0 && end > 0)
                return assembly_fullname.Substring(start + 10, end - start - 10);
            return assembly_fullname;
        }
        public static string GetAssemblyVersion(Assembly assembly)
        {
            return HelperX.GetVersion(assembly.FullName);
        }
        /// <summary>
        /// Spins the calling thread by polling DateTime.Now until the interval has passed. It keeps
        /// the thread busy instead of sleeping.
        /// </summary>
        public static void Wait(int milliseconds)
        {
            DateTime dt = DateTime.Now;
            TimeSpan ts;
            do
            {
                ts = DateTime.Now - dt;
            }
            while (ts.TotalMilliseconds < milliseconds);
        }
        public static bool IsGerman
        {
            // True only for the exact lowercase code "de". Regional forms such as "de-AT" do not
            // match.
            get { return Localization.AppResources.ResourceLanguage == "de"; }
        }
        public static bool IsProperEmail(string email)
        {
            // A loose check: trimmed length of at least 8 with an '@' and a '.' anywhere, in any
            // order. Null throws.
            return email.Trim().Length >= 8 && email.Contains("@") && email.Contains(".");
        }
        public static bool IsWebFile(string file)
        {
            // "http" also matches https. Other schemes and local paths return false.
            return file.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) || file.StartsWith("ftp:", StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
