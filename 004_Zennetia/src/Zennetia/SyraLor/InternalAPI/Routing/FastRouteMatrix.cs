using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor.Util;

namespace Zennetia.SyraLor.InternalAPI.Routing
{
    public class FastRouteMatrix : IRouteMatrix, IDisposable, IStreamingMatrix, IRowCalculator, ICancellable, IRouteMatrixAPI
    {
        private static readonly ILogger Logger = Log.WithCategory("FastRouteMatrix");
        private static readonly object Sync = new object();
        private readonly int _currentVersion = 2;

        /// <summary>
        /// This is the marker for an unreachable or uncalculated distance, one below the largest
        /// uint, so it still converts to uint in GetDistance.
        /// </summary>
        public const double EmptyDistance = uint.MaxValue - 1d;
        public const double EmptyTime = float.MaxValue;

        /// <summary>
        /// Backing field for IRouteMatrix.RowCalculated.
        /// Do not modify this field directly.
        /// </summary>
        private EventHandler<RowCalculatedEventArgs> _rowCalculatedOnInvoke;
        /// <summary>
        /// Backing field for IRouteMatrix.MatrixCalculated.
        /// Do not modify this field directly.
        /// </summary>
        private EventHandler<MatrixEventArgs> _matrixCalculatedOnInvoke;
        /// <summary>
        /// Backing field for IRouteMatrix.MatrixCalculating.
        /// Do not modify this field directly.
        /// </summary>
        private EventHandler<MatrixEventArgs> _matrixCalculatingOnInvoke;
        private bool _disposed;
        private string _chServer = null;
        private int _chServerPort = 0;
        private object _context;
        /// <summary>
        /// Name of the file used to disk back this RouteMatrix
        /// </summary>
        private volatile string _matrixFileName = string.Empty;
        /// <summary>
        /// Name of the journal file used by the multi-threaded matrix
        /// </summary>
        private string _journalFileName = string.Empty;
        /// <summary>
        /// Name of the directory used for disk-backed storage
        /// </summary>
        private string _scratchDirectory = string.Empty;
        /// <summary>
        /// Must all matrix data be held in memory as opposed to disk back.
        /// </summary>
        private volatile bool _keepInMemory = false;
        /// <summary>
        /// Must the class use extended GDB searching algorithm
        /// </summary>
        private bool _extendSearch = false;
        private float _forwardDeviation = 15000f;

        /// <summary>
        /// A double initialised from a float literal, so the stored value is the float rounding of
        /// 0.03 rather than exactly 0.03.
        /// </summary>
        private double _addingRebuildThreshold = 0.03f;
        /// <summary>
        /// What set of roads will be utilized in setting up routes.
        /// </summary>
        private VehicleSpec _vehicleSpec = new VehicleSpec();
        /// <summary>
        /// The date and time when the time matrix should be calculated for
        /// </summary>
        private DateTime _currentTime = DateTime.MaxValue;
        /// <summary>
        /// Prevents large matrices from being calculated
        /// </summary>
        private int _maxStops = int.MaxValue;
        /// <summary>
        /// cost at which to stop estimating between two locations in the matrix and return LinkCost.NonSearchMarker.
        /// </summary>
        private LinkCost _maxCost = LinkCost.Infinite;
        /// <summary>
        /// _matrixStops[n] is the RouteStop corresponding to the location for slot 'n'.
        /// </summary>
        private RouteStop[] _matrixStops = new RouteStop[0];
        /// <summary>
        /// Number of rows which have been calculated
        /// </summary>
        private volatile uint _currentRecalculateIndex = 0;
        /// <summary>
        /// _currentRecalculateStopNumber is the first global stop index.
        /// </summary>
        private volatile uint _currentRecalculateStopNumber = 0;
        /// <summary>
        /// _currentRecalculateEndStopNumber is the last global stop index.
        /// </summary>
        private volatile uint _currentRecalculateEndStopNumber = 0;
        /// <summary>
        /// The type of matrix currently in use.
        /// </summary>
        private RouteMatrixType _matrixType;

        /// <summary>
        /// Indicates whether the route matrix is asynchronous
        /// </summary>
        private bool _isAsync;
        private int _numThreads = Environment.ProcessorCount;
        private RoutingStrategy _routingStrategy;
        private bool _persist = false;

        private double[][] _timesCache = new double[0][];
        private double[][] _distancesCache = new double[0][];
        private List<CostType> _matrixCostOrder = new List<CostType>() { CostType.Distance, CostType.Time, CostType.Abstract };

        protected Dictionary<LatLon, int> _locations = new Dictionary<LatLon, int>();
        private int[] _partitions = new int[0];
        /// <summary>
        /// Global slot numbers of the stops in the partition currently being calculated.
        /// </summary>
        private List<int> _currentPartitionSlots;

        private RouteMatrixState _matrixState = RouteMatrixState.Ready;
        private ICustomRouteCalculator _matrixOperations;
        private MatrixStore _matrixStore;
        protected double _maxDistance = double.PositiveInfinity;
        protected double _maxTime = double.PositiveInfinity;
        private RouteMatrixType[] _matrixTypes = DefaultMatrixTypes;
        private static RouteMatrixType[] DefaultMatrixTypes = new[]
        {
            RouteMatrixType.FileMatrix,
            RouteMatrixType.ContractionHierarchyMatrix,
            RouteMatrixType.MultiThreadMatrix
        };
        private Guid? _matrixIdentifier;
        private uint[] _customRoutingAccessKeys = new uint[0];

        /// <summary>
        /// Multiple instances do not share a _matrix potentially skewing the distance figures
        /// </summary>
        /// <param name="stops">The RouteStops at which to end and begin simulations.</param>
        /// <param name="costTypes">Ordering in which the matrix should be built.</param>
        public FastRouteMatrix(RouteStop[] stops, params CostType[] costTypes)
        {
            if (costTypes.Length > 0)
            {
                _matrixCostOrder = new List<CostType>(costTypes);
            }

            int[] stopLocations;
            AddStopsToPartition(stops, 0, out stopLocations);
        }
        public FastRouteMatrix()
        {
            _matrixStops = new RouteStop[0];
        }

        /// <summary>
        /// Raised for each progress event as the matrix gets built
        /// </summary>
        public event EventHandler<RowCalculatedEventArgs> RowCalculated
        {
            add
            {
                // Lock-free subscribe: the delegate is rebuilt and swapped in with
                // CompareExchange, retrying if another thread changed the field in between.
                var original = _rowCalculatedOnInvoke;
                while (true)
                {
                    var handler = original;
                    var updated = (EventHandler<RowCalculatedEventArgs>)Delegate.Combine(handler, value);
                    original = Interlocked.CompareExchange(ref _rowCalculatedOnInvoke, updated, handler);
                    if (original == handler)
                        break;
                }
            }
            remove
            {
                var original = _rowCalculatedOnInvoke;
                while (true)
                {
                    var handler = original;
                    var updated = (EventHandler<RowCalculatedEventArgs>)Delegate.Remove(handler, value);
                    original = Interlocked.CompareExchange(ref _rowCalculatedOnInvoke, updated, handler);
                    if (original == handler)
                        break;
                }
            }
        }

