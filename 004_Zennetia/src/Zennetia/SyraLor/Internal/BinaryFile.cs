using System.IO;
using System.Text;
#if !PocketPC
using System.Data;
#endif

namespace Zennetia.SyraLor.Internal
{
	/// <summary>
	/// Simple helper class to write to a file.
	/// </summary>
	public class BinaryFile
	{
		BinaryWriter m_BinaryWriter;

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryFile"/> class, 
		/// opening a new file for output.
		/// </summary>
		public BinaryFile(string filename)
		{
			InitBinaryFile(filename, false, 0, 0);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryFile"/> class, 
		/// opening a new file for output.
		/// </summary>
		/// <param name="filename">The filename to write to.</param>
		/// <param name="header_a">The first int to write immediately upon opening the file.</param>
		/// <param name="header_b">The second int to write immediately upon opening the file.</param>
		public BinaryFile(string filename, int header_a, int header_b)
		{
			InitBinaryFile(filename, false, header_a, header_b);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BinaryFile"/> class.
		/// </summary>
		/// <param name="filename">Name of the file to write to.</param>
		/// <param name="append">if set to <c>true</c>, append the output to the end of the file, if the file exists.
		/// Otherwise, a new blank file is created.</param>
		public BinaryFile(string filename, bool append)
		{
			InitBinaryFile(filename, append, 0, 0);
		}

		/// <summary>
		/// Gets the current offset in the file where the next byte will be written.
		/// </summary>
		public uint OffSet
		{
			get
			{
				return (uint) m_BinaryWriter.BaseStream.Position;
			}
		}

		private void InitBinaryFile(string filename, bool append, int header_a, int header_b)
		{
			if (!append)
			{
				FileStream stream = File.Create(filename);
				m_BinaryWriter = new BinaryWriter(stream, Encoding.UTF8);

				m_BinaryWriter.Write(header_a);
				m_BinaryWriter.Write(header_b);
			}
			else
			{
				FileStream stream = File.Open(filename, FileMode.Append, FileAccess.Write);
				m_BinaryWriter = new BinaryWriter(stream, Encoding.UTF8);
			}
		}

		/// <summary>
		/// Gets the writer for low-level writing to the file.
		/// </summary>
		public BinaryWriter Out
		{
			get
			{
				return m_BinaryWriter;
			}
		}
		/// <summary>
		/// Writes the string str to the file as a valid utf8 encoded str, with a terminating 0 after it.
		/// Writes extra 0 bytes until the offset contains a 4 byte aligned position (so that structs, etc... are automatically byte-aligned).
		/// </summary>
		/// <param name="str">The string to write to the file.</param>
		public void WriteString(string str)
		{
			var utf8 = Encoding.UTF8.GetBytes(str);
			m_BinaryWriter.Write(utf8);
			m_BinaryWriter.Write('\0');
			while ((OffSet & 0x3) != 0)
			{
				m_BinaryWriter.Write('\0');
			}
		}

		/// <summary>
		/// Closes the file.
		/// </summary>
		public void Close()
		{
			m_BinaryWriter.Close();
		}

		/// <summary>
		/// Writes an integer to the specified column of the data reader
		/// and to the file.
		/// </summary>
		/// <param name="reader">The reader to read the field from and write it to the file.</param>
		/// <param name="col">The index of the column within the reader.</param>
		/// <returns>The integer written out to the file.</returns>
		public int WriteInt32(IDataReader reader, int col)
		{
			int value;
			if (reader[col] == null || reader.IsDBNull(col))
				value = 0;
			else
				value = reader.GetInt32(col);
			m_BinaryWriter.Write(value);
			return value;
		}

	}
}
