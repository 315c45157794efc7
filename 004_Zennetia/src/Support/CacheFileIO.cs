using System;
using System.IO;

namespace Support
{
	/// <summary>
	/// File access of the disk tile cache: whole files written and read in one go (an IOException
	/// is left to the caller's retry), and byte ranges cut out of a cached file.
	/// </summary>
	internal static class CacheFileIO
	{
		/// <summary>Writes the whole stream to the file, creating its folder first.</summary>
		internal static void TryWriteFile(string path, Stream content)
		{
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
			using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				content.Position = 0;
				content.CopyTo(file);
			}
		}

		/// <summary>Reads the whole file into memory; a missing file gives null.</summary>
		internal static Stream TryReadFile(string path)
		{
			if (!File.Exists(path)) return null;
			return new MemoryStream(File.ReadAllBytes(path));
		}

		/// <summary>The bytes from offset, length long.</summary>
		internal static byte[] Slice(Stream stream, int offset, int length)
		{
			var bytes = new byte[length];
			stream.Position = offset;
			int read = 0;
			while (read < length)
			{
				int n = stream.Read(bytes, read, length - read);
				if (n == 0) throw new EndOfStreamException("The cached tile file is shorter than its header says");
				read += n;
			}
			return bytes;
		}

		/// <summary>The bytes from offset, length long, as a stream of their own.</summary>
		internal static Stream GetRange(Stream stream, int offset, int length)
		{
			return new MemoryStream(Slice(stream, offset, length));
		}
	}
}
