/*
 * Computes travel distance and time rows for a set of route stops on several worker threads,
 * either for every stop or for an inclusive range of rows. GetRouteMatrix decides whether to widen
 * the range to all stops and sizes the shared m_Times and m_Distances buffers. It then starts one
 * MatrixRunnerContext worker per thread, joins them, and raises RowCalculated for the stops
 * outside the range. Each worker opens or builds its own RouteMatrix journal and raises
 * RowCalculated for each full row it computes in the range. It also fills its own columns of the
 * buffers for the stops outside the range. A worker failure is kept in m_ThreadException and
 * rethrown on the calling thread after all workers have joined.
 */
using System;
using System.Threading;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.InternalAPI.Routing;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;
using Zennetia.SyraLor.Repositories;
using System.IO;

namespace Support
{
	internal class FastRouteMatrixCalculator : ICustomRouteCalculator, ICancellable, IRowCalculator
	{
		static private readonly ILogger m_Logger = Log.WithCategory("FastRouteMatrix");

		/// <summary>
		/// GetRouteMatrix compares this against the share of stops in the requested range (row
		/// count divided by stop count), not against a distance, when it decides whether to widen
		/// the range to every stop.
		/// </summary>
		private readonly double m_UnsubdividedBoxMaximumErrorMetres;
		/// <summary>
		/// Serialises journal loading and creation, so only one worker at a time sets up its
		/// journal.
		/// </summary>
		private readonly object m_WriteLock = new object();
		/// <summary>
		/// Held while handlers run, so RowCalculated handlers run one at a time even though workers
		/// and the calling thread raise the event concurrently.
		/// </summary>
		private readonly object m_RowCalculatedEventLock = new object();

		/// <summary>
		/// Any worker that throws sets this, and when several fail the last write wins.
		/// GetRouteMatrix clears it before rethrowing, so a later call does not see it again.
		/// </summary>
		volatile private Exception m_ThreadException;
		/// <summary>
		/// Volatile, so workers see a Cancel from another thread at their next row check. Nothing
		/// resets it, so later calls on this instance also skip every row.
		/// </summary>
		volatile private bool m_Cancelled;

		/// <summary>
		/// Journal distances above this threshold are stored as they stand, and shorter ones are
		/// recomputed with a direct route.
		/// </summary>
		private double m_AcceptableErrorMetres;
		private LinkCost m_LinkCost;
		/// <summary>
		/// Handed to the workers as batchSize and passed on to RouteMatrix.Distances and Times.
		/// </summary>
		private int m_TimeLimit;
		private readonly string m_JournalFileName = string.Empty;
		private VehicleSpec m_VehicleSpec;
		private bool m_ObeyConstraints;
		private DateTime m_CurrentTime;
		private uint m_ThreadsToUse;
		/// <summary>
		/// Compacted buffer with one row per stop before or after the range and one column per row
		/// in the range. It is only reallocated when the range is kept, so in the widened case it
		/// is never written.
		/// </summary>
		private double[,] m_Times = new double[0, 0];
		private double[,] m_Distances = new double[0, 0];
		private RoutingStrategy m_RoutingStrategy;
		private EventHandler<RowCalculatedEventArgs> m_RowCalculatedEvent;
		private string[] m_CustomRoutingAccessKeys;

		internal FastRouteMatrixCalculator(
			RoutingStrategy routingStrategy,
			VehicleSpec vehicleSpec,
			bool obeyConstraints,
			DateTime currentTime,
			uint threadsToUse,
			LinkCost linkCost,
			int timeLimitMilliseconds,
			double acceptableErrorMetres,
			EventHandler<RowCalculatedEventArgs> rowCalculatedEvent,
			string journalFileName,
			double unsubdividedBoxMaximumErrorMetres)
		{
			// Runs before any field is assigned.
			SyraLorLicense.CheckCanUseRouteMatrices();

			m_RoutingStrategy = routingStrategy;
			m_VehicleSpec = vehicleSpec;
			m_ThreadsToUse = threadsToUse;
			m_LinkCost = linkCost;
			m_TimeLimit = timeLimitMilliseconds;
			m_AcceptableErrorMetres = acceptableErrorMetres;
			m_ObeyConstraints = obeyConstraints;
			m_CurrentTime = currentTime;
			m_JournalFileName = journalFileName;
			m_UnsubdividedBoxMaximumErrorMetres = unsubdividedBoxMaximumErrorMetres;

			// Goes through the interlocked add accessor below; Delegate.Combine with a null
			// handler leaves the list unchanged.
			RowCalculated += rowCalculatedEvent;
		}

