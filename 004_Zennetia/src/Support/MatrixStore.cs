/*
 * Reads and writes a binary file that holds a square table of distances and times between route
 * locations, in three layouts selected by a version number. Every layout starts with the same
 * header and location table: a ushort version plus VersionOffset, a ushort location count, then
 * one 18-byte entry per location (two doubles and a ushort index). Create and Load pick the nested
 * class for a version, and the base class handles the shared header. The subclasses read or write
 * the body after it. Version 5 can also be built in steps: SaveVehicleSpec writes an empty
 * skeleton, then UpdateLocation fills in one row per call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Routing;

namespace Support
{
	/// <summary>
	/// Holds the shared header and location-table logic; each nested subclass supplies Version and
	/// the body layout through the abstract members.
	/// </summary>
	internal abstract class MatrixStore
	{
		/// <summary>
		/// Version used by Create when none is given, and the one SaveVehicleSpec writes into its
		/// header.
		/// </summary>
		public const ushort CurrentVersion = 5;

		/// <summary>
		/// Versions that ReadStopTable and ReadSettingsStream accept after removing VersionOffset;
		/// any other value makes them return false.
		/// </summary>
		public static readonly int[] SupportedVersions = new[] {3, 4, 5};

		/// <summary>
		/// Added to the version before it is written and removed after it is read, so version 5 is
		/// stored as the ushort 65505.
		/// </summary>
		internal const ushort VersionOffset = 65500;
		/// <summary>
		/// HeaderMatches compares the first bytes of a file with this pattern; a file that matches
		/// is treated as having nothing to load.
		/// </summary>
		private static readonly byte[] EmptyFileBytes =
			new byte[] {00, 01, 00, 00, 00, 255, 255, 255, 255, 01,
		                00, 00, 00, 00, 00, 00, 00};


		protected string FilePath;
		/// <summary>
		/// Row and column count of the table and number of location entries; it comes from the
		/// constructor's segmentSize, and every skip and loop in the readers depends on it.
		/// </summary>
		protected int LocationCount;
		/// <summary>
		/// Set by Save and read by HasRoute and the WriteBody methods, so those methods need Save
		/// to have run first.
		/// </summary>
		protected FastRouteMatrix Matrix;
		/// <summary>
		/// Set by Load; the ReadBody methods map row i to the i-th key of this dictionary in
		/// enumeration order, so it must be set before a body is read.
		/// </summary>
		private Dictionary<LatLon, int> _locationsDictionary;

		protected MatrixStore(string filename, int segmentSize)
		{
			FilePath = filename;
			LocationCount = segmentSize;
		}

		internal abstract int Version { get; }

		/// <summary>
		/// Writes one calculated row into an existing file; only the version 5 store supports this,
		/// and the others throw NotSupportedException.
		/// </summary>
		internal abstract void UpdateLocation(LatLon latLon, ushort index, double[] distances, double[] times);

		/// <summary>
		/// Starts a new file that UpdateLocation fills later; only version 5 supports this.
		/// </summary>
		internal abstract void SaveVehicleSpec(VehicleSpec vehicleSpec);

		/// <summary>
		/// Writes everything after the location table; WriteContent calls it last.
		/// </summary>
		protected abstract void WriteBody(BinaryWriter beOut);

		/// <summary>
		/// Reads everything after the location table, passes each rebuilt row to handler, and
		/// returns the settings that the layout holds.
		/// </summary>
		protected abstract void ReadBody(BinaryReader beIn, RowCalculatedHandler handler,
		                                 out FastRouteMatrixSettings settings);

		internal string FileName
		{
			get { return FilePath; }
		}

		/// <summary>
		/// Returns null for a version with no layout; Load only passes versions that ReadStopTable
		/// has already accepted.
		/// </summary>
		internal static MatrixStore Create(string filename, int segmentSize, ushort version = CurrentVersion)
		{
			switch (version)
			{
				case 5:
					return new SettingsMatrixStore(filename, segmentSize);
				case 4:
					return new RowIndexedMatrixStore(filename, segmentSize);
				case 3:
					return new RunLengthMatrixStore(filename, segmentSize);
				default:
					return null;
			}
		}

		/// <summary>
		/// Reads the header and location table into the ref arguments, then returns a store of the
		/// file's version that has the dictionary attached, or null if the header could not be
		/// read.
		/// </summary>
		internal static MatrixStore Load(string filename, out int n,
		                                        ref Dictionary<LatLon, int> locationsDictionary,
		                                        ref RouteStop[] routeStops)
		{
			ushort version;
			if (TryReadHeader(filename, out n, out version, ref locationsDictionary, ref routeStops) == false)
				return null;

		    var matrixStore = Create(filename, n, version);

            matrixStore.SetLocationIndices(locationsDictionary);

			return matrixStore;
		}

		/// <summary>
		/// Returns false if the file is missing, if its first bytes match the empty-file pattern,
		/// or if its version is not supported; n and version are 0 unless the version was read.
		/// </summary>
		internal static bool TryReadHeader(string filename, out int n, out ushort version, ref Dictionary<LatLon, int> locationsDictionary,
										  ref RouteStop[] routeStops)
		{
			n = 0;
			version = 0;
			if (File.Exists(filename))
			{
				using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					// HeaderMatches closes the stream itself when it finds the empty-file pattern.
					if (HeaderMatches(stream))
						return false;
					// HeaderMatches has moved the position forward, so the stream goes back to the
					// start before the version is read.
					stream.Seek(0, SeekOrigin.Begin);

					if (ReadStopTable(stream, out n, out version, ref locationsDictionary, ref routeStops))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// FileMode.Create truncates an existing file, and the subclass's own Version goes into the
		/// header.
		/// </summary>
		internal void Save(FastRouteMatrix routeMatrix)
		{
			Matrix = routeMatrix;
			using (Stream stream = new FileStream(FilePath, FileMode.Create))
			{
				WriteToStream(stream, Version);
			}
		}

		/// <summary>
		/// Reads the body only to get the settings, and passes each row to handler on the way.
		/// Versions 3 and 4 return default settings. The location table is skipped using this
		/// instance's LocationCount and not the count in the file, so the two must match.
		/// </summary>
		internal bool TryLoadSettings(RowCalculatedHandler handler, out FastRouteMatrixSettings settings)
		{
			settings = new FastRouteMatrixSettings();
			if (!File.Exists(FilePath)) return false;
			using (Stream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
			{
				if (HeaderMatches(stream))
					return false;
				stream.Seek(0, SeekOrigin.Begin);

				return ReadSettingsStream(stream, handler, out settings);
			}
		}

		/// <summary>
		/// Returns true when the first EmptyFileBytes.Length bytes, decoded as UTF-8, equal the
		/// pattern decoded the same way; a file shorter than the pattern leaves zero bytes in the
		/// buffer.
		/// </summary>
		protected static bool HeaderMatches(Stream stream)
		{
			var emptyFile = new byte[EmptyFileBytes.Length];
			stream.Read(emptyFile, 0, emptyFile.Length);
			if (System.Text.Encoding.UTF8.GetString(EmptyFileBytes) == System.Text.Encoding.UTF8.GetString(emptyFile))
			{
				// Closes the stream so the file is released; callers then return false and do not
				// read it again.
				stream.Close();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Disposing the BinaryReader closes the stream as well, so nothing more can be read from
		/// it after this returns.
		/// </summary>
		protected static bool ReadStopTable(Stream stream, out int n, out ushort version,
		                                    ref Dictionary<LatLon, int> locationsDictionary, ref RouteStop[] routeStops)
		{
			using (var beIn = new BinaryReader(stream))
			{
				// The subtraction wraps in ushort arithmetic. For example, a stored 65503 gives
				// version 3, and a stored value below 65500 wraps to a large number that is not
				// supported.
				version = (ushort) (beIn.ReadUInt16() - VersionOffset);
				if (ArrayUtils.Contains(SupportedVersions, version))
				{
					n = beIn.ReadUInt16();
					locationsDictionary.Clear();
					// routeStops is sized from the stored count, so every stored index must be
					// below n or the assignment in ReadStopEntries throws.
					routeStops = new RouteStop[n];
					ReadStopEntries(beIn, n, ref locationsDictionary, ref routeStops);
					return true;
				}
				n = 0;
				return false;
			}
		}

		/// <summary>
		/// Used by the incremental version 5 writer to decide which cells are stored; a cell passes
		/// only when both its distance and its time are below their bounds.
		/// </summary>
		protected static bool IsWithinStorageRange(double dist, double time)
		{
			const double mil42949 = 4.294967294E+09;
			return dist < mil42949 && time < float.MaxValue;
		}

		/// <summary>
		/// Each entry is lat, lon (doubles) and a ushort index, 18 bytes in all.
		/// </summary>
		protected static void ReadStopEntries(BinaryReader beIn, int n,
		                                 ref Dictionary<LatLon, int> locationsDictionary, ref RouteStop[] routeStops)
		{
			for (int j = 0; j < n; j++)
			{
				double lat = beIn.ReadDouble();
				double lon = beIn.ReadDouble();
				ushort index = beIn.ReadUInt16();
				var latLon = new LatLon(lat, lon);
				// A repeated LatLon overwrites the earlier index in the dictionary, but both stops
				// stay in routeStops.
				locationsDictionary[latLon] = index;
				routeStops[index] = new RouteStop(latLon);
			}
		}

		/// <summary>
		/// Decides whether the cell at row indexLocationA and column indexLocationB is written to a
		/// bulk-saved file.
		/// </summary>
		protected bool HasRoute(ushort indexLocationA, ushort indexLocationB)
		{
			var isRouteZeroInMatrix = Matrix.Times(indexLocationA)[indexLocationB] < Single.MaxValue;
			var isDistanceZeroInMatrix =
				(Matrix.Distances(indexLocationA)[indexLocationB] < 4.294967294E+09);
			// The cell counts as routable when its time is below float.MaxValue, or failing that
			// when its distance is below the same bound that IsWithinStorageRange uses.
			return !isRouteZeroInMatrix ? isDistanceZeroInMatrix : true;
		}

		protected void WriteLocation(BinaryWriter beOut, LatLon latLon, ushort locationNumber)
		{
			beOut.Write(latLon.Lat);
			beOut.Write(latLon.Lon);
			beOut.Write(locationNumber);
		}

		/// <summary>
		/// Writes LocationCount entries of LatLon.Empty with index 0, which reserves the table that
		/// UpdateLocation later fills slot by slot.
		/// </summary>
		protected void WriteEmptyLocations(BinaryWriter beOut)
		{
			for (ushort i = 0; i < LocationCount; i++)
				WriteLocation(beOut, LatLon.Empty, 0);
		}

		protected void WriteToStream(Stream stream, int version = CurrentVersion)
		{
			using (var beOut = new BinaryWriter(stream))
				WriteContent(beOut, version);
		}

		/// <summary>
		/// The count is cast to ushort, so it must fit in 16 bits; the readers expect exactly
		/// LocationCount 18-byte location entries to follow.
		/// </summary>
		protected void WriteContent(BinaryWriter beOut, int version)
		{
			beOut.Write((ushort) (version + VersionOffset));
			beOut.Write((ushort) LocationCount);
			WriteLocations(beOut);
			WriteBody(beOut);
		}

		protected void WriteLocations(BinaryWriter beOut)
		{
			var flatOrderedLocations = Matrix.GetFlatOrderedLocations();
			for (var i = 0; i < flatOrderedLocations.Length; i++)
			{
				beOut.Write(flatOrderedLocations[i].Lat);
				beOut.Write(flatOrderedLocations[i].Lon);
				// The stored index is the location's position in the flat ordered list, and it
				// matches the row order of the body.
				beOut.Write((ushort) i);
			}
		}

		protected void SetLocationIndices(Dictionary<LatLon, int> locationsDictionary)
		{
			_locationsDictionary = locationsDictionary;
		}

		/// <summary>
		/// Follows the same version check as ReadStopTable but keeps only the settings, and
		/// disposing the reader closes the stream.
		/// </summary>
		protected bool ReadSettingsStream(Stream stream, RowCalculatedHandler handler,
		                                     out FastRouteMatrixSettings settings)
		{
			using (var beIn = new BinaryReader(stream))
			{
				int version = beIn.ReadUInt16() - VersionOffset;
				if (ArrayUtils.Contains(SupportedVersions, version))
				{
					// The stored count is read and discarded; the skip below uses LocationCount
					// instead.
					beIn.ReadUInt16(); // n
					ReadSkippingLocations(beIn, handler, out settings);
					return true;
				}
				settings = new FastRouteMatrixSettings();
				return false;
			}
		}

		protected void ReadSkippingLocations(BinaryReader beIn, RowCalculatedHandler handler, out FastRouteMatrixSettings settings)
		{
			// 18 bytes per entry: 8 for lat, 8 for lon and 2 for the index.
			beIn.ReadBytes(LocationCount * 18);    // Skip the location table
		    ReadBody(beIn, handler, out settings);
		}

		/// <summary>
		/// Version 3 layout: a cell is stored either as a uint distance plus a float time (8
		/// bytes), or as a uint with its high bit set that counts the unroutable cells that come
		/// next. Runs carry on across row ends.
		/// </summary>
		private class RunLengthMatrixStore : MatrixStore
		{
			public RunLengthMatrixStore(string filename, int segmentSize)
				: base(filename, segmentSize)
			{
			}

			internal override int Version
			{
				get { return 3; }
			}

			internal override void UpdateLocation(LatLon latLon, ushort index, double[] distances, double[] times)
			{
				throw new NotSupportedException();
			}

			internal override void SaveVehicleSpec(VehicleSpec vehicleSpec)
			{
				throw new NotSupportedException();
			}

			protected override void ReadBody(BinaryReader beIn, RowCalculatedHandler handler,
			                                 out FastRouteMatrixSettings settings)
			{
				settings = new FastRouteMatrixSettings();
				// Declared outside the row loop because a run can start in one row and end in
				// another.
				uint equalValuesLeft = 0;
				for (ushort i = 0; i < LocationCount; i++)
				{
					var dist = new double[LocationCount];
					var time = new double[LocationCount];
					ushort j;
					for (j = 0; j < LocationCount; j++)
					{
						if (equalValuesLeft > 0)
						{
							equalValuesLeft--;
							continue;
						}
						uint distInt = beIn.ReadUInt32(); // dist
						// A value with its high bit set is a run marker, not a distance. The
						// marker's own cell counts as the first skipped cell, hence the decrement.
						// For example, 0x80000003 at j=0 skips j=0, 1 and 2, and the next read is
						// at j=3.
						if ((distInt & 0x80000000) > 0)
						{
							equalValuesLeft = distInt ^ 0x80000000;
							equalValuesLeft--;
							continue;
						}
						var timeFloat = beIn.ReadSingle(); // time
						dist[j] = distInt;
						// Times are stored divided by 60 and multiplied back on read; a stored 2.0
						// becomes 120. Skipped cells stay 0.
						time[j] = timeFloat*60;
					}

					// Row i is paired with the i-th dictionary key and that key's stored index,
					// which comes from _locationsDictionary set by Load.
					var keys = _locationsDictionary.Keys;
					var key = ArrayUtils.ToArray(keys)[i];
					var value = _locationsDictionary[key];
                
					handler(this, new RowCalculatedEventArgs(value, key, dist, time));
				}
			}

			/// <summary>
			/// Counts unroutable cells and writes one marker just before the next routable cell, so
			/// three unroutable cells followed by a route produce 0x80000003 and then the
			/// distance/time pair.
			/// </summary>
			protected override void WriteBody(BinaryWriter beOut)
			{
				uint equalValsCounter = 0;
				for (ushort i = 0; i < LocationCount; i++)
				{
					for (ushort j = 0; j < LocationCount; j++)
					{
						if (!HasRoute(i, j))
						{

							equalValsCounter++;
							continue;
						}

						// The marker has to come before the pair, because the reader only checks
						// for a marker when it expects a new cell.
						if (equalValsCounter > 0)
						{
							beOut.Write(equalValsCounter | 0x80000000);
							equalValsCounter = 0;
						}
						var dist = Convert.ToUInt32(Matrix.Distances(i)[j]);
						var time = Convert.ToSingle(Matrix.Times(i)[j]);
						beOut.Write(dist);
						beOut.Write(time/60);
					}
				}
				//Add any remaining duplicates values at end of matrix if exist
				if (equalValsCounter > 0)
				{
					beOut.Write(equalValsCounter | 0x80000000);
				}
			}
		}

		private class RowIndexedMatrixStore : MatrixStore
		{
			/// <summary>
			/// Number of UpdateLocation calls so far on this instance; it picks the location-table
			/// slot for the next row.
			/// </summary>
			protected ushort RowsWritten;
			/// <summary>
			/// Bytes of row data written so far by WriteRunValues; it becomes the next row's offset
			/// and the distance to skip before the next row is appended.
			/// </summary>
			protected int ByteOffset;

			public RowIndexedMatrixStore(string filename, int segmentSize)
				: base(filename, segmentSize)
			{
			}

			internal override int Version
			{
				get { return 4; }
			}

			internal override void UpdateLocation(LatLon latLon, ushort index, double[] distances, double[] times)
			{
				throw new NotSupportedException();
			}

			internal override void SaveVehicleSpec(VehicleSpec vehicleSpec)
			{
				throw new NotSupportedException();
			}

			protected override void ReadBody(BinaryReader beIn, RowCalculatedHandler handler,
			                                 out FastRouteMatrixSettings settings)
			{
				// Layout after the location table: LocationCount ulong row offsets, then for each
				// row its boundary list (ushorts ending with LocationCount) followed by the 8-byte
				// pairs of stored cells. Offsets are skipped because rows are read in order.
				settings = new FastRouteMatrixSettings();
				// Skip the row offsets
				beIn.BaseStream.Seek(8*LocationCount, SeekOrigin.Current);

				// Read Each Row with Indices
				var queue = new Queue<ushort>();
				for (ushort i = 0; i < LocationCount; i++)
				{
					// val starts at 0 so the loop runs at least once; it stops after the
					// LocationCount sentinel has been queued.
					ushort val = 0;
					var dist = new double[LocationCount];
					var time = new double[LocationCount];

					// Read the row's indices
					while (val != LocationCount)
					{
						val = beIn.ReadUInt16();
						queue.Enqueue(val);
					}

					// Populate the actual row
					bool reading = true;
					// Reading starts switched on, and each boundary index turns it off or back on.
					// With 5 locations and boundaries 1,3,5, cells 0, 3 and 4 are read and cells 1
					// and 2 stay 0. Dequeuing the sentinel leaves the queue empty for the next
					// row.
					ushort currentIndex = queue.Dequeue();
					for (ushort j = 0; j < LocationCount; j++)
					{
						if (j == currentIndex)
						{
							reading = !reading;
							currentIndex = queue.Dequeue();
						}
						if (reading)
						{
							uint distInt = beIn.ReadUInt32(); // dist
							var timeFloat = beIn.ReadSingle(); // time
							dist[j] = distInt;
							time[j] = timeFloat*60;
						}
					}

					var keys = _locationsDictionary.Keys;
					var key = ArrayUtils.ToArray(keys)[i];
					var value = _locationsDictionary[key];
                
					handler(this, new RowCalculatedEventArgs(value, key, dist, time));
				}
			}

			protected void WriteOffset(BinaryWriter beOut, ulong starterIndex)
			{
				beOut.Write(starterIndex);
			}

			/// <summary>
			/// Same boundary rule as GetRowRunBoundaries but using IsWithinStorageRange on the
			/// given arrays; totalRecords counts the cells that WriteRunValues will store.
			/// </summary>
			protected void GetRunBoundaries(double[] dist, double[] time, out List<ushort> validIndices, out int totalRecords)
			{
				validIndices = new List<ushort>();
				totalRecords = 0;
				bool readingGood = true;
				for (ushort j = 0; j < LocationCount; j++)
				{
					// Check when to start or stop reading
					if (readingGood != IsWithinStorageRange(dist[j], time[j]))
					{
						validIndices.Add(j);
						readingGood = IsWithinStorageRange(dist[j], time[j]);
					}

					if (readingGood)
						totalRecords++;
				}
				// The sentinel tells the reader where the boundary list ends.
				validIndices.Add((ushort) LocationCount);
			}

			/// <summary>
			/// Writes one row in the same form that ReadBody expects and adds its size to
			/// ByteOffset: 2 bytes per boundary and 8 per stored cell.
			/// </summary>
			protected void WriteRunValues(BinaryWriter beOut, List<ushort> validIndices, double[] dist, double[] time)
			{
				// Write the indices
				foreach (var intVal in validIndices)
				{
					beOut.Write(intVal);
					ByteOffset += 2;
				}
				// Write the dist/times
				for (ushort j = 0; j < LocationCount; j++)
				{
					if (IsWithinStorageRange(dist[j], time[j]))
					{
						var distShort = Convert.ToUInt32(dist[j]);
						var timeFloat = (float) time[j];
						beOut.Write(distShort);
						beOut.Write(timeFloat/60);
						ByteOffset += 4; // dist
						ByteOffset += 4; // time
					}
				}
			}

			/// <summary>
			/// All offsets are zero until UpdateLocation writes each row's real offset.
			/// </summary>
			protected void WriteEmptyOffsets(BinaryWriter beOut)
			{
				// Each row is being processed one-at-a-time, so where each row will originally start,
				// we don't know yet. Simply write an empty placeholder for each to be fixed later when we know
				for (ushort i = 0; i < LocationCount; i++)
					WriteOffset(beOut, 0);
			}

			/// <summary>
			/// Boundaries are worked out first because each row's offset depends on the sizes of
			/// the rows before it.
			/// </summary>
			protected override void WriteBody(BinaryWriter beOut)
			{
				List<ushort>[] indexArrays;
				int[] totalRecordsArray;
				GetRowRunBoundaries(out indexArrays, out totalRecordsArray);

				WriteRowOffsets(beOut, indexArrays, totalRecordsArray);
				WriteRowData(beOut, indexArrays);
			}

			/// <summary>
			/// Starting in the reading state, records each column where HasRoute differs from the
			/// current state. For example, routable pattern Y,N,N,Y,Y gives boundaries 1,3,5 and 3
			/// records.
			/// </summary>
			protected void GetRowRunBoundaries(out List<ushort>[] indexArrays, out int[] totalRecordsArray)
			{
				indexArrays = new List<ushort>[LocationCount];
				totalRecordsArray = new int[LocationCount];
				// Create indices arrays for each row and find the total number of records between the starting locations and stop locations
				for (ushort i = 0; i < LocationCount; i++)
				{
					indexArrays[i] = new List<ushort>();
					bool readingGood = true;
					for (ushort j = 0; j < LocationCount; j++)
					{
						// Check when to start or stop reading
						if (readingGood != HasRoute(i, j))
						{
							indexArrays[i].Add(j);
							readingGood = HasRoute(i, j);
						}

						if (readingGood)
							totalRecordsArray[i]++;
					}
					indexArrays[i].Add((ushort) LocationCount);
				}
			}

			/// <summary>
			/// Offsets are relative to the start of the row data. A first row with 3 records and 3
			/// boundaries takes 3*8+3*2=30 bytes, so the second row's offset is 30.
			/// </summary>
			protected void WriteRowOffsets(BinaryWriter beOut, List<ushort>[] indexArrays, int[] totalRecordsArray)
			{
				ulong starterIndex = 0;
				for (ushort i = 0; i < LocationCount; i++)
				{
					// Write the row starter indexes
					WriteOffset(beOut, starterIndex);

					// Update the row starter index
					starterIndex += (ulong)(totalRecordsArray[i]*8);
					starterIndex += (ulong)(indexArrays[i].Count*2);
				}
			}

			/// <summary>
			/// Rows are written in the same order and with the same HasRoute test as
			/// GetRowRunBoundaries, so the offsets already written stay correct.
			/// </summary>
			protected void WriteRowData(BinaryWriter beOut, List<ushort>[] indexArrays)
			{
				for (ushort i = 0; i < LocationCount; i++)
				{
					// Write the indices
					foreach (var intVal in indexArrays[i])
					{
						beOut.Write(intVal);
					}

					// Write the values
					for (ushort j = 0; j < LocationCount; j++)
					{
						if (!HasRoute(i, j))
						{
							continue;
						}
						var dist = Convert.ToUInt32(Matrix.Distances(i)[j]);
						var time = Convert.ToSingle(Matrix.Times(i)[j]);
						beOut.Write(dist);
						beOut.Write(time/60);
					}
				}
			}
		}

		/// <summary>
		/// Version 5 layout: version 4 with a settings block (ushort char count plus the chars)
		/// placed between the location table and the row offsets.
		/// </summary>
		private class SettingsMatrixStore : RowIndexedMatrixStore
		{
			/// <summary>
			/// Set by WriteSettings so that UpdateLocation can seek past the settings block;
			/// SaveVehicleSpec must therefore run on the same instance before UpdateLocation.
			/// </summary>
			private int _settingsLength;

		    public SettingsMatrixStore(string filename, int segmentSize)
				: base(filename, segmentSize)
			{
			}

			internal override int Version
			{
				get { return 5; }
			}

			/// <summary>
			/// Writes the skeleton that UpdateLocation then fills: header, empty location table,
			/// settings and zero offsets, with no row data yet.
			/// </summary>
			internal override void SaveVehicleSpec(VehicleSpec vehicleSpec)
			{
				using (Stream stream = new FileStream(FilePath, FileMode.Create))
				{
					using (var beOut = new BinaryWriter(stream))
					{
						beOut.Write((ushort) (CurrentVersion + VersionOffset));
						beOut.Write((ushort) LocationCount);
						WriteEmptyLocations(beOut);

						// Only a StraightTruck vehicle turns on HasAvoidResidentialStreets; every
						// other setting keeps its default.
						var settings = new FastRouteMatrixSettings
						               {
						               	HasAvoidResidentialStreets =
						               		(vehicleSpec.VehicleType == VehicleType.StraightTruck)
						               };

						WriteSettings(beOut, settings);

						WriteEmptyOffsets(beOut);
					}
				}
			}

			/// <summary>
			/// Opens the existing file and makes three changes: it fills location slot RowsWritten,
			/// sets row index's offset to ByteOffset, and appends the row after the ByteOffset
			/// bytes already written. Rows are appended in call order, and the offsets let them be
			/// found by index.
			/// </summary>
			internal override void UpdateLocation(LatLon latLon, ushort index, double[] dist, double[] time)
			{
				using (Stream stream = new FileStream(FilePath, FileMode.Open))
				{
					using (var beOut = new BinaryWriter(stream))
					{
						// Header is two ushorts, a location entry is 18 bytes and an offset is one
						// ulong.
						var headerSize = 4;
						var recordSize = 18;
						var starterSize = 8;

						// Add new stored location to the beginning of the data index array
						beOut.Seek(headerSize, SeekOrigin.Begin);
						// For example, with RowsWritten=2 the entry is written at byte 4+2*18=40.
						beOut.Seek(RowsWritten*recordSize, SeekOrigin.Current);
						WriteLocation(beOut, latLon, index);

						// Skip the rest of the data index array
						beOut.Seek((LocationCount - RowsWritten - 1)*recordSize, SeekOrigin.Current);

						// Skip past the header containing setting information
						beOut.Seek(_settingsLength, SeekOrigin.Current);

						// Override the current starter index with the byte offset
						beOut.Seek(index*starterSize, SeekOrigin.Current);
						// ByteOffset still holds the size of the rows already written, because
						// WriteRunValues only increases it after this point.
						WriteOffset(beOut, (ulong) ByteOffset);
						beOut.Seek((LocationCount - index - 1)*starterSize, SeekOrigin.Current);

						// Skip past the rows already written
						beOut.Seek(ByteOffset, SeekOrigin.Current);

						List<ushort> validIndices;
						int totalRecords;

						// totalRecords is not needed here, because the offset was already taken
						// from ByteOffset.
						GetRunBoundaries(dist, time, out validIndices, out totalRecords);
						WriteRunValues(beOut, validIndices, dist, time);

						// Moves the next call to the next location slot.
						RowsWritten++;
					}
				}
			}

			/// <summary>
			/// The settings block has to be read first because it comes before the row offsets that
			/// base.ReadBody skips.
			/// </summary>
			protected override void ReadBody(BinaryReader beIn, RowCalculatedHandler handler,
			                                 out FastRouteMatrixSettings settings)
			{
				var settingsSize = beIn.ReadUInt16();
				var settingsValue = new string(beIn.ReadChars(settingsSize));

				base.ReadBody(beIn, handler, out settings);

				// Replaces the default settings that base.ReadBody returned.
				settings = FastRouteMatrixSettings.Deserialize(settingsValue);
			}

			protected void WriteSettings(BinaryWriter beOut, FastRouteMatrixSettings settings)
			{
				var settingsValue = settings.Serialize();
				var settingsChars = settingsValue.ToCharArray();
				var settingsSize = (ushort) settingsChars.Length;

				beOut.Write(settingsSize);
				beOut.Write(settingsChars);

				// Length prefix plus one per char; this is the amount UpdateLocation seeks over.
				_settingsLength = 2 + settingsSize;
			}

			/// <summary>
			/// Writes the matrix's own settings in the same form as WriteSettings, but does not set
			/// _settingsLength.
			/// </summary>
			protected override void WriteBody(BinaryWriter beOut)
			{
				var settingsValue = Matrix.ExtraSettings.Serialize();
				var settingsChars = settingsValue.ToCharArray();
				var settingsSize = (ushort) settingsChars.Length;

				beOut.Write(settingsSize);
				beOut.Write(settingsChars);

				base.WriteBody(beOut);
			}
		}
	}
}