        private static void OnRowCalculatedCallback(IAsyncResult ar)
        {
            var asyncDelegate = ((AsyncResult)ar).AsyncDelegate;
            var rowDel = asyncDelegate as EventHandler<RowCalculatedEventArgs>;
            var matrixDel = asyncDelegate as EventHandler<MatrixEventArgs>;
            if (rowDel != null || matrixDel != null)
            {
                try
                {
                    if (rowDel != null)
                    {
                        rowDel.EndInvoke(ar);
                    }
                    else
                    {
                        matrixDel.EndInvoke(ar);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Unable to end asynchronous event invoke. {0}", ex.Message);
                }
            }
        }


        /// <summary>
        /// Raised for once the matrix is complete
        /// </summary>
        public event EventHandler<MatrixEventArgs> MatrixCalculated
        {
            add
            {
                var original = _matrixCalculatedOnInvoke;
                while (true)
                {
                    var handler = original;
                    var updated = (EventHandler<MatrixEventArgs>)Delegate.Combine(handler, value);
                    original = Interlocked.CompareExchange(ref _matrixCalculatedOnInvoke, updated, handler);
                    if (original == handler)
                        break;
                }
            }
            remove
            {
                var original = _matrixCalculatedOnInvoke;
                while (true)
                {
                    var handler = original;
                    var updated = (EventHandler<MatrixEventArgs>)Delegate.Remove(handler, value);
                    original = Interlocked.CompareExchange(ref _matrixCalculatedOnInvoke, updated, handler);
                    if (original == handler)
                        break;
                }
            }
        }

        /// <summary>
        /// Raised for once the matrix is being calculated.
        /// The <see cref="MatrixEventArgs.CalculatedMatrix"/> property is always null when this event is invoked.
        /// </summary>
        public event EventHandler<MatrixEventArgs> MatrixCalculating
        {
            add
            {
                var original = _matrixCalculatingOnInvoke;
                while (true)
                {
                    var handler = original;
                    var updated = (EventHandler<MatrixEventArgs>)Delegate.Combine(handler, value);
                    original = Interlocked.CompareExchange(ref _matrixCalculatingOnInvoke, updated, handler);
                    if (original == handler)
                        break;
                }
            }
            remove
            {
                var original = _matrixCalculatingOnInvoke;
                while (true)
                {
                    var handler = original;
                    var updated = (EventHandler<MatrixEventArgs>)Delegate.Remove(handler, value);
                    original = Interlocked.CompareExchange(ref _matrixCalculatingOnInvoke, updated, handler);
                    if (original == handler)
                        break;
                }
            }
        }

        /// <summary>
        /// The order in which RouteMatricies are created.
        /// </summary>
        public RouteMatrixType[] FallbackOrder { set { _matrixTypes = value; } }
        /// <summary>
        /// The RouteMatrixType which is currently being used to calculate distances and times
        /// </summary>

        public RouteMatrixType MatrixType { get { return _matrixType; } }

        /// <summary>
        /// Specifies whether the RouteMatrix queries are enabled for the FastRouteMatrix.
        /// </summary>
        public RouteMatrixState MatrixState { get { return _matrixState; } }

        /// <summary>
        /// Symmetry threshold passed to the multi-threaded matrix calculator.
        /// </summary>
        public float SymmetryThreshold
        {
            get { return _forwardDeviation; }
            set { _forwardDeviation = value; }
        }

        /// <summary>
        /// Specifies a percentage of new locations (compared to number in the matrix) to determine whether newly added
        /// stops should recreate the whole matrix or just add new stops.
        /// </summary>
        /// <remarks>
        /// Set this to zero if you always want to rebuild the matrix when it is resized.  Set it to a high value such as
        /// 999 if you never want to rebuild the matrix when it is resized.
        /// </remarks>
        public double AddingRebuildThreshold
        {
            get { return _addingRebuildThreshold; }
            set { _addingRebuildThreshold = value; }
        }

        public string Path
        {
            set
            {
                EnsureNotInitialized("Path");
                _scratchDirectory = value;
            }
        }

        public bool KeepInMemory
        {
            set
            {
                EnsureNotInitialized("KeepInMemory");
                _keepInMemory = value;
            }
        }
        /// <summary>
        /// Name of the file used to back this Route Matrix
        /// </summary>
        public string FileName
        {
            set
            {
                EnsureNotInitialized("FileName");
                _matrixFileName = value;
                if (!string.IsNullOrEmpty(_matrixFileName))
                {
                    _matrixFileName += ".gb";
                }
            }
        }

        /// <summary>
        /// The stops held by the matrix.
        /// </summary>
        public RouteStop[] Stops
        {
            get { return _matrixStops; }
        }

        /// <summary>
        /// New date and time to use going forward.
        /// </summary>
        public DateTime CurrentTime
        {
            set
            {
                EnsureNotInitialized("CurrentTime");
                _currentTime = value;
            }
        }

        /// <summary>
        /// Respect time windows for the location.
        /// </summary>
        public bool ObeyConstraints
        {
            set
            {
                EnsureNotInitialized("ObeyConstraints");
                _extendSearch = value;
            }
        }

        /// <summary>
        /// How to calculate routes etc.
        /// </summary>
        public RoutingStrategy Strategy
        {
            get { return _routingStrategy; }
            set
            {
                EnsureNotInitialized("Strategy");
                _routingStrategy = value;
            }
        }

        /// <summary>
        /// Maximum distance to search for a route
        /// </summary>
        public uint MaxDistance
        {
            get { return Convert.ToUInt32(Math.Min(_maxDistance, Convert.ToDouble(uint.MaxValue))); }
            set { _maxDistance = value; }
        }

        /// <summary>
        /// Maximum time to search for a route
        /// </summary>
        public float MaxTime
        {
            get { return Convert.ToSingle(Math.Min(_maxTime, Convert.ToDouble(float.MaxValue))); }
            set { _maxTime = value; }
        }

        public FastRouteMatrixSettings ExtraSettings 
        {
            get
            {
                return new FastRouteMatrixSettings
                {
                    HasAvoidResidentialStreets = VehicleSpec.VehicleType == VehicleType.StraightTruck
                };
            }
            private set
            {
                if (value.HasAvoidResidentialStreets)
                {
                    _vehicleSpec.VehicleType = VehicleType.StraightTruck;
                }
                else if (VehicleSpec .VehicleType == VehicleType.StraightTruck)
                {
                    _vehicleSpec.VehicleType = VehicleType.Default;
                }
            }
        }

        public bool AvoidResidentialStreets
        {
            get { return VehicleSpec.VehicleType == VehicleType.StraightTruck; }
            set
            {
                if (value)
                {
                    _vehicleSpec.VehicleType = VehicleType.StraightTruck;
                }
                else if (VehicleSpec.VehicleType == VehicleType.StraightTruck)
                {
                    _vehicleSpec.VehicleType = VehicleType.Default;
                }
            }
        }

        /// <summary>
        /// Filter for allowable road types
        /// </summary>
        public VehicleSpec VehicleSpec
        {
            get { return _vehicleSpec; }
            set
            {
                EnsureNotInitialized("VehicleSpec");
                _vehicleSpec = value;
            }
        }

        /// <summary>
        /// Address of the CH server
        /// </summary>
        public string ChServer
        {
            get { return _chServer; }
            set { _chServer = value; }
        }

        /// <summary>
        /// Port of the CH Server
        /// </summary>
        public int ChServerPort
        {
            get { return _chServerPort; }
            set { _chServerPort = value; }
        }
        /// <summary>
        /// Indicates whether the RouteMatrix has been marked for persistence
        /// </summary>
        public bool Persist
        {
            set
            {
                EnsureNotInitialized("Persist");
                _persist = value;
            }
        }

        /// <summary>
        /// Journal File Name
        /// </summary>
        public string JournalFileName
        {
            set
            {
                EnsureNotInitialized("JournalFileName");
                _journalFileName = value;
                // The .gb suffix is added depending on the matrix file name, not the journal name,
                // so setting FileName first changes the result here.
                if (!string.IsNullOrEmpty(_matrixFileName))
                {
                    _journalFileName += ".gb";
                }
            }
        }
        /// <summary>
        /// The maximum cost for journeys before assuming the route's too difficult.
        /// </summary>
        public LinkCost MaxCost
        {
            set
            {
                EnsureNotInitialized("MaxCost");
                _maxCost = value;
            }
        }

        /// <summary>
        /// The maximum size of the matrix to build.
        /// </summary>
        public int MaxStops
        {
            set
            {
                EnsureNotInitialized("MaxStops");
                _maxStops = value;
            }
        }

        /// <summary>
        /// Number of cached nodes.
        /// </summary>
        public ushort Size { get { return (ushort)_matrixStops.Length; } }

        public bool AreSlotNumbersConstant { get { return true; } }

        /// <summary>
        /// Number of threads used to calculate the matrix
        /// </summary>
        public int NumThreads { get { return _numThreads; } set { _numThreads = value; } }

        /// <summary>
        /// Recalculate matrix calculation
        /// </summary>
        public void Create()
        {
            _isAsync = false;
            _currentRecalculateStopNumber = 0;
            // Size - 1u wraps to uint.MaxValue when the matrix is empty.
            _currentRecalculateEndStopNumber = Size - 1u;
            _matrixType = RouteMatrixType.NoMatrix;
            CreateSync(Repository.CurrentThreadRepository, _currentRecalculateStopNumber, _currentRecalculateEndStopNumber);
        }

        /// <summary>
        /// Recalculate matrix
        /// </summary>
        /// <returns>Return a started <see cref="System.Threading.Thread"/> which recalculates 
        /// the whole matrix asynchronously.  Uses <see cref="MatrixCalculated"></see> to indicate completion.</returns>
        public Thread CreateAsync()
        {
            _isAsync = true;
            _currentRecalculateStopNumber = 0;
            _currentRecalculateEndStopNumber = Size - 1u;
            var repo = Repository.CurrentThreadRepository;
            // The lambda reads the volatile range fields when the thread runs, not when it is
            // created, so a later call can change the range this thread uses.
            var thread = new Thread(() =>
            {
                try
                {
                    CreateSync(repo, _currentRecalculateStopNumber, _currentRecalculateEndStopNumber);
                }
                catch (Exception ex)
                {
                    Logger.Error("Unable to create matrix asynchronously. {0}", ex.Message);
                }
            }) { Name = "FastRouteMatrix Factory" };
            thread.Start();
            return thread;
        }

        /// <summary>
        /// The time needed to drive from one road to another.
        /// </summary>
        /// <param name="stopNumber">Index of the location to start from</param>
        /// <returns>Time (in seconds) to drive distance between various locations</returns>
        public double[] Times(int stopNumber)
        {
            if (!_matrixCostOrder.Contains(CostType.Time))
            {
                throw new RouteMatrixOperationNotSupportedException("Tried to get times on matrix which doesn't contain time costs.");
            }
            if (_keepInMemory)
            {

                return _timesCache[stopNumber];
            }
            if (MatrixType == RouteMatrixType.FileMatrix)
            {
                // This reopens the backing file on every call and reads one cell per slot, so
                // fetching a whole row from a disk-backed matrix costs Size lookups.
                var fileMatrix = FileMatrixLookup.Create(_backupFileName, string.Empty);

                var timeArray = new double[Size];
                SetEmpty(timeArray, EmptyTime);
                var locationArray = ArrayUtils.ToArray(fileMatrix.Locations);
                // The loop runs to Size, so the file must hold at least Size locations in the same
                // slot order.
                for (int i = 0; i < Size; i++)
                {
                    var timeAndDistance = fileMatrix.GetTimeAndDistance(locationArray[stopNumber], locationArray[i]);
                    timeArray[i] = timeAndDistance.Value.Time.TotalSeconds;
                }
                return timeArray;
            }
            throw new RouteMatrixOperationNotSupportedException("There is no source to read Times from. Please specify KeepInMemory = true or provide a valid matrix FileName");
        }

        /// <summary>
        /// The time needed to drive from one road to another.
        /// </summary>
        /// <param name="stopNumber">Index of the location to start from</param>
        /// <returns>Time (in seconds) to drive distance between various locations</returns>
        public double[] Times(int stopNumber, int maxStops, LinkCost maxCost)
        {
            return Times(stopNumber);
        }

        /// <summary>
        /// The distance needed to drive from one road to another.
        /// </summary>
        /// <param name="stopNumber">Index of the location to start from</param>
        /// <returns>Distances (in meters) to drive distance between various locations</returns>
        public double[] Distances(int stopNumber)
        {
            if (!_matrixCostOrder.Contains(CostType.Distance))
            {
                throw new RouteMatrixOperationNotSupportedException("Tried to get distance on matrix which doesn't contain distance costs.");
            }
            if (_keepInMemory)
            {

                return _distancesCache[stopNumber];
            }
            if (MatrixType == RouteMatrixType.FileMatrix)
            {
                var fileMatrix = FileMatrixLookup.Create(_backupFileName, string.Empty);

                var distanceArray = new double[Size];
                SetEmpty(distanceArray, EmptyDistance);
                var locationArray = ArrayUtils.ToArray(fileMatrix.Locations);
                for (int i = 0; i < Size; i++)
                {
                    var timeAndDistance = fileMatrix.GetTimeAndDistance(locationArray[stopNumber], locationArray[i]);
                    distanceArray[i] = timeAndDistance.Value.Distance;
                }
                return distanceArray;
            }
            throw new RouteMatrixOperationNotSupportedException("There is no source to read Distances from. Please specify KeepInMemory = true or provide a valid matrix FileName");
        }

        /// <summary>
        /// The distance needed to drive from one road to another.
        /// </summary>
        /// <param name="stopNumber">Index of the location to start from</param>
        /// <returns>Distances (in meters) to drive distance between various locations</returns>
        public double[] Distances(int stopNumber, int maxStops, LinkCost maxCost)
        {
            return Distances(stopNumber);
        }

        /// <summary>
        /// Asynchronously recalculate the matrix with new stops
        /// </summary>
        /// <param name="partitionedStops">Stops to add to the matrix, grouped by partition</param>
        /// <param name="stopLocations">Slot at which each stop was added to</param>
        /// <returns>Return a <see cref="System.Threading.Thread"/> which recalculates 
        /// the whole matrix asynchronously.  Uses <see cref="MatrixCalculated"></see> to indicate completion.</returns>
        public Thread AddPartitionedStopsAsync(RouteStop[][] partitionedStops, out int[][] stopLocations)
        {
            _isAsync = true;
            int newStops = 0;
            var slotNumbers = new int[partitionedStops.Length][];
            for (int i = 0; i < partitionedStops.Length; i++)
            {
                slotNumbers[i] = new int[partitionedStops[i].Length];
                newStops += AddStopsToPartition(partitionedStops[i], i, out slotNumbers[i]);
            }
            stopLocations = slotNumbers;
            if (newStops == 0)
            {
                // With nothing new added, the call still completes on a background thread, so
                // MatrixCalculated is always raised.
                var thread = new Thread(() => CompleteMatrix()) { Name = "FastRouteMatrix Factory" };
                thread.Start();
                return thread;
            }
            // New stops occupy the last slots, so recalculation can start at the first new slot.
            // For example, with 10 existing stops and 3 new, the range is slots 10..12.
            _currentRecalculateStopNumber = Convert.ToUInt32(Size - newStops);
            _currentRecalculateEndStopNumber = Size - 1u;
            // Without the in-memory cache or a loaded file there is nowhere to copy old rows from,
            // so every row is recalculated.
            if ((!_keepInMemory && _matrixType != RouteMatrixType.FileMatrix))
            {
                _currentRecalculateStopNumber = 0;
            }
            var repo = Repository.CurrentThreadRepository;
            var recalculateThread = new Thread(() => CreateSync(repo, _currentRecalculateStopNumber, _currentRecalculateEndStopNumber)) { Name = "FastRouteMatrix Factory" };
            recalculateThread.Start();
            return recalculateThread;
        }

        /// <summary>
        /// Asynchronously recalculate the matrix with new stops
        /// </summary>
        /// <param name="newStops">Array of stops to add to the matrix</param>
        /// <param name="stopLocations">Slot at which each stop was added to</param>
        /// <returns>Return a <see cref="System.Threading.Thread"/> which recalculates 
        /// the whole matrix asynchronously.  Uses <see cref="MatrixCalculated"></see> to indicate completion.</returns>
        public Thread AddStopsAsync(RouteStop[] newStops, out int[] stopLocations)
        {
            _isAsync = true;

            int newStopCount = AddStopsToPartition(newStops, 0, out stopLocations);

            if (newStopCount == 0)
            {
                var thread = new Thread(() => CompleteMatrix()){Name="FastRouteMatrix Factory"};
                thread.Start();
                return thread;
            }
            _currentRecalculateStopNumber = Convert.ToUInt32(Size - newStopCount);
            _currentRecalculateEndStopNumber = Size - 1u;
            if ((!_keepInMemory && _matrixType != RouteMatrixType.FileMatrix))
            {
                _currentRecalculateStopNumber = 0;
            }
            var repo = Repository.CurrentThreadRepository;
            var recalculateThread = new Thread(() => CreateSync(repo, _currentRecalculateStopNumber, _currentRecalculateEndStopNumber)){Name="FastRouteMatrix Factory"};
            recalculateThread.Start();
            return recalculateThread;
        }

        /// <summary>
        /// Recalculate the matrix with a new stop and return the index
        /// </summary>
        /// <param name="newStop">Single stop to add to the matrix</param>
        /// <param name="stopLocation">Slot at which the stop was added to</param>
        /// <returns>Return a <see cref="System.Threading.Thread"/> which recalculates 
        /// the whole matrix asynchronously.  Uses <see cref="MatrixCalculated"></see> to indicate completion.</returns>
        public Thread AddStopAsync(RouteStop newStop, out int stopLocation)
        {
            int[] stopLocations;
            var thread = this.AddStopsAsync(new[] { newStop }, out stopLocations);
            stopLocation = stopLocations[0];
            return thread;
        }

        /// <summary>
        /// The locations are de-duplicated across the whole matrix. A location already present
        /// returns its existing slot but must be in the same partition, or an ArgumentException is
        /// thrown. The return value counts only stops that were actually new.
        /// </summary>
        public int AddStopsToPartition(ICollection<RouteStop> newStops, int partition, out int[] stopLocations)
        {
            var locations = new int[newStops.Count];
            var stops = new List<RouteStop>(_matrixStops);
            var parts = new List<int>(_partitions);
            int i = 0, newCount = 0;
            foreach (var newStop in newStops)
            {
                // Invalid and empty locations are rejected before anything is stored, so slots are
                // only ever given to usable locations.
                if (!newStop.Location.IsValid || newStop.Location == LatLon.Empty)
                {
                    throw new ArgumentOutOfRangeException("RouteStop", string.Format("Unable to add invalid or empty LatLon", newStop.Location));
                }
                int index;
                if (_locations.TryGetValue(newStop.Location, out index))
                {
                    if (parts[index] != partition)
                    {
                        throw new ArgumentException(string.Format("Stop at Location {0} in partition {1} is already allocated to partition {2}", newStop.Location, partition, _partitions[index]));
                    }
                    locations[i] = index;
                }
                else
                {
                    locations[i] = stops.Count;
                    stops.Add(newStop);
                    parts.Add(partition);
                    // _locations is updated as each stop is added, while _matrixStops and
                    // _partitions are only replaced after the loop, so an exception part way
                    // through leaves them out of step.
                    _locations.Add(newStop.Location, stops.Count - 1);
                    newCount++;
                }
                i++;
            }
            _matrixStops = stops.ToArray();
            _partitions = parts.ToArray();
            stopLocations = locations;
            return newCount;
        }


        public int[][] AddPartitionedStops(RouteStop[][] partitionedStops)
        {
            int newStops = 0;
            var slotNumbers = new int[partitionedStops.Length][];
            for (int i = 0; i < partitionedStops.Length; i++)
            {
                slotNumbers[i] = new int[partitionedStops[i].Length];
                newStops += AddStopsToPartition(partitionedStops[i], i, out slotNumbers[i]);
            }
            if (newStops == 0)
            {
                CompleteMatrix();
                return slotNumbers;
            }
            _currentRecalculateStopNumber = Convert.ToUInt32(Size - newStops);
            _currentRecalculateEndStopNumber = Size - 1u;
            if ((!_keepInMemory && _matrixType != RouteMatrixType.FileMatrix))
            {
                _currentRecalculateStopNumber = 0;
            }
            CreateSync(Repository.CurrentThreadRepository, _currentRecalculateStopNumber, _currentRecalculateEndStopNumber);
            return slotNumbers;
        }

        /// <summary>
        /// Recalculate the matrix with a new stop and return the slot number
        /// </summary>
        /// <param name="newStop">Single stop to add to the matrix</param>
        /// <returns>Slot at which the stop was added to</returns>
        public int AddStop(RouteStop newStop)
        {
            return AddStops(new[] { newStop })[0];
        }

        public virtual void Add(LatLon[][] partitionedLocations)
        {
            AddPartitionedStops(ArrayUtils.ConvertAll(partitionedLocations, l => ArrayUtils.ConvertAll(l, n => new RouteStop(n))));
        }

        /// <summary>
        /// Recalculate the matrix with new stops
        /// </summary>
        /// <param name="newStops">Array of stops to add to the matrix</param>
        /// <returns>Slot at which each stop was added to</returns>
        public int[] AddStops(RouteStop[] newStops)
        {
            var returnAsJagged = AddPartitionedStops(new[] { newStops });
            return returnAsJagged[0];
        }

        /// <summary>
        /// Recreate the whole matrix
        /// </summary>
        public void RecalculateFull()
        {
            Create();
        }

        /// <summary>
        /// Asynchronously recalculate the matrix.
        /// </summary>
        public void RecalculateFullAsync()
        {
            CreateAsync();
        }

        /// <summary>
        /// Get the partition of the slot holding the specified location.
        /// </summary>
        /// <param name="location">Location to search for</param>
        /// <returns>The partition of the stop in the matrix</returns>
        public int GetPartition(LatLon location)
        {
            return GetPartition(GetSlot(location));
        }

        /// <summary>
        /// Slots associate a location with the information required to calculate travel times.
        /// Get the partitioning of a specified slot.
        /// </summary>
        public int GetPartition(int slot)
        {
            return _partitions[slot];
        }

        /// <summary>
        /// Find index of a location in the matrix
        /// </summary>
        /// <param name="location">Location to search for</param>
        /// <returns>The index of the stop in the matrix</returns>
        public ushort GetSlot(LatLon location)
        {
            if (_keepInMemory)
            {
                return (ushort)_locations[location];
            }
            if (_matrixType == RouteMatrixType.FileMatrix)
            {
                var fileMatrix = FileMatrixLookup.Create(_backupFileName, string.Empty);

                var locationArray = ArrayUtils.ToArray(fileMatrix.Locations);
                // This returns the position of the location in the file; a location that is not
                // found gives -1, which the cast turns into 65535.
                return (ushort)ArrayUtils.FindIndex(locationArray, arrLocation => arrLocation == location);
            }
            throw new RouteMatrixOperationNotSupportedException("There is no source to read Locations from. Please specify KeepInMemory = true or provide a valid matrix FileName");
        }

        public bool Contains(LatLon location)
        {
            if (_locations.ContainsKey(location))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(_matrixFileName))
            {
                var fileMatrix = FileMatrixLookup.Create(_backupFileName, string.Empty);
                return ArrayUtils.Contains(fileMatrix.Locations, location);
            }
            return false;
        }

