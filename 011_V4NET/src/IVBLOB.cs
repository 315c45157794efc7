/*
 * Disposable large-object contract with size and compression queries, byte-array read, write and
 * delete, and import from or export to a file location. IsCompressed marshals as a one-byte bool.
 */
using fbl;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using V4NET;

namespace V4NET
{
	public interface IVBLOB : IDisposable
	{
		uint SegmentSize
		{
			get;
		}

		bool IsCompressed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		uint DataSize
		{
			get;
		}


		void DeleteData();

		byte[] ReadData();

		void WriteData(byte[] inData);

		void FromFile(string inLocation);

		void ToFile(string inLocation);
	}
}
