/*
 * Queries a named B-tree file through the calling thread's repository, which must be a
 * LocalRepository or it throws. Results go to the callback with the caller's obj, and the
 * repository's middle argument is dropped.
 */
using System.Linq;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Indexes
{
	[Unobfuscated]
    internal class BTree
	{
		public BTree(string fname)
		{
			this.filename = fname;
		}

		[Unobfuscated]
		public void Query(ulong key, BTreeResult callback, object obj)
		{		
			var cachedInfo = Repository.CurrentThreadRepository as LocalRepository;
			
			if (cachedInfo == null)
				throw new UnavailableOnGeoStreamException("Cannot open BTree from non-local repository");

			cachedInfo.QueryBTree(filename, key, (n, d, o) => callback(n, o, obj));
		}

		private string filename;
	}
}
