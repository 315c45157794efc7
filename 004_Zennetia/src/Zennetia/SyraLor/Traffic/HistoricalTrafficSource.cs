using System;
using System.IO;
using System.Runtime.InteropServices;
using Zennetia.SyraLor.Internal;
using Support;

namespace Zennetia.SyraLor.Traffic
{
    /// <summary>
    /// The Historical Traffic Source is a traffic source that is suitable for use with SyraLor
    /// Routing.  It may be used if live traffic is not available, but a historical traffic file is.
    /// 
    /// You may use this class to load the Node Speed Information (gbhb) file for a country, and
    /// then use it to Calculate Routes using typical speeds for the Time or Departure you select.
    /// 
    /// The default behaviour for constructor will be to load gbhb files
    /// from the current directory.
    /// </summary>
    public class HistoricalTrafficSource : ITrafficSource, INativeTrafficSource, IDisposable, IGenericTrafficSource
    {
        /// <summary>
        /// Created before the constructor body runs, so the finalizer still releases it if
        /// LoadFiles throws.
        /// </summary>
        private IntPtr m_nativeObject = NativeTrafficMethods.CreateHistoricalTraffic();
        private bool m_disposed;

        /// <summary>
        /// Loads every *.gbhb file in the working directory. With none present, the source is
        /// created with nothing loaded.
        /// </summary>
        public HistoricalTrafficSource()
            : this(Directory.GetFiles(".","*.gbhb"))
        {
        }

        public HistoricalTrafficSource(params string[] files)
        {
            LoadFiles(files);
        }

        /// <summary>
        /// The value is split on Path.PathSeparator, so "a.gbhb;b.gbhb" on Windows loads two files
        /// in turn.
        /// </summary>
        public string DataFiles
        {
            set
            {
                lock(this){
                    LoadFiles(value.Split(Path.PathSeparator));
                }
            }
        }

        private void LoadFiles(string[] files)
        {
            lock(this){
                // The licence is checked on every load, including each assignment to DataFiles.
                SyraLorLicense.CheckCanUseTraffic();
                foreach (string file in files)
                {
                    // Relative names resolve against the current directory, and Path.Combine
                    // leaves an absolute path unchanged.
                    string curFile = Path.GetFullPath(Path.Combine(".", file));
                    // Used to be able to detect if files were not actually nodespeed 
                    // files by reading a magic GEOB (historical keyword conflict, and to prevent people 
                    // from trying to use SyraLor files as nodespeeds)
                    // In 4.5, we decided to detach them from syralor.net's concept of how traffic files should work
                    // So the nodespeed format is all completely separate, and no longer has GEOB in the header.
                    using (BinaryReader dataSource= new BinaryReader(File.OpenRead(curFile)))
                    {
                        // Files whose first four characters are "Geob" are rejected before they
                        // reach the native loader.
                        if(new string( dataSource.ReadChars(4) ) == "Geob")
                            throw new FormatException("Historical Traffic file "+curFile+" is an unsupported format.");
                        dataSource.Close();
                    }
                    // If a later file fails, the files loaded earlier in the list stay loaded.
                    NativeTrafficMethods.LoadHistoricalTrafficFile(m_nativeObject, curFile);
                }
            }
        }

        /// <summary>
        /// Gets the speed value for a specified traffic id
        /// </summary>
        public TrafficInfo GetTrafficInfo(String tmc, DateTime time)
        {
            lock(this){
				return Traffic.GetTrafficSourceLinkSpeed(m_nativeObject, new string[]{tmc}, time, null);
            }
        }
        /// <summary>
        /// Gets the speed value for a specified traffic id
        /// </summary>
        public TrafficInfo GetTrafficInfo(String tmc, DateTime time, TimeZone timeZone)
        {
            lock(this){
            	return Traffic.GetTrafficSourceLinkSpeed(m_nativeObject, new string[]{tmc}, time, timeZone);
            }
        }

        /// <summary>
        /// Gets the NodeSpeed created time.
        /// </summary>
        public DateTime CreatedTime
        {
            // Always DateTime.MinValue for this source.
            get { return DateTime.MinValue; }
        }

		IntPtr INativeTrafficSource.UnmanagedSource
		{
			get { return this.m_nativeObject; }
		}

        void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls free the native object only once.
            if (!m_disposed)
            {
                NativeTrafficMethods.DeleteHistoricalTraffic(m_nativeObject);
                m_disposed = true;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        ~HistoricalTrafficSource()
        {
            Dispose(false);
        }

    }

}
