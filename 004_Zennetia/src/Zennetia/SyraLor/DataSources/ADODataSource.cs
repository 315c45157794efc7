using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Zennetia.SyraLor.Concurrency;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.DataSources {
	public class ADODataSource : IPointFeatureSource { 
		Function<List<IPointFeature>> _refresher = null;
		TimeSpan _refreshRate;
		DateTime _expirationTime;
		GetTimeDelegate _timeGetter;
		List<IPointFeature> _data;
		System.Threading.ReaderWriterLock _lock;

		#region Public Methods
		/// <summary>
		/// Creates a data source from an IDataReader object, suitably large to fit all the rows returned.
		/// </summary>
		/// <param name="reader">An IDataReader object, which may be returned from System.Data.SqlClient.SqlCommand.ExecuteReader.</param>
		/// <param name="latlonParser">A delegate function used to parse an LatLon instance from a database query</param>
		public ADODataSource(IDataReader reader, LatLonDataDelegate latlonParser) {
			_expirationTime = DateTime.Now;
			_timeGetter = delegate() {
				return DateTime.Now;
			};
			_lock = new System.Threading.ReaderWriterLock();
			_data = Parse(reader, latlonParser);
			// A negative rate marks a source that was loaded once. It has no refresher, so
			// NeedsRefresh is always false.
			_refreshRate = TimeSpan.FromSeconds(-1.0);
			// All rows are already copied by Parse, so the reader is closed straight away. The
			// caller must not use it afterwards.
			reader.Dispose();
		}

		public ADODataSource(ADORefreshDelegate newReader, LatLonDataDelegate latlonParser, 
			TimeSpan expiresAfter) {
			// The expiry time starts at now, so the first query loads the data. Until then _data
			// is null.
			_expirationTime = DateTime.Now;
			_timeGetter = delegate() {
				return DateTime.Now;
			};
			_lock = new System.Threading.ReaderWriterLock();
			_refresher = delegate() {
				using (IDataReader reader = newReader()) {
					return Parse(reader, latlonParser);
				}
			};

			_refreshRate = expiresAfter;
		}
		#endregion

		/// <summary>
		/// Sets the delegate function used to retrieve the current time
		/// </summary>
		public GetTimeDelegate GetTimeDelegate {
			set {
				_timeGetter = value;
				// Changing the clock also resets the expiry time to "now" on that clock, so the
				// next query refreshes against the new time source.
				_expirationTime = _timeGetter();
			}
		}

		public IAsyncResult BeginQuery(BoundingBox queryBounds, AsyncCallback callback, object state) {
			using (new Support.ReaderLockReleaser(_lock)) {
				// Readers share the lock. Only when a refresh is due is the lock upgraded so that
				// one thread can replace _data. The new expiry time is set from the clock at the
				// moment the refresh finishes.
				if (Support.UpgradeLockHelper.TryUpgradeAndCheck(_lock, NeedsRefresh)) {
					_data = _refresher();
					_expirationTime = _timeGetter() + _refreshRate;
				}
				// The query runs synchronously, and the result is a snapshot copy taken under the
				// lock. A later refresh does not change results that have already been returned.
				IEnumerable<IPointFeature> filteredData = _data.FindAll(delegate(IPointFeature feature) {
					return queryBounds.Contains(feature.Location);
				});
				return new SyncResult<IEnumerable<IPointFeature>>(callback, state, filteredData);
			}
		}

		public IEnumerable<IPointFeature> EndQuery(IAsyncResult asyncResult) {
			return ((SyncResult<IEnumerable<IPointFeature>>)asyncResult).Result;
		}

		#region Private Methods
		static List<IPointFeature> Parse(IDataReader reader, LatLonDataDelegate latlonParser) {
			List<IPointFeature> data = new List<IPointFeature>();

			while (reader.Read()) {
				Dictionary<string, object> dict = new Dictionary<string, object>();
				for (int i = 0; i < reader.FieldCount; i++) {
					// Duplicate column names in the result set make Add throw, which stops the
					// whole load.
					dict.Add(reader.GetName(i), reader[i]);
				}

				LatLon loc = latlonParser(dict);

				data.Add(new ADOFeature(loc, dict));
			}

			return data;
		}

		bool NeedsRefresh() {
			return _refresher != null && _timeGetter() >= _expirationTime;
		}
		#endregion

		/// <summary>
		/// Gets the rate at which the data source refreshes from its DataReader delegate.
		/// </summary>
		public TimeSpan RefreshRate {
			get { return _refreshRate; }
		}
	}
}
