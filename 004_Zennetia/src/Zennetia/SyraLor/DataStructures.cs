using System;
using System.Collections.Generic;
using System.Text;
using Zennetia.SyraLor.Mapping;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// Class holding information about what objects sender and item refere to. 
    /// </summary>
    public class SenderObjects
    {
        /// <summary>
        /// The object that sends an event
        /// </summary>
		public object Sender;

        /// <summary>
        /// The item object that is related to the event
        /// </summary>
		public object Item;
    }


    /// <summary>
    /// Hold information about how much time each of the rendering stages have taken
    /// </summary>
    [Serializable]
    public class TimeStatistics
    {
        private Dictionary<int, BlockTimeStatistics> blockTimeStatistics;
        /// <summary>
        /// Groups the measurements by line number, keeping their original order within each line.
        /// An empty list gives an empty dictionary, and duplicate entries for one line are all
        /// kept.
        /// </summary>
        internal TimeStatistics(List<NativeBlockTimeMeasurement> timeMeasurements)
        {
            blockTimeStatistics = new Dictionary<int, BlockTimeStatistics>();
            foreach (NativeBlockTimeMeasurement native in timeMeasurements)
            {
                // The bucket is created on the first sighting of a line so that AddMeasurement
                // always has a target.
                if (!blockTimeStatistics.ContainsKey(native.LineNo))
                {
                    blockTimeStatistics[native.LineNo] = new BlockTimeStatistics();
                }
                blockTimeStatistics[native.LineNo].AddMeasurement(new BlockTimeMeasurement(native));
            }
        }

        /// <summary>
        /// Get the block time statistics for each line of map blocks
        /// </summary>
        public Dictionary<int, BlockTimeStatistics> BlockTimeStatistics
        {
            // Returns the live dictionary, not a copy, so changes by callers are seen here too.
            get { return blockTimeStatistics; }
        }

        /// <summary>
        /// Get the statistics for each rendering stage
        /// </summary>
        public Dictionary<RenderingStage, List<BlockTimeMeasurement>> GetPerStageStatistics()
        {
            // Regroups every measurement by stage across all lines. For example, lines 1 and 2
            // each with a query-stage entry give one stage key holding two entries. Each call
            // builds a new dictionary.
            Dictionary<RenderingStage, List<BlockTimeMeasurement>> pairs = new Dictionary<RenderingStage, List<BlockTimeMeasurement>>();
            foreach (KeyValuePair<int, BlockTimeStatistics> pair in blockTimeStatistics)
            {
                foreach (BlockTimeMeasurement measurement in pair.Value.Measurements)
                {
                    if (!pairs.ContainsKey(measurement.RenderStage))
                    {
                        pairs[measurement.RenderStage] = new List<BlockTimeMeasurement>();
                    }
                    pairs[measurement.RenderStage].Add(measurement);
                }
            }
            return pairs;

        }

        /// <summary>
        /// Convert this object to a readable string
        /// </summary>
        public override string ToString()
        {
            StringBuilder formatString = new StringBuilder();
            // AppendFormat adds no newline, so the first "Measurements for line" text follows
            // straight after this header on the same line.
            formatString.AppendFormat("Rendering times:");
            foreach (KeyValuePair<int, BlockTimeStatistics> pair in blockTimeStatistics)
            {
                formatString.AppendLine("Measurements for line " + pair.Key + ":");
                // Prints only the mean for each line, not the individual measurements.
                BlockTimeMeasurement avg = pair.Value.Mean;
                formatString.AppendLine("QUERY: " + avg.QueryTime);
                formatString.AppendLine("FILTER: " + avg.FilterTime);
                formatString.AppendLine("RENDER: " + avg.RenderTime);
            }
            return formatString.ToString();
        }


    }

    /// <summary>
    /// A single time measurement of a render stage
    /// </summary>
    [Serializable]
    public class BlockTimeMeasurement
    {

        private uint _queryTime;
        private uint _filterTime;
        private uint _renderTime;
        private RenderingStage _renderStage;
        /// <summary>
        /// Stores the values as given; no units are converted and no range is checked.
        /// </summary>
        internal BlockTimeMeasurement(RenderingStage renderStage, uint queryTime, uint filterTime, uint renderTime)
        {
            this._queryTime = queryTime;
            this._filterTime = filterTime;
            this._renderTime = renderTime;
            this._renderStage = renderStage;

        }
        internal BlockTimeMeasurement(NativeBlockTimeMeasurement native)
        {
            this._queryTime = native.QueryTime;
            this._filterTime = native.FilterTime;
            this._renderTime = native.RenderTime;
            this._renderStage = native.Stage;
        }
        /// <summary>
        /// Get the time it took to query a renderstage
        /// </summary>
        public uint QueryTime
        {
            get { return _queryTime; }
        }

        /// <summary>
        /// Get the time it took to filter a rendertype out of all the rendertypes
        /// </summary>
        public uint FilterTime
        {
            get { return _filterTime; }
        }

        /// <summary>
        /// Get the time it took to render a rendertype to the layer surface
        /// </summary>
        public uint RenderTime
        {
            get { return _renderTime; }
        }

        /// <summary>
        /// Get the corresponding renderingstage
        /// </summary>
        public RenderingStage RenderStage
        {
            get { return _renderStage; }
        }
    }



}