		public string[] CustomRoutingAccessKeys
		{
			get { return m_CustomRoutingAccessKeys; }
			set { m_CustomRoutingAccessKeys = value; }
		}

		/// <param name="stops">The stops needed to calculate Distances and Times for.</param>
		/// <param name="firstRowToCalculate">The first stop in stops[] for which to calculate row information.</param>
		/// <param name="lastRowToCalculate">The last stop in stops[] to calculate for.</param>
		/// <param name="threadIndex">Appended to the journal file name.</param>
		public void CalculateMatrix(RouteStop[] stops, uint firstRowToCalculate, uint lastRowToCalculate, uint threadIndex)
		{
			if (firstRowToCalculate > lastRowToCalculate)
			{
				throw new IndexOutOfRangeException("firstRowToCalculate > lastRowToCalculate");
			}

			// will not return until all done
			GetRouteMatrix(stops, firstRowToCalculate, lastRowToCalculate, threadIndex);
		}

		/// <summary>
		/// Handlers are stored with a compare-and-swap retry loop instead of a lock. Each pass
		/// combines the handler with a snapshot and publishes the result only if the field still
		/// holds that snapshot; otherwise another thread changed it and the pass repeats.
		/// </summary>
		public event EventHandler<RowCalculatedEventArgs> RowCalculated
		{
			add
			{
				EventHandler<RowCalculatedEventArgs> previousValue;

				do
				{
					previousValue = m_RowCalculatedEvent;
					var combinedValue = (EventHandler<RowCalculatedEventArgs>)Delegate.Combine(previousValue, value);
					
					if (Interlocked.CompareExchange(ref m_RowCalculatedEvent,
										combinedValue,
										previousValue) == previousValue)
					{
						break;
					}
				}
				while (true);
			}
			remove
			{
				EventHandler<RowCalculatedEventArgs> previousValue;

				do
				{
					previousValue = m_RowCalculatedEvent;
					// Delegate.Remove returns the list unchanged when the handler is absent, so
					// removing an unknown handler still finishes in one pass.
					var removedValue = (EventHandler<RowCalculatedEventArgs>)Delegate.Remove(previousValue, value);

					if (Interlocked.CompareExchange(ref m_RowCalculatedEvent,
										removedValue,
										previousValue) == previousValue)
					{
						break;
					}
				}
				while (true);
			}
		}

		/// <summary>
		/// Only raises the flag; workers stop before their next row. GetRouteMatrix still joins
		/// them and publishes the outside rows with whatever the buffers hold, and cells no worker
		/// reached are zero.
		/// </summary>
		public void Cancel()
		{
			m_Cancelled = true;
		}

		/// <summary>
		/// Calls the handlers while holding m_RowCalculatedEventLock, so a slow handler holds up
		/// every worker that finishes a row.
		/// </summary>
		protected void OnRowCalculated(object sender, int fromRowNo, LatLon rowCalculated, double[] distance, double[] times)
		{
			EventHandler<RowCalculatedEventArgs> sev;

			lock (m_RowCalculatedEventLock)
			{
				sev = m_RowCalculatedEvent;

				if (sev != null)
				{
					var evArgs = new RowCalculatedEventArgs(fromRowNo, rowCalculated, distance, times);
					sev(sender, evArgs);
				}
			}
		}

