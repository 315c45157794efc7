/*
 * Collects block time measurements and reports their mean for each timing field. Measurements are
 * appended through the internal AddMeasurement, and the Measurements property returns the live
 * list, so callers can change the set that Mean reads.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Mapping;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// BlockTimeStatistics is the aggregate statistical result of many BlockTimeMeasurements.
    /// </summary>
    [Serializable]
    public class BlockTimeStatistics
    {
        private readonly List<BlockTimeMeasurement> _measurements = new List<BlockTimeMeasurement>();
        #region Internal API

        internal void AddMeasurement(BlockTimeMeasurement measurement)
        {
            _measurements.Add(measurement);
        }
        #endregion
        #region Public API

        /// <summary>
        /// The mean of the block time measuements that contribute to these statistics.
        /// </summary>
        public BlockTimeMeasurement Mean
        {
            get
            {
                // The sums are uint, so in the default unchecked context totals above
                // uint.MaxValue wrap.
                uint queryTime = 0, filterTime = 0, renderTime = 0;
                RenderingStage stage = RenderingStage.Unknown;
                foreach (var m in _measurements)
                {
                    queryTime += m.QueryTime;
                    filterTime += m.FilterTime;
                    renderTime += m.RenderTime;
                    // The stage is not averaged; it is taken from the last measurement in list
                    // order.
                    stage = m.RenderStage;
                }

                // Integer division truncates, so query times 3 and 4 give a mean of 3. With no
                // measurements, Count is 0 and the division throws DivideByZeroException.
                return new BlockTimeMeasurement(stage, queryTime/(uint) _measurements.Count, filterTime/(uint) _measurements.Count, renderTime/(uint) _measurements.Count);
            }
        }

        public List<BlockTimeMeasurement> Measurements
        {
            get
            {
                return _measurements;
            }
        }
        #endregion
    }
}