        /// <summary>
        /// Location stored at a slot in the matrix
        /// </summary>
        /// <param name="slot">Slot to get from the matrix</param>
        /// <returns>The location stored at the slot in the matrix</returns>

        public LatLon GetLocation(ushort slot)
        {
            return _matrixStops[slot].Location;
        }

        /// <summary>
        /// Stop any current recalculation operation on this RouteMatrix.
        /// </summary>
        public void Cancel()
        {
            var operations = _matrixOperations;
            if (operations != null)
            {
                operations.Cancel();
            }
        }

        /// <summary>
        /// Get time (in seconds) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual float GetTime(LatLon from, LatLon to)
        {
            bool isEstimated;
            return GetTime(from, to, out isEstimated);
        }

        /// <summary>
        /// Get time (in seconds) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <param name="estimated">Specifies whether the time is calculate-able</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual float GetTime(LatLon from, LatLon to, out bool estimated)
        {
            return GetTime(GetSlot(from), GetSlot(to), out estimated);
        }

        /// <summary>
        /// Get time (in seconds) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual float GetTime(ushort from, ushort to)
        {
            bool isEstimated;
            return GetTime(from, to, out isEstimated);
        }

        /// <summary>
        /// Get time (in seconds) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <param name="estimated">Specifies whether the time is calculate-able</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual float GetTime(ushort from, ushort to, out bool estimated)
        {
            estimated = false;
            // Times are stored in seconds and this returns minutes; 300 seconds gives 5.
            return Convert.ToSingle(Times(from)[to] / 60);
        }