		/// <summary>
		/// Stores one cell of the compacted buffers for a pair made of a range row (toStop) and an
		/// outside stop (fromStop). A journal distance beyond m_AcceptableErrorMetres is stored as
		/// given. Otherwise a single Route from fromStop to toStop is solved, and its time in
		/// seconds and distance in metres are stored.
		/// </summary>
		private void CalculateFocusRouteAndStoreResults(
			uint begin,
			uint end,
			uint row,
			uint passedInFromRow,
			double destTime,
			double destDist,
			RouteStop fromStop,
			RouteStop toStop,
			VehicleSpec vehicleSpec,
			RoutingStrategy routingStrategy,
			DateTime currentTime,
			LinkCost linkCost)
		{
			// the matrix will hold the results for begin to end and we need
			// to convert the indices to make it fit here inside the region
			// of begin to end
			if (row > end)
			{
				// Stops after the range move down by the range size to close the gap. With first 3
				// and last 5, stop 7 lands in buffer row 4, while stops 0 to 2 keep rows 0 to 2.
				row -= end - begin + 1;
			}

			// The focus row becomes a column within the range, so row 4 with first 3 is column 1.
			// Each worker owns distinct focus rows, so no two workers write the same column and no
			// lock guards these writes.
			passedInFromRow -= begin;

			if (destDist > m_AcceptableErrorMetres)
			{
				m_Distances[row, passedInFromRow] = destDist;
				m_Times[row, passedInFromRow] = destTime;
				return;
			}

			try
			{
				double resultDist;
				TimeSpan resultTime;

				var focusRoute = new Route(fromStop, toStop)
				{
					Strategy = routingStrategy,
					VehicleSpec = vehicleSpec,
					CurrentTime = currentTime
				};

				focusRoute.GetTimeAndDistance(DistanceUnit.METERS, out resultDist, out resultTime, linkCost);

				m_Times[row, passedInFromRow] = resultTime.TotalSeconds;
				m_Distances[row, passedInFromRow] = resultDist;
			}
			catch (RouteNotFoundException)
			{
				// An unreachable pair is marked with positive infinity in both buffers instead of
				// failing the whole matrix.
				m_Times[row, passedInFromRow] = Double.PositiveInfinity;
				m_Distances[row, passedInFromRow] = Double.PositiveInfinity;
			}
		}

		/// <summary>
		/// Attempts to load the journal file, but if it cannot be read will instead return null
		/// </summary>
		private RouteMatrix LoadJournalFileOrNull(string journalFileName, RoutingStrategy routingStrategy)
		{
			RouteMatrix matrix = null;
			if (File.Exists(journalFileName))
			{
				try
				{
					matrix = new RouteMatrix(routingStrategy, journalFileName);
				}
				catch (JournalDataSetHashNotEqual e)
				{
					m_Logger.Error(
						"Unable to load journal file. {0}",
						e.Message);
					matrix = null;
				}
				catch (JournalVersionUnsupported e)
				{
					m_Logger.Error(
						"Unable to load journal file. {0}",
						e.Message);
					matrix = null;
				}
				catch (JournalTooOldException e)
				{
					m_Logger.Error(
						"Unable to load journal file. {0}",
						e.Message);
					matrix = null;
				}
				catch (DataProblemException e)
				{
					m_Logger.Error(
						"Unable to load journal file. {0}",
						e.Message);
					matrix = null;
				}
			}
			return matrix;
		}

		/// <summary>
		/// Either creates a new journal file or uses a previous one that passed as an arguement.
		/// After the journal is aquired then we either write all new elements to it or we simple
		/// return the journal if not modifications are going to be made.
		/// </summary>
		private RouteMatrix GetJournalOrNull(string journalFileName, RouteStop[] stops)
		{
			// With no stops, nothing is loaded or created. A failure while updating or creating is
			// logged and turned into null, so the worker falls back to an in-memory matrix.
			if (stops.Length == 0)
				return null;
			try
			{
				if (File.Exists(journalFileName))
				{
					// journal exists
					return UpdateExistingJournalFile(journalFileName, stops);
				}

				// create new journal
				return CreateNewJournalFile(journalFileName, stops);
			}
			catch (Exception exception)
			{
				m_Logger.Error("Unable to save journal file. {0}", exception.Message);
			}
			return null;
		}

		private RouteMatrix UpdateExistingJournalFile(string journalFileName, RouteStop[] stops)
		{
			RouteMatrix matrix = LoadJournalFileOrNull(journalFileName, m_RoutingStrategy);
			// A journal that fails to load or has a different stop count is replaced, because
			// CreateNewJournalFile truncates the file and starts over.
			if (matrix == null || matrix.Stops.Length != stops.Length)
			{
				m_Logger.Error("Unable to update journal file.");
				return CreateNewJournalFile(journalFileName, stops);
			}
			matrix.AddStops(stops);
			return matrix;
		}

