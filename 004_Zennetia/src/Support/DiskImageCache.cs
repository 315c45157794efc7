/*
 * Caches images as PNG files under a "GeoStreamCache" folder in the TEMP directory, keyed by a
 * SHA-1 hash of the URL, and can pass reads and writes on to a Next cache layer. Put writes the
 * file and forwards it down the chain. Get reads the file, or on a miss asks Next and writes the
 * result back here. A background thread holds a named mutex and keeps a CacheFolderWatcher alive
 * while it does. The watcher tracks the folder's total size from file-system events and deletes
 * the oldest-created files once that total goes over MaxSize.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography; // SHA1CryptoServiceProvider
using System.Text;

namespace Support
{
	/// <summary>
	/// An image cache that keeps images as files in the temporary folder.
	/// </summary>
	internal class DiskImageCache : CacheLayer
	{
		private long mCacheSize;
		private string mCacheDir;
		protected Thread watcherThread;
		private readonly string mMutexProcessUid;
		private bool mDisposed;
		public DiskImageCache(long cacheSize)
			:this(cacheSize, "Zennetia.GeoStream.CacheWatcher")
		{
		}
		internal
			DiskImageCache(long cacheSize, string mutexProcessUid)
		{
			mMutexProcessUid=mutexProcessUid;
			mCacheDir=Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "GeoStreamCache");
			Directory.CreateDirectory(mCacheDir);
			mCacheSize=cacheSize;
			CacheFolderWatcher.folderPath=mCacheDir;
			CacheFolderWatcher.MaxSize=cacheSize;
		
			ThreadStart ts=new ThreadStart(WatchCache);
			// The watcher thread starts as soon as the object is built, so the cache folder and
			// the static watcher settings must already be set by this point.
			watcherThread=Zennetia.SyraLor.GBThread.CreateThread(ts, null, "GeoStream Cache Watcher Thread", System.Threading.ThreadPriority.Normal);
			watcherThread.Start();
		}
		public void WatchCache()
		{
			try
			{
				// The mutex is named, so only one thread across all processes using this name
				// holds a watcher at a time. The others block here until the holder releases the
				// mutex.
				while (true)
				{
					Mutex mut=new Mutex(false, mMutexProcessUid);
					WaitForMutex(mut);
					try
					{
						HoldWatcherAlive();
					}
					finally
					{
						mut.ReleaseMutex();
					}
				}
			}
			catch (ThreadAbortException)
			{
				// Resetting the abort lets the thread end normally. Because the catch sits outside
				// the loop, an abort ends WatchCache for good. The finally above still releases
				// the mutex first.
				Thread.ResetAbort();
			}
			catch
			{
				// Happens when we unload.
			}
		}

		protected virtual void WaitForMutex(Mutex mutex)
		{
			bool acqMutex=false;
			// An AbandonedMutexException from WaitOne is swallowed, and the wait is tried again
			// until WaitOne returns normally.
			while (!acqMutex)
			{
				try
				{
					mutex.WaitOne();
					acqMutex=true;
				}
				catch (AbandonedMutexException)
				{
				}
			}
		}
		// Keep a folder watcher alive for as long as this thread runs.
		protected virtual void HoldWatcherAlive()
		{
			CacheFolderWatcher iwc=new CacheFolderWatcher();
			// Sleeping with -1 waits forever. The watcher therefore lives until Abort interrupts
			// this thread, and KeepAlive keeps it from being collected before then.
			Thread.Sleep(-1);
			GC.KeepAlive(iwc);
		}
		private static string 
			GetHashString(string inputString)
		{
			
			byte[] sourceBytes = Encoding.UTF8.GetBytes(inputString);
			SHA1CryptoServiceProvider sha1=new SHA1CryptoServiceProvider();
			byte[] hash = sha1.ComputeHash(sourceBytes);
			StringBuilder retString = new StringBuilder(hash.Length*2);
			for (int i = 0; i < hash.Length; i++)
			{
				// Each hash byte is appended as uppercase hex. Put and Get then use the first two
				// characters as a subfolder name.
				retString.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, "{0:X}", hash[i]);
			}
			return retString.ToString();
		}
		public override void Put(string url, Image img)
		{
			// The defaults are -1, which is passed unchanged to every lower layer, and a 1000-day
			// lifetime that this layer only forwards.
			Put(url, img, -1, TimeSpan.FromDays(1000));
		}
		public override void Put(string url, Image img, int expires, TimeSpan cacheFor)
		{
			string hash=GetHashString(url);
			string baseDirectory=Path.Combine(mCacheDir, hash.Substring(0,2));
			string fileName=Path.Combine(baseDirectory, hash);
			// If the file already exists, the image is neither written again nor forwarded to
			// Next.
			if (File.Exists(fileName)) // someone else got the image between us testing whether it exists and trying to cache it.
				return;
			Directory.CreateDirectory(baseDirectory);
			lock(img)
			{
				try
				{
					using (FileStream fs=new FileStream(fileName, FileMode.Create))
					{
						try
						{
							img.Save(fs, ImageFormat.Png);
						}
						catch (Exception)
						{
							// If the save fails, the partial file is removed so that a later Get
							// does not find a broken image.
							File.Delete(fileName);
						}
					}
				}
				catch (IOException)
				{
					// this happens when something got added to the cache between the start and end.
					if (!File.Exists(fileName))
						throw;
				}
			}
			// A positive expires counts down one per layer, and a layer that receives 0 keeps the
			// image without passing it on. For example, 2 reaches Next as 1 and the layer after
			// that as 0. A negative value reaches every layer.
			if (expires!=0&&Next!=null)
				Next.Put(url, img, expires>0?expires-1:expires, cacheFor);
		}
		public override Image Get(string url)
		{
			// Check the cache first
			string hash=GetHashString(url);
			string tmpFile=Path.Combine(Path.Combine(mCacheDir, hash.Substring(0,2)), hash);

			try
			{
				if (File.Exists(tmpFile))
				{
					// Refreshing the creation time on each hit makes the file count as newest on
					// disk, and the watcher's eviction order is based on creation time.
					File.SetCreationTime(tmpFile, DateTime.Now);
					Image img=null;
					FileStream fs=new FileStream(tmpFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					try
					{
						try
						{
							img=new Bitmap(fs);
						}
						catch (ArgumentException)
						{
							// A file that Bitmap cannot parse is deleted, and null is returned
							// instead of falling through to Next.
							fs.Close();
							File.Delete(tmpFile);
						}
					}
					finally
					{
						fs.Close();
					}
					return img;
				}
				// Otherwise check the underlying cache
			}
			catch (IOException)
			{
			}
			if (Next!=null)
			{
				Image i=Next.Get(url);
				if (i!=null)
					Put(url, i);
				return i;
			}
			return null;
		}
		/* Purge the cache
		 */
		public override void Clear()
		{
			string[] dirs=Directory.GetDirectories(mCacheDir);
			foreach(string dir in dirs)
			{
				// Only subfolders are deleted. Put never writes files directly into the cache
				// root.
				Directory.Delete(dir, true);
			}
		}
		// Set the GeoStreamCache size.
		public long MaxSize
		{
			get
			{
				return mCacheSize;
			}
			set
			{
				mCacheSize=value;
				CacheFolderWatcher.MaxSize=value;
				// Aborting releases the mutex through WatchCache's finally. The new thread then
				// builds a new watcher that reads the updated static MaxSize.
				watcherThread.Abort();
				watcherThread=Zennetia.SyraLor.GBThread.CreateThread(new ThreadStart(WatchCache), null, "GeoStream Cache Watcher Thread", System.Threading.ThreadPriority.Normal);
				watcherThread.Start();
			}
		}

		protected override void ReleaseResources(bool disposing)
		{
			// A second call does nothing. The thread is aborted only on an explicit dispose, not
			// from a finalizer path.
			if (mDisposed)
				return;
			// ask the watcher thread to die
			if (disposing)
				watcherThread.Abort();
			mDisposed = true;					
			base.ReleaseResources (disposing);
		}

		private class CachedFileInfo:IComparable
		{
			public readonly string FilePath;
			private DateTime CreationTime;
			public long FileSize;
			public CachedFileInfo(string path, DateTime createTime, long size)
			{
				FilePath=path;
				CreationTime=createTime;
				FileSize=size;
			}
			public int CompareTo(object obj)
			{
				CachedFileInfo compTo=(CachedFileInfo)obj;
				// Ordering is by creation time alone, so a sort puts the oldest files first.
				// Passing any object other than CachedFileInfo throws on the cast.
				return CreationTime.CompareTo(compTo.CreationTime);
			}
		}

		private class CacheFolderWatcher
		{
			FileSystemWatcher mWatcher;
			ArrayList mWatchedFiles;
			long mCurrentSize;
			public static long MaxSize;
			public static string folderPath;
			private ExpiringDictionary mFilesHashInternalImplementation=new ExpiringDictionary();
			public CacheFolderWatcher()
			{
				mWatcher=new FileSystemWatcher(folderPath);
				// Events are enabled before the folder is scanned, so changes made during the scan
				// are also captured.
				mWatcher.NotifyFilter=NotifyFilters.FileName|NotifyFilters.Size|NotifyFilters.CreationTime;
				mWatcher.Deleted+=new FileSystemEventHandler(OnFileDeleted);
				mWatcher.Changed+=new FileSystemEventHandler(OnFileChanged);
				mWatcher.IncludeSubdirectories=true;
				mWatcher.EnableRaisingEvents=true;
				mWatchedFiles=new ArrayList();
				ProcessDir(folderPath);
				lock (mFilesHashInternalImplementation)
				{
					mWatchedFiles.Sort();
					for (int i=0; i<mWatchedFiles.Count;i++)
					{
						try
						{
							mFilesHashInternalImplementation.Add(Path.GetFileName(((CachedFileInfo)mWatchedFiles[i]).FilePath), (CachedFileInfo)mWatchedFiles[i]);
						}
						catch (ArgumentException)
						{
							// the file name is already in the table.
						}
					}
					// Setting the list to null marks the end of initialisation. Events that
					// arrived earlier went into the list and have just been moved into the table.
					mWatchedFiles=null;
				}
			}
			private void ProcessDir(string dir)
			{
				string[] files=Directory.GetFiles(dir);
				foreach(string file in files)
				{
					FileInfo fi=new FileInfo(file);
					mWatchedFiles.Add(new CachedFileInfo(file, fi.CreationTime, fi.Length));
					mCurrentSize+=fi.Length;
				}
				string[] directories=Directory.GetDirectories(dir);
				foreach(string directory in directories)
					ProcessDir(directory);
			}
			// Somebody added something to the cache dir :(
			private void OnFileChanged(object sender, FileSystemEventArgs e)
			{
				// check the file size, if it's getting too big, empty it.
				FileInfo fi=new FileInfo(e.FullPath);
				string name=Path.GetFileName(e.FullPath);
				try
				{
					// Events for directories are ignored, which leaves only image files counted
					// toward the size.
					if ((fi.Attributes&FileAttributes.Directory)!=0) // directories don't do any good.
						return;
				}
				catch (IOException)
				{
					// The file is gone before the event arrived; its attributes are read once and
					// cached, so the length and time below come from that same read.
					return;
				}

				lock (mFilesHashInternalImplementation)
				{
					// Are we still initialising ourself.
					if (mWatchedFiles!=null)
					{
						CachedFileInfo newCE=new CachedFileInfo(e.FullPath, fi.CreationTime, fi.Length);
						mWatchedFiles.Add(newCE);
						mCurrentSize+=fi.Length;
						return;
					}
					else
					{
						CachedFileInfo newCE=(CachedFileInfo)mFilesHashInternalImplementation[name];
						if (newCE!=null)
						{
							// A known file changes the total only by the difference in its size.
							// For example, a 10 KB entry that grows to 30 KB adds 20 KB.
							mCurrentSize=mCurrentSize-newCE.FileSize+fi.Length;
							newCE.FileSize=fi.Length;
						}
						else
						{
							newCE=new CachedFileInfo(e.FullPath, fi.CreationTime, fi.Length);
							mFilesHashInternalImplementation.Add(name, newCE);
							mCurrentSize+=fi.Length;
						}
					}
					while (mCurrentSize>MaxSize)
					{
						// RemoveOldest takes the entry out before its file is deleted, so the
						// Deleted event that follows finds no entry and does not subtract the size
						// a second time.
						CachedFileInfo ce=(CachedFileInfo)mFilesHashInternalImplementation.RemoveOldest();
						try
						{
							File.Delete(ce.FilePath);
							mCurrentSize-=ce.FileSize;
						}
						catch (IOException)
						{
							// A file that cannot be deleted, for example one still open, goes back
							// into the table so that its size stays counted.
							mFilesHashInternalImplementation.Add(Path.GetFileName(ce.FilePath), ce);
						}
					}
				}
			}
			private void OnFileDeleted(object sender, FileSystemEventArgs e)
			{
				string name=Path.GetFileName(e.FullPath);
				lock (mFilesHashInternalImplementation)
				{
					// Deletions during initialisation are ignored. Only the table is updated.
					if (mWatchedFiles==null)
					{
						CachedFileInfo ce=(CachedFileInfo)mFilesHashInternalImplementation[name];
						if (ce != null)
						{
							mCurrentSize-=ce.FileSize;
							mFilesHashInternalImplementation.Remove(name);
						}
					}
				}
			}
		}
	}
}