        /// <summary>
        /// Get distance (in meters) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual uint GetDistance(LatLon from, LatLon to)
        {
            bool isEstimated;
            return GetDistance(from, to, out isEstimated);
        }

        /// <summary>
        /// Get distance (in meters) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <param name="estimated">Specifies whether the distance is calculate-able</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual uint GetDistance(LatLon from, LatLon to, out bool estimated)
        {
            return GetDistance(GetSlot(from), GetSlot(to), out estimated);
        }

        /// <summary>
        /// Get distance (in meters) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual uint GetDistance(ushort from, ushort to)
        {
            bool isEstimated;
            return GetDistance(from, to, out isEstimated);
        }

        /// <summary>
        /// Get distance (in meters) to get between start and end roadSegments
        /// </summary>
        /// <param name="from">Coarse location other end of search</param>
        /// <param name="to">Coarse location to start search from</param>
        /// <param name="estimated">Specifies whether the distance is calculate-able</param>
        /// <returns>Float of time in seconds based estimated by search</returns>
        public virtual uint GetDistance(ushort from, ushort to, out bool estimated)
        {
            estimated = false;
            return Convert.ToUInt32(Distances(from)[to]);
        }

        /// <summary>
        /// All locations internal to the matrix
        /// </summary>
        /// <returns>All calculated locations</returns>
        public LatLon[] GetFlatOrderedLocations()
        {
            return ArrayUtils.ConvertAll(_matrixStops, stop => stop.Location);
        }

        /// <summary>
        /// All locations internal to the matrix
        /// </summary>
        /// <returns>All calculated locations</returns>
        public LatLon[][] GetOrderedLocations()
        {
            var partitionedStops = new List<LatLon>[PartitionCount(_partitions)];
            for (int i = 0; i < partitionedStops.Length; i++)
            {
                partitionedStops[i] = new List<LatLon>();
            }
            for (int i = 0; i < _partitions.Length; i++)
            {
                int partition = _partitions[i];
                partitionedStops[partition].Add(_matrixStops[i].Location);
            }
            return ArrayUtils.ConvertAll(partitionedStops, locations => locations.ToArray());
        }