		private RouteMatrix CreateNewJournalFile(string journalFileName, RouteStop[] stops)
		{
			// Without a name, no file is written and the worker keeps its matrix in memory only.
			if (String.IsNullOrEmpty(journalFileName))
			{
				m_Logger.Warn("No journal file name specified");
				return null;
			}

			try
			{
				// File.Create creates or truncates the file and the stream is closed at once. Path
				// and I/O errors are turned into null before RouteMatrix opens the file.
				FileStream fs = File.Create(journalFileName);
				fs.Close();
			}
			catch (IOException e)
			{
				m_Logger.Error("Unable to create journal file. {0}", e.Message);
				return null;
			}
			catch (ArgumentException e)
			{
				m_Logger.Error("Unable to create journal file. {0}", e.Message);
				return null;
			}

			return new RouteMatrix(stops, m_RoutingStrategy, journalFileName);
		}

		/// <summary>
		/// Packs the per-thread settings into a MatrixRunnerContext and returns its RunWorker as
		/// the thread entry point. Each thread gets its own range, offset and settings but shares
		/// the owner's buffers, locks and flags.
		/// </summary>
		private ParameterizedThreadStart CreateStartContext(RouteStop[] stops,
			RoutingStrategy routingStrategy,
			VehicleSpec vehicleSpec,
			bool obeyConstraints,
			DateTime currentTime,
			uint threadsToUse,
			LinkCost linkCost,
			int timeLimitMilliseconds,
			double acceptableErrorMetres,
			EventHandler<RowCalculatedEventArgs> rowCalculatedEvent,
			uint firstRow,
			uint lastRow,
			uint startOffset,
			uint threadIndex)
		{
			//local variables get copied into the thread function in
			//the class below
			var c = new MatrixRunnerContext();
			c.stops = stops;
			c.strategy = routingStrategy;
			c.vehicleSpec = vehicleSpec;
			c.obeyConstraints = obeyConstraints;
			c.currentTime = currentTime;
			c.threadCount = threadsToUse;
			c.linkCost = linkCost;
			c.batchSize = timeLimitMilliseconds;
			c.firstRow = firstRow;
			c.lastRow = lastRow;
			c.startOffset = startOffset;
			c.threadIndex = threadIndex;
			c.owner = this;
			return c.RunWorker;
		}

