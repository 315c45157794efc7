/*
 * Runs route calculations for a wrapped local calculator on a background worker thread, tracking
 * one request at a time under a lock on this instance. A request sits in _toProcess while queued
 * or running and is also placed in _outstanding once finished; a caller asking again with the same
 * destination, strategy, progress and vehicle spec claims it, clearing both. Worker failures are
 * parked in _threadException and rethrown by the next recalculation call. Members that read the
 * result answer only while IsReady holds, so they never read a half-computed route.
 */
using System;
using System.Linq;
using System.Threading;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Navigation;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;

namespace Support
{
	class ThreadedRouteCalculator : ILazyRouteCalculator
	{
		private readonly LocalRepository _repository;
		private readonly LocalRouteCalculator2 _lazyRouteCalculator;
		private VehicleSpec _vehicleSpec;
		private Thread _thread;
		/// <summary>
		/// The latest requested route; the worker keeps recalculating until the request it just
		/// finished is still this one.
		/// </summary>
		private RouteRequest _toProcess;
		/// <summary>
		/// Set to the same object as _toProcess once the worker finishes it; cleared when a caller
		/// claims the result or submits a new request.
		/// </summary>
		private RouteRequest _outstanding;
		private Exception _threadException;
		/// <summary>
		/// Starts signaled because no worker exists yet; reset while a worker runs and set when it
		/// exits, which Dispose waits for.
		/// </summary>
		private readonly ManualResetEvent _stopped = new ManualResetEvent(true);

		public ThreadedRouteCalculator(LocalRepository repository) : this(repository, null)
		{
		}

		public ThreadedRouteCalculator(LocalRepository repository, MessagesBundle messagesBundle)
		{
			_repository = repository;
			_lazyRouteCalculator = new LocalRouteCalculator2(repository, messagesBundle);
		}


		public Directions Directions
		{
			get { lock (this) return IsReady ? _lazyRouteCalculator.Directions : null; }
		}

		#region ILazyRouteCalculator Members

		public VehicleSpec VehicleSpec { get { lock (this) return _vehicleSpec; } set { lock (this) _vehicleSpec = value; } }

		public MessagesBundle MessagesBundle { get { return _lazyRouteCalculator.MessagesBundle; } set { _lazyRouteCalculator.MessagesBundle = value; } }

		public void UpdatePosition(Position pos)
		{
			lock (this)
				if (IsReady)
					_lazyRouteCalculator.UpdatePosition(pos);
		}

		public bool IsReady
		{
			// Ready only when nothing is queued, no finished result is waiting to be claimed and
			// no error is pending, that is, after a result has been claimed.
			get { lock (this) return _toProcess == null && _outstanding == null && _threadException == null; }
		}

		public bool RecalculateRoute(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress routeProgress)
		{
			Thread thread = null;
			lock (this)
			{
				if (_threadException != null)	// Throw exception on next access.
				{
					Exception exception = _threadException;
					_threadException = null;
					throw exception;
				}

				RouteRequest processing = _toProcess;
				// Start is not compared, so a repeat call with the same destination, strategy,
				// progress and vehicle spec counts as the same request whatever its start.
				if (processing != null && ReferenceEquals(processing.Destination, dest) && ReferenceEquals(processing.Strategy, strategy) &&
					processing.Progress == routeProgress && processing.VehicleSpec.Equals(VehicleSpec))
				{
					if (ReferenceEquals(_outstanding, processing))
					{
						_outstanding = _toProcess = null;
						return true;
					}
					// Wait for processing to finish.
					thread = _thread;
				}
			}

			if (thread != null)
			{
				// Joined outside the lock because the worker needs the lock to publish its result
				// before it can exit.
				thread.Join();
				lock (this)
				{
					if (_threadException != null)	// Throw exception on next access.
					{
						Exception exception = _threadException;
						_threadException = null;
						throw exception;
					}
					_outstanding = _toProcess = null;
					return Directions != null;
				}
			}

			lock (this)
			{
				_outstanding = null;
				// Add a new request for processing.
				_toProcess = new RouteRequest { Start = start, Destination = dest, Strategy = strategy, Progress = routeProgress, VehicleSpec = VehicleSpec };
				// Only one worker exists; a running worker picks up the replaced _toProcess on its
				// next loop rather than a second thread starting.
				if (_thread == null)
				{
					_thread = GBThread.CreateThread(ThreadProc, _repository, "Route Calculation Thread", ThreadPriority.Normal);
					_stopped.Reset();
					_thread.Start();
				}
				thread = _thread;
			}

			// Wait for processing to finish.
			thread.Join();

			// Do we have an exception or directions?
			lock (this)
			{
				if (_threadException != null)	// Throw exception on next access.
				{
					Exception exception = _threadException;
					_threadException = null;
					throw exception;
				}
				_outstanding = _toProcess = null;
				return Directions != null;
			}

		}


