/*
 * Creates an empty temporary file on construction and deletes it on Dispose or, if Dispose is
 * never called, from the finalizer.
 */
namespace Support
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Concurrency;
	using Zennetia.SyraLor.Exceptions;
	using Zennetia.SyraLor.Geocoding;
	using Zennetia.SyraLor.Geometry;
	using Zennetia.SyraLor.GeoStream;
	using Zennetia.SyraLor.Internal;
	using Zennetia.SyraLor.IO;
	using Zennetia.SyraLor.Routing;
	using Zennetia.SyraLor.Util;

	internal class TempFile : IDisposable
	{
		internal readonly string FilePath = string.Empty;

		internal TempFile()
		{
			// GetTempFileName creates the file on disk, not only a name.
			this.FilePath = Path.GetTempFileName();
		}

		~TempFile()
		{
			this.DeleteFile(false);
		}

		public void Dispose()
		{
			this.DeleteFile(true);
			GC.SuppressFinalize(this);
		}

		public void DeleteFile(bool disposing)
		{
			// The existence check makes repeated calls harmless; the disposing flag does not
			// change what happens.
			if (File.Exists(this.FilePath))
			{
				File.Delete(this.FilePath);
			}
		}
	}
}