		private void GetRouteMatrix(RouteStop[] stops, uint firstRowToCalculate, uint lastRowToCalculate, uint threadIndex)
		{
			bool notSub = false;
			var localStops = stops;

			var boundingBox = new BoundingBox(ArrayUtils.ConvertAll<RouteStop, LatLon>(localStops, stop => stop.Location));

			// Width and height of the bounding box are in degrees, and each is converted to
			// radians and then to metres before the comparison.
			if (m_AcceptableErrorMetres <
				MathUtil.DistToUnits(
					MathUtil.UnitsToRadians(boundingBox.Width, DistanceUnit.DEGREES),
					DistanceUnit.METERS)
				&& m_AcceptableErrorMetres <
				MathUtil.DistToUnits(
					MathUtil.UnitsToRadians(boundingBox.Height, DistanceUnit.DEGREES),
					DistanceUnit.METERS))
			{
				// won't be able to return an dist/time that is better than the error already given...so just do user specified distance
				notSub = true;
			}
			else
			{
				// Otherwise the range is widened when it covers more than
				// m_UnsubdividedBoxMaximumErrorMetres of the stops and holds more than one row.
				// For example, 10 stops with rows 3 to 5 and a value of 0.25 give 3/10 = 0.3,
				// which is above 0.25, so every stop is computed.
				notSub = (((lastRowToCalculate - firstRowToCalculate + 1) / (float)stops.Length) > m_UnsubdividedBoxMaximumErrorMetres
					&& (lastRowToCalculate - firstRowToCalculate + 1) > 1);
			}

			if (notSub)
			{
				// With the full range there are no outside stops. The workers' BeginLoop and
				// EndLoop and both publishing loops below do nothing, and every row comes straight
				// from the workers.
				firstRowToCalculate = 0;
				lastRowToCalculate = (uint)(stops.Length - 1);
			}
			else
			{
				// One row per outside stop and one column per range row, so 10 stops with rows 3
				// to 5 give a 7 by 3 buffer.
				m_Times = new double[stops.Length - (lastRowToCalculate - firstRowToCalculate + 1), (int)(lastRowToCalculate - firstRowToCalculate + 1)];
				m_Distances = new double[stops.Length - (lastRowToCalculate - firstRowToCalculate + 1),
										 (int)(lastRowToCalculate - firstRowToCalculate + 1)];
			}

			var threads = new Thread[m_ThreadsToUse];

			// Never more workers than rows: two rows with four threads start two workers. Worker i
			// takes rows first+i, first+i+m_ThreadsToUse and so on.
			var totalRowsToCalculate = Math.Min(lastRowToCalculate - firstRowToCalculate + 1, m_ThreadsToUse);

			for (uint i = 0; i < totalRowsToCalculate; i++)
			{
				var threadStart = CreateStartContext(
					stops,
					m_RoutingStrategy,
					m_VehicleSpec,
					m_ObeyConstraints,
					m_CurrentTime,
					m_ThreadsToUse,
					m_LinkCost,
					m_TimeLimit,
					m_AcceptableErrorMetres,
					m_RowCalculatedEvent,
					firstRowToCalculate,
					lastRowToCalculate,
					i,
					threadIndex
					);
				var t = GBThread.CreateThread(threadStart, Repository.CurrentThreadRepository, "Matrix Runner", ThreadPriority.BelowNormal);
				threads[i] = t;
				// RunWorker ignores this argument and uses its own startOffset.
				t.Start(i);
			}

			// Only the started threads are joined, and the rest of the array stays null.
			for (int i = 0; i < totalRowsToCalculate; i++)
			{
				threads[i].Join();
			}

			// Once every worker has finished, each stop before the range gets a full-length row.
			// Its range positions are copied from its buffer row, and the other positions stay
			// zero.
			for (var currentRowBeingPassedTo = 0; currentRowBeingPassedTo < firstRowToCalculate; currentRowBeingPassedTo++)
			{
				var rTimes = new double[stops.Length];
				var rDist = new double[stops.Length];

				// Buffer.BlockCopy counts bytes and reads the two-dimensional array in row-major
				// order, so buffer row r starts at r times the range size in doubles.
				Buffer.BlockCopy(m_Times, currentRowBeingPassedTo * ((int)(lastRowToCalculate - firstRowToCalculate) + 1) * sizeof(double),
								 rTimes, (int)firstRowToCalculate * sizeof(double), ((int)(lastRowToCalculate - firstRowToCalculate) + 1) * sizeof(double));
				Buffer.BlockCopy(m_Distances, currentRowBeingPassedTo * ((int)(lastRowToCalculate - firstRowToCalculate) + 1) * sizeof(double),
								 rDist, (int)firstRowToCalculate * sizeof(double), ((int)(lastRowToCalculate - firstRowToCalculate) + 1) * sizeof(double));

				OnRowCalculated(this, currentRowBeingPassedTo, localStops[currentRowBeingPassedTo].Location, rDist, rTimes);
			}

			// Stops after the range read buffer row r minus the range size, the same mapping
			// CalculateFocusRouteAndStoreResults uses. With first 3 and last 5, stop 7 reads row 7
			// - 5 + 3 - 1 = 4.
			for (var currentFocusRowBeingPassedTo = lastRowToCalculate + 1; currentFocusRowBeingPassedTo < localStops.Length; currentFocusRowBeingPassedTo++)
			{
				var rTimes = new double[stops.Length];
				var rDist = new double[stops.Length];

				Buffer.BlockCopy(m_Times, (int)(currentFocusRowBeingPassedTo - lastRowToCalculate + firstRowToCalculate - 1) * (int)(lastRowToCalculate - firstRowToCalculate + 1) * sizeof(double), rTimes, (int)firstRowToCalculate * sizeof(double), ((int)(lastRowToCalculate - firstRowToCalculate) + 1) * sizeof(double));
				Buffer.BlockCopy(m_Distances, (int)(currentFocusRowBeingPassedTo - lastRowToCalculate + firstRowToCalculate - 1) * (int)(lastRowToCalculate - firstRowToCalculate + 1) * sizeof(double), rDist, (int)firstRowToCalculate * sizeof(double), ((int)(lastRowToCalculate - firstRowToCalculate) + 1) * sizeof(double));

				OnRowCalculated(this, (int)currentFocusRowBeingPassedTo, localStops[currentFocusRowBeingPassedTo].Location, rDist, rTimes);
			}
			// Thrown only after all outside rows are published, so handlers receive partial
			// results before the caller gets the exception.
			if (m_ThreadException != null)
			{
				var threadException = m_ThreadException;
				m_ThreadException = null;
				throw threadException;
			}
		}

