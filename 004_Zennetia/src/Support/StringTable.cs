using System.Collections;
using System.IO;
using System.Text;
using Zennetia.SyraLor.Compiler.Assembler;
using Zennetia.SyraLor;

namespace Support
{
	/// <summary>
	/// This class maps a text string to a symbol in a symboltable
	/// </summary>
	class StringTable
	{
		public ArrayList StringList = new ArrayList();
		public Hashtable StringIndexes = new Hashtable();
		/// <summary>
		/// Starts at 1 because WriteStrings emits a leading zero byte, so offset 0 is never a real
		/// string.
		/// </summary>
		private int nextOffset = 1;

		/// <summary>
		/// Returns the byte offset of the string in the written block; a repeated string returns
		/// the offset it was given first.
		/// </summary>
		public int GetOrAddString( string text )
		{ 
			object existing = StringIndexes[text];
			if ( existing != null ) {
				return (int)existing;
			}
	
			int offset = nextOffset;
			StringList.Add( text );
			StringIndexes[text] = offset;
			// Each string takes its length plus a terminating zero, e.g. "abc" at offset 1 moves
			// the next offset to 5.
			nextOffset += text.Length + 1;

			return offset;
		}

		public int AlignedSize
		{
			get
			{
				// Rounded up to a multiple of 4, e.g. 5 becomes 8; this must match the padding
				// WriteStrings writes.
				int size = nextOffset;
				while ( size % 4 != 0 ) size++;
				return size;
			}
		}

		public void WriteStrings( Stream stream )
		{
			stream.WriteByte(0);

			// Write strings as zero terminated strings
			foreach ( string text in StringList) {
				// Offsets were counted in characters, so a non-ASCII character must stay one byte
				// here for them to line up.
				byte[] bytes = System.Text.ASCIIEncoding.ASCII.GetBytes(text);
				stream.Write(bytes,0,bytes.Length);
				stream.WriteByte(0);
			}

			// Align on a word boundary
			int size = nextOffset;
			while ( size % 4 != 0) {
				size++;
				stream.WriteByte(0);
			}
		}
	}
}