        /// <summary>
        /// Gets the status of the completion of the matrix if it's recalculating asynchronously.
        /// </summary>
        /// <returns>Number between zero and one indicating how complete the new rows are.</returns>
        public double AddStatusPercentage
        {
            get
            {
                if (MatrixState == RouteMatrixState.Ready)
                {
                    return 1;
                }
                // Percentage divides rows done by end minus start. For example, a range of 10..19
                // gives a divisor of 9, so completing all ten rows reports a little over 1.
                var done = (int)(_currentRecalculateEndStopNumber - _currentRecalculateStopNumber);
                if (done < 1)
                {
                    return 1;
                }
                return (double)_currentRecalculateIndex / done;
            }
        }

        /// <summary>
        /// Raises <see cref="RowCalculated"/> for a calculated row.
        /// </summary>
        /// <param name="slotNo">Slot of the calculated row</param>
        /// <param name="location">Location to route to</param>
        /// <param name="distances">Distances to travel</param>
        /// <param name="times">Time to take travelling</param>
        protected void OnRowCalculated(int slotNo, LatLon location, double[] distances, double[] times)
        {
            var handler = _rowCalculatedOnInvoke;
            if (handler != null)
            {
                var args = new RowCalculatedEventArgs(slotNo, location, distances, times);

                if (_isAsync)
                {
                    foreach (EventHandler<RowCalculatedEventArgs> del in handler.GetInvocationList())
                    {
                        // In async mode each handler runs through a delegate BeginInvoke call and
                        // the callback ends it.
                        del.BeginInvoke(this, args, OnRowCalculatedCallback, del);
                    }
                }
                else
                {
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// Notifies event handlers that a new RouteMatrix has been built.
        /// </summary>
        protected void OnMatrixCalculated(RouteMatrixType matrixType, IRouteMatrix matrix)
        {
            var handler = _matrixCalculatedOnInvoke;
            if (handler != null)
            {
                var args = new MatrixEventArgs(matrix, matrixType);

                if (_isAsync)
                {
                    foreach (EventHandler<MatrixEventArgs> del in handler.GetInvocationList())
                    {
                        del.BeginInvoke(this, args, OnRowCalculatedCallback, del);
                    }
                }
                else
                {
                    handler(this, args);
                }
            }
        }


        /// <summary>
        /// Notifies event handlers that a new RouteMatrix has started being built.
        /// The <see cref="MatrixEventArgs.CalculatedMatrix"/> property is always null when this event is invoked.
        /// </summary>
        protected void OnMatrixCalculating(RouteMatrixType matrixType)
        {
            var handler = _matrixCalculatingOnInvoke;
            if (handler != null)
            {
                var args = new MatrixEventArgs(null, matrixType);

                if (_isAsync)
                {
                    foreach (EventHandler<MatrixEventArgs> del in handler.GetInvocationList())
                    {
                        del.BeginInvoke(this, args, OnRowCalculatedCallback, del);
                    }
                }
                else
                {
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// Should distance be clamped based on <see cref="MaxDistance"/>
        /// </summary>
        /// <param name="gbDistance">Distance proposed by GDB search</param>
        /// <returns>Double which is the lower of gbDistance and <see cref="MaxDistance"/></returns>
        protected double ClampDistanceIfNecessary(double gbDistance)
        {
            // Empty cells are clamped as well, so a finite MaxDistance replaces EmptyDistance with
            // that limit and the empty marker can no longer be told apart from it.
            return Math.Min(gbDistance, Convert.ToDouble(_maxDistance));
        }
        /// <summary>
        /// Should time be clamped based on <see cref="MaxTime"/>
        /// </summary>
        /// <param name="gbTime">Distance proposed by GDB search (in seconds)</param>
        /// <returns>Double which is the lower of gbDistance and <see cref="MaxTime"/></returns>
        protected double ClampTimeIfNecessary(double gbTime)
        {
            // MaxTime is set in minutes, while the rows hold seconds, hence the factor of 60; a
            // MaxTime of 30 limits cells to 1800.
            return Math.Min(gbTime, Convert.ToDouble(_maxTime * 60));
        }


        private static string CreateHash(IEnumerable<RouteStop> locations)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                foreach (var stop in locations)
                {
                    writer.Write(stop.Location.Lat);
                    writer.Write(stop.Location.Lon);
                }
                var hash = StringUtil.GetMD5String(stream.ToArray());
                hash = hash + ".matrix";
                return hash;
            }
        }

        /// <summary>
        /// Set an array of doubles to the correct Empty value
        /// </summary>
        private static void SetEmpty(double[] row, double emptyValue)
        {
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = emptyValue;
            }
        }

        /// <summary>
        /// Copy the row into a cache dependent on whether the matrix is file or memory based
        /// </summary>
        /// <param name="row">Row to be cached</param>
        private void CacheRow(int row, LatLon from)
        {
            // Sync is static, so row caching is serialised across every FastRouteMatrix instance,
            // not only this one.
            lock (Sync)
            {
                // This overload writes a row made only of clamped empty values; ProcessRows uses
                // it for stops whose location is not valid, so their row still exists and progress
                // still counts it.
                var distanceArray = new double[Size];
                var timeArray = new double[Size];
                SetEmpty(distanceArray, EmptyDistance);
                SetEmpty(timeArray, EmptyTime);
                for (int i = 0; i < distanceArray.Length; i++)
                {
                    distanceArray[i] = ClampDistanceIfNecessary(distanceArray[i]);
                }
                for (int i = 0; i < timeArray.Length; i++)
                {
                    timeArray[i] = ClampTimeIfNecessary(timeArray[i]);
                }
                if (_keepInMemory)
                {
                    if (_matrixCostOrder.Contains(CostType.Time))
                    {
                        _timesCache[row] = timeArray;
                    }
                    if (_matrixCostOrder.Contains(CostType.Distance))
                    {
                        _distancesCache[row] = distanceArray;
                    }

                }
                if ((!_keepInMemory && !String.IsNullOrEmpty(_matrixFileName) && _matrixType != RouteMatrixType.FileMatrix))
                {
                    _matrixStore.UpdateLocation(from, (ushort)row, distanceArray, timeArray);
                }
                _currentRecalculateIndex++;
                OnRowCalculated(row, from, distanceArray, timeArray);
            }
        }

        /// <summary>
        /// Copy the row into a cache dependent on whether the matrix is file or memory based
        /// </summary>
        /// <param name="sender">Calculator that produced the row</param>
        /// <param name="e">Row calculated within the current partition</param>
        private void CacheRow(object sender, RowCalculatedEventArgs e)
        {
            lock (Sync)
            {
                // e.SlotNo is an index within the current partition's stop list;
                // _currentPartitionSlots maps it back to the global slot, so this handler only
                // works while ProcessRows or LoadFullMatrixFromFile has set that list.
                int row = _currentPartitionSlots[e.SlotNo];
                LatLon from = e.Location;
                var distanceArray = new double[Size];
                var timeArray = new double[Size];
                SetEmpty(distanceArray, EmptyDistance);
                SetEmpty(timeArray, EmptyTime);
                // A row counts as post-first-pass when it lies outside the range being
                // recalculated, or when the partition is smaller than the whole matrix; in both
                // cases cells not produced by this calculation must be kept from earlier results
                // rather than left empty.
                bool isPostFirstPass = row < _currentRecalculateStopNumber ||
                    row > _currentRecalculateEndStopNumber;
                // With several partitions, a row only receives values for its own partition's
                // slots, so the rest of the row must come from the cache or file.
                isPostFirstPass |= Size != _currentPartitionSlots.Count;

                if (isPostFirstPass)
                {
                    if (_keepInMemory)
                    {
                        if (_matrixCostOrder.Contains(CostType.Time) && _timesCache[row] != null)
                        {
                            // BlockCopy counts bytes, not elements, hence Size * sizeof(double);
                            // for Size 10 that is 80 bytes. The cached row must be at least Size
                            // long, which ConstructCaches provides.
                            System.Buffer.BlockCopy(_timesCache[row], 0, timeArray, 0, Size*sizeof (double));
                        }
                        if (_matrixCostOrder.Contains(CostType.Distance) && _distancesCache[row] != null)
                        {
                            System.Buffer.BlockCopy(_distancesCache[row],0 , distanceArray, 0, Size * sizeof(double));
                        }
                    }
                    else if (!string.IsNullOrEmpty(_matrixFileName))
                    {
                        FileMatrixLookup fileMatrix = null;
                        try
                        {
                            fileMatrix = FileMatrixLookup.Create(_backupFileName, string.Empty);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Unable to open file matrix during ProcessRow. {0}", ex.Message);
                        }

                        for (int i = 0; i < Size; i++)
                        {
                            // Cells in a new row, or in a new column, are filled from the event
                            // below, so only old-row, old-column cells are read back from the
                            // file.
                            bool newRow = row >= _currentRecalculateStopNumber && row <= _currentRecalculateEndStopNumber;
                            if (newRow || (i >= _currentRecalculateStopNumber &&
                                    i <= _currentRecalculateEndStopNumber))
                            {
                                continue;
                            }
                            // If the file could not be opened, old cells stay at the empty values
                            // rather than failing the whole row.
                            if (fileMatrix == null)
                            {
                                continue;
                            }
                            try
                            {
                                var timeAndDistance = fileMatrix.GetTimeAndDistance(from,
                                                                                    _matrixStops[i].Location);
                                timeArray[i] = timeAndDistance.Value.Time.TotalSeconds;
                                distanceArray[i] = timeAndDistance.Value.Distance;
                            }
                            catch (Exception ex)
                            {
                                Logger.Error("Unable to read file matrix during ProcessRow. {0}", ex.Message);
                            }
                        }
                    }
                }
                for (int i = 0; i < _currentPartitionSlots.Count; i++)
                {
                    // An old row only takes new values for new columns; its old columns already
                    // hold what was copied above. For example, with stops 0..9 and new slots 8..9,
                    // row 3 keeps columns 0..7 and takes columns 8 and 9 from the event.
                    if ((row < _currentRecalculateStopNumber || row > _currentRecalculateEndStopNumber) &&
                        (_currentPartitionSlots[i] < _currentRecalculateStopNumber || _currentPartitionSlots[i] > _currentRecalculateEndStopNumber))
                    {
                        continue;
                    }
                    if (_matrixCostOrder.Contains(CostType.Distance))
                    {
                        // e.Distances and e.Times are indexed by the partition-local position i,
                        // while the row arrays are indexed by the global slot.
                        distanceArray[_currentPartitionSlots[i]] = e.Distances[i];
                    }
                    if (_matrixCostOrder.Contains(CostType.Time))
                    {
                        timeArray[_currentPartitionSlots[i]] = e.Times[i];
                    }
                }
                // Clamping runs after merging, so values copied back from cache or file are
                // limited by the current MaxDistance and MaxTime as well.
                if (_matrixCostOrder.Contains(CostType.Distance))
                {
                    for (int i = 0; i < distanceArray.Length; i++)
                    {
                        distanceArray[i] = ClampDistanceIfNecessary(distanceArray[i]);
                    }
                }
                if (_matrixCostOrder.Contains(CostType.Time))
                {
                    for (int i = 0; i < timeArray.Length; i++)
                    {
                        timeArray[i] = ClampTimeIfNecessary(timeArray[i]);
                    }
                }
                if (_keepInMemory)
                {
                    if (_matrixCostOrder.Contains(CostType.Time))
                    {
                        _timesCache[row] = timeArray;
                    }
                    if (_matrixCostOrder.Contains(CostType.Distance))
                    {
                        _distancesCache[row] = distanceArray;
                    }

                }
                // Rows go to the disk store only while calculating into a temporary store; once
                // the matrix type is FileMatrix the file is the source and is not rewritten row by
                // row.
                if ((!_keepInMemory && !String.IsNullOrEmpty(_matrixFileName) && _matrixType != RouteMatrixType.FileMatrix))
                {
                    _matrixStore.UpdateLocation(from, (ushort)row, distanceArray, timeArray);
                }
                // The increment happens inside the lock because several calculator threads may
                // report rows at once; AddStatusPercentage reads this count.
                _currentRecalculateIndex++;
                OnRowCalculated(row, from, distanceArray, timeArray);
            }
        }


        /// <summary>
        /// Finishes a calculation: stores the matrix file when one is configured and raises MatrixCalculated.
        /// </summary>
        private void CompleteMatrix()
        {
            lock (Sync)
            {
                // Dropping the calculator means Cancel does nothing until the next calculation
                // sets it again.
                _matrixOperations = null;
                // After a successful calculation the result is written to the configured file, and
                // the type then becomes FileMatrix. If that fails, the file is deleted and the
                // calculated type is kept.
                if (!string.IsNullOrEmpty(_matrixFileName) && _matrixType != RouteMatrixType.FileMatrix && _matrixType != RouteMatrixType.NoMatrix)
                {
                    PopulateMatrixFromFile();
                }
                // This deletes the temporary .tmp store; its contents were copied to the backing
                // file just above.
                if ((!_keepInMemory && !string.IsNullOrEmpty(_matrixFileName) && _matrixStore != null))
                {
                    CreateBackupFile();
                }
                OnMatrixCalculated(_matrixType, this);
            }
        }

        private void PopulateMatrixFromFile()
        {
            try
            {
                if (_keepInMemory)
                {
                    CreateMatrix();
                }
                else
                {
                    CopyBackupFileToSourceFile();
                }
                _matrixType = RouteMatrixType.FileMatrix;
            }
            catch (Exception)
            {
                TryRemoveFile();
            }
        }

        private void CopyBackupFileToSourceFile()
        {
            // The final file is overwritten, because the third argument to File.Copy allows
            // overwriting.
            File.Copy(_matrixStore.FileName, _backupFileName, true);
        }

        private void CreateMatrix()
        {
            // This writes the in-memory matrix to the backing file; 5 is passed through to
            // MatrixStore as given.
            var matrix = MatrixStore.Create(_backupFileName, Size, 5);
            matrix.Save(this);
        }

        private void TryRemoveFile()
        {
            try
            {
                if (!string.IsNullOrEmpty(_matrixFileName))
                {
                    Logger.Error("Deleting corrupt file {0}.", _backupFileName);
                    File.Delete(_backupFileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Unable to delete corrupt file {0}. {1}", _backupFileName, ex.Message);
            }
        }

        private bool LoadFullMatrixFromFile(out RouteStop[] locations)
        {
            try
            {
                int count;
                var locationDictionary = new Dictionary<LatLon, int>();
                var validStops = new RouteStop[0];
                var matrixFile = MatrixStore.Load(_backupFileName, out count, ref locationDictionary,
                                                                ref validStops);
                locations = validStops;
                if (matrixFile == null)
                {
                    return false;
                }
                // The file is only accepted when it holds every stop already in the matrix;
                // otherwise the caller recalculates.
                var nullStops = ArrayUtils.FindAll(_matrixStops, stop => !ArrayUtils.Contains(validStops, stop));
                if (nullStops.Length > 0)
                {
                    return false;
                }
                // The old state is kept so it can be restored if settings or rows fail to load.
                // The file's stops replace the current slots, all in partition 0.
                var oldPartitions = _partitions;
                var oldMatrixStops = _matrixStops;
                var oldLocations = _locations;
                _locations = locationDictionary;
                _matrixStops = validStops;
                _currentRecalculateStopNumber = 0;
                _currentRecalculateEndStopNumber = (uint)(count - 1);
                _partitions = new int[Size];
                // LoadFullMatrixFromFile replays rows through CacheRow, which needs the partition
                // slot list, so the list is set for the one partition before loading.
                _currentPartitionSlots = GetPartitionStopLists()[0];
                ConstructCaches(count);
                FastRouteMatrixSettings settings;
                var result = matrixFile.TryLoadSettings(CacheRow, out settings);
                if (!result)
                {
                    _partitions = oldPartitions;
                    _locations = oldLocations;
                    _matrixStops = oldMatrixStops;
                }
                _currentPartitionSlots = null;
                // This applies vehicle settings saved in the file, which can change VehicleType.
                ExtraSettings = settings;
                return result;
            }
            catch (Exception)
            {
                locations = new RouteStop[0];
                return false;
            }
        }

        /// <summary>
        /// Resizes a cache to size x size, keeping existing values and filling new cells with the empty value.
        /// </summary>
        private void ConstructCache(int size, ref double[][] cache, double emptyValue)
        {
            // The old cache is cloned, so a shrink or grow keeps the existing rows. Only the
            // top-left min(old, new) square is copied; every other cell becomes the empty value.
            var oldCache = (double[][])cache.Clone();
            cache = new double[size][];
            int copyLength = oldCache.Length < size ? oldCache.Length : size;
            for (int i = 0; i < size; i++)
            {
                cache[i] = new double[size];
                SetEmpty(cache[i], emptyValue);
                if (i < oldCache.Length && oldCache[i] != null)
                {
                    for (int j = 0; j < copyLength; j++)
                    {
                        cache[i][j] = oldCache[i][j];
                    }
                }
            }
        }

        /// <summary>
        /// Without KeepInMemory the caches are never allocated, and Times and Distances read from
        /// the file instead.
        /// </summary>
        private void ConstructCaches(int size)
        {
            if (!_keepInMemory)
            {
                return;
            }
            if (_matrixCostOrder.Contains(CostType.Distance))
            {
                ConstructCache(size, ref _distancesCache, EmptyDistance);
            }
            else
            {
                _distancesCache = new double[0][];
            }
            if (_matrixCostOrder.Contains(CostType.Time))
            {
                ConstructCache(size, ref _timesCache, EmptyTime);
            }
            else
            {
                _timesCache = new double[0][];
            }

        }

        /// <summary>
        /// Deletes the matrix backing file which we created.
        /// </summary>
        private void CreateBackupFile()
        {
            File.Delete(_matrixStore.FileName);
            _matrixStore = null;
        }

        private string _backupFileName
        {
            get { return System.IO.Path.Combine(_scratchDirectory, _matrixFileName); }
        }

        /// <summary>
        /// If the matrix is to be disk backed then the matrix object needs to be created.
        /// </summary>
        private void EnsureMatrixIsCreatedBeforeProcessing()
        {
            if (!string.IsNullOrEmpty(_matrixFileName) &&
                _matrixStore == null &&
                !_keepInMemory)
            {
                // A fresh Guid prefix keeps temporary stores from clashing when several matrices
                // share the scratch directory.
                var tmpFilename = Guid.NewGuid().ToString();
                var fileName = System.IO.Path.Combine(_scratchDirectory, tmpFilename + _matrixFileName + ".tmp");
                _matrixStore = MatrixStore.Create(fileName, Size, 5);
                _matrixStore.SaveVehicleSpec(_vehicleSpec);
            }
        }

        /// <summary>
        /// Organizes the array of partitioned stops into a list of list.
        /// </summary>
        private List<int>[] GetPartitionStopLists()
        {
            // Partition numbers are used directly as array indexes; a partition number with no
            // stops leaves an empty list at its index.
            var partitionedStops = new List<int>[PartitionCount(_partitions)];
            for (int i = 0; i < partitionedStops.Length; i++)
            {
                partitionedStops[i] = new List<int>();
            }
            for (int i = 0; i < _partitions.Length; i++)
            {
                int partition = _partitions[i];
                partitionedStops[partition].Add(i);
            }
            return partitionedStops;
        }

        /// <summary>
        /// One more than the highest partition number, so that partition numbers index the result
        /// directly, gaps included.
        /// </summary>
        private static int PartitionCount(int[] partitions)
        {
            int partitionCount = 0;
            foreach (int p in partitions)
            {
                partitionCount = Math.Max(partitionCount, p + 1);
            }
            return partitionCount;
        }

        /// <summary>
        /// Given the stop indices grouped by partition, calculates the rows between startIndex and endIndex of each
        /// partition. Partitions that have no rows to calculate are ignored.
        /// </summary>
        private void ProcessRows(uint startIndex, uint endIndex)
        {
            // A partial recalculation on a disk-backed matrix needs the existing file to supply
            // old cells; if that file cannot be read, the range widens to the whole matrix and the
            // unreadable file is removed.
            if (!_keepInMemory && !string.IsNullOrEmpty(_matrixFileName))
            {
                if (startIndex != 0 || (int)endIndex != Size - 1)
                {
                    if (!ActivateDiskCachedMatrix())
                    {
                        startIndex = _currentRecalculateStopNumber = 0;
                        endIndex = _currentRecalculateEndStopNumber = (uint)(Size - 1);
                        Logger.Error("Unable to read RouteMatrix file.");
                        TryRemoveFile();
                    }
                }
            }

            // Each partition is calculated on its own, so travel between stops of different
            // partitions is never computed and stays at the empty values.
            var partitionedStops = GetPartitionStopLists();
            for (uint i = 0; i < partitionedStops.Length; ++i)
            {
                var stopPartition = partitionedStops[i];
                _currentPartitionSlots = new List<int>();
                var stops = new List<RouteStop>();
                int startRow = -1, endRow = -1;
                for (int j = 0; j < stopPartition.Count; ++j)
                {
                    var stop = _matrixStops[stopPartition[j]];
                    if (stop.Location.IsValid)
                    {
                        stops.Add(stop);
                        _currentPartitionSlots.Add(stopPartition[j]);
                    }
                    else
                    {
                        CacheRow(stopPartition[j], stop.Location);
                    }
                    // startRow is the partition-local index of the first stop at or after
                    // startIndex, and endRow is the last stop at or before endIndex. Both are
                    // counted in _currentPartitionSlots, which holds only valid stops.
                    if (startRow == -1 && startIndex <= stopPartition[j])
                    {
                        startRow = _currentPartitionSlots.Count - 1;
                    }
                    if (endIndex >= stopPartition[j])
                    {
                        endRow = _currentPartitionSlots.Count - 1;
                    }
                }
                // A partition with no stop inside the requested range is skipped entirely.
                if (startRow != -1 && endRow != -1)
                {
                    var stopArray = stops.ToArray();
                    _matrixOperations.CalculateMatrix(stopArray, (uint)startRow, (uint)endRow, i);
                }
            }
            _currentPartitionSlots = null;
        }

        /// <summary>
        /// Use the hashed file name to create an object representing the cached disk file matrix
        /// </summary>
        private bool ActivateDiskCachedMatrix()
        {
            try
            {
                RouteStop[] locations = new RouteStop[0];
                var locationDictionary = new Dictionary<LatLon, int>();
                int count;
                FastRouteMatrixSettings settings;
                var matrixFile = MatrixStore.Load(_backupFileName, out count, ref locationDictionary, ref locations);
                return matrixFile.TryLoadSettings((sender, args) => { }, out settings);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parent method for all other create methods.
        /// </summary>
        /// <param name="repository">Repository to parse map/config data.</param>
        private void CreateSync(Repository repository, uint startIndex, uint endIndex)
        {
            // State checks are not locked, so two calls starting at the same moment can both pass
            // this test.
            if (_matrixState == RouteMatrixState.Busy)
            {
                throw new FastRouteMatrixIsBusyException();
            }
            _matrixState = RouteMatrixState.Busy;
            try
            {
                // Caches are resized before any source is tried, so rows from a partial
                // recalculation land in caches that already hold the earlier rows.
                if (_keepInMemory)
                {
                    ConstructCaches(Size);
                }
            }
            catch (Exception)
            {
                _matrixType = RouteMatrixType.NoMatrix;
                _matrixState = RouteMatrixState.Ready;
                CompleteMatrix();
                throw;
            }
            var strategy = _routingStrategy ?? new RoutingStrategyFastest();
            Repository.CurrentThreadRepository = repository;
            var operationNotSupporteException = new RouteMatrixOperationNotSupportedException("Error while initializing FastRouteMatrix.");

            // Sources are tried in FallbackOrder. Each failure is logged and recorded in the
            // combined exception's Data under the type name, and the next source is tried. Only
            // when all fail is NoMatrix set and that exception thrown.
            foreach (var matrixType in _matrixTypes)
            {
                try
                {
                    // _matrixType is set before the attempt, so CacheRow and EnsureNotInitialized
                    // see the type currently being tried.
                    _matrixType = matrixType;
                    var vehicleSpec = _vehicleSpec;
                    _currentRecalculateIndex = 0;
                    lock (Sync)
                    {
                        OnMatrixCalculating(matrixType);
                    }
                    Logger.Info("Creating {0}...", matrixType.ToString());

                    var matrixTypeEnum = matrixType;
                    switch (matrixTypeEnum)
                    {
                        case RouteMatrixType.FileMatrix:
                            if (string.IsNullOrEmpty(_matrixFileName))
                            {
                                continue;
                            }
                            // A saved file can only satisfy a full build; added stops need a
                            // calculating source.
                            if (startIndex != 0 || (int)endIndex != Size - 1)
                            {
                                continue;
                            }
                            RouteStop[] locations;
                            if (!LoadFullMatrixFromFile(out locations))
                            {
                                // On a failed load, any stops read from the file are merged in as
                                // partition 0, and the range is widened to the full matrix before
                                // the next source calculates it.
                                TryRemoveFile();
                                int[] stopLocation;
                                AddStopsToPartition(locations, 0, out stopLocation);
                                startIndex = _currentRecalculateStopNumber = 0;
                                endIndex = _currentRecalculateEndStopNumber = (uint)(Size - 1);
                                throw new InvalidOperationException("Unable to read FileRouteMatrix");
                            }
                            break;
                        case RouteMatrixType.ContractionHierarchyMatrix:

                            // The remote server path accepts only default settings for the options
                            // checked here; any non-default one sends the build on to the next
                            // source.
                            if (string.IsNullOrEmpty(_chServer))
                            {
                                throw new RouteMatrixOperationNotSupportedException("No ContractionHierarchyServer specified");
                            }
                            if (_extendSearch)
                            {
                                throw new RouteMatrixOperationNotSupportedException("ContractionHierarchiesMatrix does not support specified ObeyConstraints property");
                            }
                            if (_maxStops != int.MaxValue)
                            {
                                throw new RouteMatrixOperationNotSupportedException("ContractionHierarchiesMatrix does not support specified MaxStops property");
                            }
                            if (_currentTime != DateTime.MaxValue)
                            {
                                throw new RouteMatrixOperationNotSupportedException("ContractionHierarchiesMatrix does not support specified CurrentTime property");
                            }
                            if (_persist)
                            {
                                throw new RouteMatrixOperationNotSupportedException("ContractionHierarchiesMatrix does not support specified Persist property");
                            }
                            if (_journalFileName != string.Empty)
                            {
                                throw new RouteMatrixOperationNotSupportedException(
                                    "ContractionHierarchiesMatrix does not support specified JournalFileName property");
                            }
                            EnsureMatrixIsCreatedBeforeProcessing();
                            _matrixOperations = new RouteMatrixCalculator(_chServer, _chServerPort,
                                strategy, vehicleSpec,
                                _maxCost, CacheRow, _matrixCostOrder.ToArray())
                            {
                                CustomRoutingAccessKeys = CustomRoutingAccessKeys
                            };
                            // The remote source always recalculates every row, whatever range was
                            // requested.
                            ProcessRows(0u, Size - 1u);
                            break;
                        case RouteMatrixType.MultiThreadMatrix:
                            if (_persist && !_keepInMemory)
                            {
                                throw new RouteMatrixOperationNotSupportedException("KeepInMemory property must be set to true in order to create persistent matrix");
                            }
                            // A NumThreads below 1 means one thread per processor.
                            var threads = _numThreads < 1 ? Environment.ProcessorCount : _numThreads;
                            // The persisted file name is derived from stop coordinates in slot
                            // order, so the same stops in a different order map to a different
                            // file.
                            var hash = CreateHash(_matrixStops);
                            if (_persist && ActivatePersistedRouteMatrix(hash))
                            {
                                break;
                            }
                            EnsureMatrixIsCreatedBeforeProcessing();
                            _matrixOperations = new FastRouteMatrixCalculator(strategy, vehicleSpec,
                                _extendSearch, _currentTime, (uint)threads, _maxCost, _maxStops, _forwardDeviation, CacheRow, _journalFileName, 0.03f);
                            this.ProcessRows(startIndex, endIndex);
                            if (_persist)
                            {
                                PersistRouteMatrix(hash);
                            }
                            break;

                        default:
                            _matrixType = RouteMatrixType.NoMatrix;
                            _matrixState = RouteMatrixState.Ready;
                            throw new RouteMatrixOperationNotSupportedException("There is no matrix that supports specified parameters");
                    }
                    // Ready is set before CompleteMatrix, so MatrixCalculated handlers can start
                    // another calculation.
                    _matrixState = RouteMatrixState.Ready;
                    CompleteMatrix();
                    return;
                }
                catch (RouteMatrixOperationNotSupportedException ex)
                {
                    Logger.Info("Unable to create {0}. Operation not supported. {1}", matrixType.ToString(), ex.Message);
                    operationNotSupporteException.Data[matrixType.ToString()] = ex.Message;
                    continue;

                }
                catch (InvalidOperationException ex)
                {
                    Logger.Warn("Unable to create {0}. Invalid operation. {1}", matrixType.ToString(), ex.Message);
                    operationNotSupporteException.Data[matrixType.ToString()] = ex.Message;
                    continue;
                }
                catch (Exception ex)
                {
                    Logger.Error("Unable to create {0}. Error. {1}", matrixType.ToString(), ex.Message);
                    operationNotSupporteException.Data[matrixType.ToString()] = ex.Message;
                    continue;
                }
            }
            _matrixType = RouteMatrixType.NoMatrix;
            _matrixState = RouteMatrixState.Ready;
            CompleteMatrix();
            throw operationNotSupporteException;
        }

        private void EnsureNotInitialized(string property)
        {
            // Setters are only allowed while the type is NoMatrix, which Create sets at its start.
            // Once any build has chosen a source they throw, even after the build has finished.
            if (_matrixType != RouteMatrixType.NoMatrix)
            {
                throw new InvalidOperationException("Unable to modify " + property + " property after initialization");
            }
        }

        private void PersistRouteMatrix(string fileName)
        {
            using (var file = File.Create(fileName))
            using (var writer = new BinaryWriter(file))
            {
                // File layout: a version byte, the cost order, the location-to-slot pairs, then
                // the time cache before the distance cache. ActivatePersistedRouteMatrix reads
                // them back in exactly this order.
                writer.Write((byte)_currentVersion); // version
                writer.Write(_matrixCostOrder.Count);
                foreach (var costType in _matrixCostOrder)
                {
                    writer.Write((int)costType);
                }
                writer.Write(_locations.Count);
                foreach (var pair in _locations)
                {
                    writer.Write(pair.Key.Lat);
                    writer.Write(pair.Key.Lon);
                    writer.Write(pair.Value);
                }
                if (_matrixCostOrder.Contains(CostType.Time))
                {
                    WriteCache(writer, _timesCache);
                }
                if (_matrixCostOrder.Contains(CostType.Distance))
                {
                    WriteCache(writer, _distancesCache);
                }
            }
        }

        private static void WriteCache(BinaryWriter writer, double[][] cache)
        {
            writer.Write(cache.Length);
            foreach (var row in cache)
            {
                if (row == null)
                {
                    // A length of -1 stands for a null row, and ReadCache leaves that row null.
                    writer.Write(-1);
                    continue;
                }
                writer.Write(row.Length);
                foreach (var value in row)
                {
                    writer.Write(value);
                }
            }
        }

        private static double[][] ReadCache(BinaryReader reader)
        {
            var cache = new double[reader.ReadInt32()][];
            for (int i = 0; i < cache.Length; i++)
            {
                int length = reader.ReadInt32();
                if (length < 0)
                {
                    continue;
                }
                cache[i] = new double[length];
                for (int j = 0; j < length; j++)
                {
                    cache[i][j] = reader.ReadDouble();
                }
            }
            return cache;
        }

        private bool ActivatePersistedRouteMatrix(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    using (var file = File.OpenRead(fileName))
                    using (var reader = new BinaryReader(file))
                    {
                        var version = reader.ReadByte();
                        // A file written with another version is ignored and the matrix is
                        // recalculated.
                        if (version != _currentVersion)
                        {
                            return false;
                        }
                        var costOrder = new List<CostType>();
                        int costCount = reader.ReadInt32();
                        for (int i = 0; i < costCount; i++)
                        {
                            costOrder.Add((CostType)reader.ReadInt32());
                        }
                        _matrixCostOrder = costOrder;
                        var locations = new Dictionary<LatLon, int>();
                        int locationCount = reader.ReadInt32();
                        for (int i = 0; i < locationCount; i++)
                        {
                            var location = new LatLon(reader.ReadDouble(), reader.ReadDouble());
                            locations[location] = reader.ReadInt32();
                        }
                        // Only the cost order, the locations and the caches are restored;
                        // _matrixStops and _partitions keep their current values, which the hash
                        // has already tied to the same stops.
                        _locations = locations;
                        if (_matrixCostOrder.Contains(CostType.Time))
                        {
                            _timesCache = ReadCache(reader);
                        }
                        if (_matrixCostOrder.Contains(CostType.Distance))
                        {
                            _distancesCache = ReadCache(reader);
                        }
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        #region IRouteMatrix Members

        ///<summary>
        /// Unused or intended for external clients, only there to allow us to use object safely
        ///</summary>
        public object Context
        {
            get { return _context; }
            set { _context = value; }
        }

        ///<summary>
        /// Get a flat ordered list of all locations associated with this route matrix
        ///</summary>
        ///<returns></returns>
        public LatLon[] GetAllLocations()
        {
            return GetFlatOrderedLocations();
        }

        /// <summary>
        /// Does nothing for this matrix.
        /// </summary>
        public void Initialize()
        { }

        /// <summary>
        /// Indication of whether a IRouteMatrix instance is truly only this instance
        /// or whether other RouteMatricies can also refer to the results of this IRouteMatrix
        /// </summary>
        public Guid? MatrixIdentifier
        {
            get { return _matrixIdentifier; }
            set { _matrixIdentifier = value; }
        }

        #endregion


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
        }

        /// <summary>
        /// Facility to set an array of non standard road type filters 
        /// on the matrix evaluation algorithm.
        /// </summary>
        /// <seealso cref="VehicleSpec"/>
        /// <seealso cref="Route.CustomRoutingAccessKeys" />
        public string[] CustomRoutingAccessKeys
        {
            get { return Route.ConvertCustomRoutingAccessKeysToStrings(_customRoutingAccessKeys); }
            set
            {
                _customRoutingAccessKeys = Route.ConvertCustomRoutingAccessKeysFromStrings(value);
            }
        }
    }
}