		class MatrixRunnerContext
		{
			internal FastRouteMatrixCalculator owner;
			internal RouteStop[] stops;
			internal RoutingStrategy strategy;
			internal VehicleSpec vehicleSpec;
			internal bool obeyConstraints;
			internal DateTime currentTime;
			internal uint threadCount;
			internal LinkCost linkCost;
			internal int batchSize;
			internal uint firstRow;
			internal uint lastRow;
			internal uint startOffset;
			internal uint threadIndex;

			internal void RunWorker(object param)
			{
				try
				{
					RouteMatrix jf;
					string journalFileName;

					lock (owner.m_WriteLock)
					{
						journalFileName = owner.m_JournalFileName;
						// Each thread writes its own journal, suffixed with an underscore and the
						// thread index, plus the worker offset for every worker after the first;
						// an empty name gets no suffix.
						if (journalFileName != String.Empty)
						{
							journalFileName += '_' + threadIndex.ToString();
							if (startOffset != 0)
							{
								journalFileName += '_' + startOffset.ToString();
							}
						}

						// A readable journal under this thread's name is reused with the stops
						// added. Otherwise GetJournalOrNull creates or replaces it, and if that
						// also yields null the matrix stays in memory.
						jf = owner.LoadJournalFileOrNull(journalFileName, strategy);

						if (jf != null)
						{
							jf.AddStops(stops);							
						}
						else
						{
							jf = owner.GetJournalOrNull(journalFileName, stops);
						}

						if (jf == null)
						{
							jf = new RouteMatrix(stops, strategy);
						}

						// Rows are indexed by stop position, so a journal whose stop count differs
						// from stops cannot be used.
						if (jf.Stops.Length != stops.Length)
						{
							throw new SyraLorInternalException(InternalExceptions.MultiThreadMatrixOddNumberOfStops);
						}

						jf.VehicleSpec = vehicleSpec;
						jf.ObeyConstraints = obeyConstraints;
						jf.CurrentTime = currentTime;
						jf.Strategy = strategy;
					}

					var currDist = new double[stops.Length];
					var currTime = new double[stops.Length];

					// Rows are interleaved across workers; with first 3, last 8 and three threads,
					// offset 1 processes rows 4 and 7.
					for (int outerLoopCounter = (int)(firstRow + startOffset);
										outerLoopCounter <= lastRow;
										outerLoopCounter += (int)threadCount)
					{
						if (owner.m_Cancelled)
						{
							break;
						}

						// The returned arrays are indexed by stop position, and the loops below
						// read them at each outside stop.
						currDist = jf.Distances(outerLoopCounter, batchSize, linkCost);
						currTime = jf.Times(outerLoopCounter, batchSize, linkCost);

						// Clones are passed so a handler that keeps or changes the arrays cannot
						// alter the values read below.
						owner.OnRowCalculated(owner, outerLoopCounter, stops[outerLoopCounter].Location, (double[])currDist.Clone(), (double[])currTime.Clone());

						// For each stop before and then after the range, the cell for this row is
						// filled from the journal value or from a direct route.
						for (int BeginLoop = 0;
								 BeginLoop < firstRow;
								 BeginLoop++)
						{
							owner.CalculateFocusRouteAndStoreResults(firstRow,
														lastRow,
														(uint)BeginLoop,
														(uint)outerLoopCounter,
														currTime[BeginLoop],
														currDist[BeginLoop],
														stops[BeginLoop],
														stops[outerLoopCounter],

														vehicleSpec,
														strategy,
														currentTime,
														linkCost
														);
						}   //	end BeginLoop

						for (int EndLoop = (int)lastRow + 1;
								 EndLoop < stops.Length;
								 EndLoop++)
						{
							owner.CalculateFocusRouteAndStoreResults(firstRow,
														lastRow,
														(uint)EndLoop,
														(uint)outerLoopCounter,
														currTime[EndLoop],
														currDist[EndLoop],
														stops[EndLoop],
														stops[outerLoopCounter],
														vehicleSpec,
														strategy,
														currentTime,
														linkCost
														);
						}	//	end EndLoop
					}   //	end outerLoopCounter
				}
				catch (Exception e)
				{
					// The exception is handed to the calling thread instead of escaping the
					// thread, and this worker's remaining rows are skipped.
					owner.m_ThreadException = e;
				}
			}
		}

	}   //	end class
}