		/// <summary>
		/// Polling form: the first call queues the request and returns false; later calls with the
		/// same arguments return false until the worker has finished, then true once, claiming the
		/// result.
		/// </summary>
		public bool RecalculateRouteAsync(RouteStop start, RouteStop dest, RoutingStrategy strategy, RouteProgress routeProgress)
		{
			lock (this)
			{
				if (_threadException != null)	// Throw exception on next access.
				{
					Exception exception = _threadException;
					_threadException = null;
					throw exception;
				}

				RouteRequest processing = _toProcess;
				if (processing != null && ReferenceEquals(processing.Destination, dest) && ReferenceEquals(processing.Strategy, strategy) &&
					processing.Progress == routeProgress && processing.VehicleSpec.Equals(VehicleSpec))
				{
					RouteRequest outstanding = _outstanding;
					if (ReferenceEquals(outstanding, processing))
					{
						_outstanding = _toProcess = null;
						return true;
					}

					return false;
				}

				// Add a new request for processing.
				_outstanding = null;
				_toProcess = new RouteRequest { Start = start, Destination = dest, Strategy = strategy, Progress = routeProgress, VehicleSpec = VehicleSpec };
				if (_thread == null)
				{
					_thread = GBThread.CreateThread(ThreadProc, _repository, "Route Calculation Thread", ThreadPriority.Normal);
					_stopped.Reset();
					_thread.Start();
				}
			}

			return false;
		}

		private void ThreadProc()
		{
			_stopped.Reset();
			try
			{
				for (;;)
				{
					RouteRequest processing;
					lock (this)
						processing = _toProcess;

					try
					{
						VehicleSpec oldSpec = _lazyRouteCalculator.VehicleSpec;
						if (!oldSpec.Equals(VehicleSpec))
							_lazyRouteCalculator.VehicleSpec = VehicleSpec;
						_lazyRouteCalculator.RecalculateRoute(processing.Start, processing.Destination, processing.Strategy, processing.Progress);

						lock (this)
						{
							// If a newer request replaced _toProcess during the calculation, this
							// result is dropped and the loop runs again with the newer one.
							if (ReferenceEquals(processing, _toProcess))
							{
								_outstanding = processing;
								_thread = null;
								return;
							}
						}
					}
					catch (Exception exception)
					{
						// An exception from a superseded request is discarded and the loop retries
						// with the current request.
						lock (this)
						{
							// Set the exception only if it is relevant.
							if (ReferenceEquals(processing, _toProcess))
							{
								_threadException = exception;
								_toProcess = null;
								_outstanding = null;
								_thread = null;
								return;
							}
						}
						// Don't publish an exception if it isn't relevant...
					}
				}
			}
			finally
			{
				// _thread was cleared before each return, so exit normally signals _stopped; the
				// check keeps an older worker from signaling while a newer thread is registered.
				lock (this)
					if (_thread == null || _thread == Thread.CurrentThread)
						_stopped.Set();
			}
		}

		public void Dispose()
		{
			_lazyRouteCalculator.CancelCalculation();
			// Waits for any worker to exit before disposing the inner calculator it uses.
			_stopped.WaitOne();
			_lazyRouteCalculator.Dispose();
		}

		#endregion

		#region IRouteEnumerator Members


		public bool DescribeNext()
		{
			lock (this)
				return IsReady && _lazyRouteCalculator.DescribeNext();
		}

		public bool Completed
		{
			get
			{
				lock (this)
					return IsReady && _lazyRouteCalculator.Completed;
			}
		}

		public bool IsRouteLegal()
		{
			lock (this)
				return IsReady && _lazyRouteCalculator.IsRouteLegal();
		}

		#endregion

		internal class RouteRequest
		{
			public RouteStop Start;
			public RouteStop Destination;
			public RoutingStrategy Strategy;
			public RouteProgress Progress;
			public VehicleSpec VehicleSpec;
		}
	}




}
