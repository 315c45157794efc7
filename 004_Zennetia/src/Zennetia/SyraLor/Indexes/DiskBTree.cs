#if !WINDOWS_STORE && !WINDOWS_PHONE && !UNITY_ANDROID && !UNITY_WEBGL
using System;

using Zennetia.SyraLor;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Indexes
{
	[Unobfuscated]
	internal class DiskBTree : IDisposable
	{
		public DiskBTree(string fname)
		{
			filename = fname;
			btree = SyraLorNative2.OpenDiskBTree(filename);
			if (btree == IntPtr.Zero)
			{
				throw new FileNotFoundException();
			}
		}

		public DiskBTree()
		{
		}

		[Unobfuscated]
		public void Query(ulong key, BTreeResult callback, object obj)
		{
			SyraLorNative2.QueryDiskBTree(btree, key, (node, _, data) => callback(node, data, obj));
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposed)
				return;

			disposed = true;

			if (btree != IntPtr.Zero)
				SyraLorNative2.CloseDiskBTree(btree);
		}

		~DiskBTree()
		{
			Dispose(false);
		}

		private string filename;
		private IntPtr btree = IntPtr.Zero;
		private bool disposed = false;
	}
}
#endif
