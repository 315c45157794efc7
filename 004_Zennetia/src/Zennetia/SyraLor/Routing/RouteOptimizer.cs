using System;
using System.Collections.Generic;
using Support;

namespace Zennetia.SyraLor.Routing
{
    /// <summary>
    /// Orders the stops of a route (LocalRoute.OptimizeStops): a nearest-neighbour tour is built
    /// from the first stop and then improved by moving single stops and reversing runs of stops
    /// while that lowers the score. The score is the sum of the route costs between consecutive
    /// stops; with UseWindows, each second of waiting before a window or arriving after it is
    /// added as well. The estimator's indices are the stops' positions in the array given.
    /// </summary>
    internal class RouteOptimizer
    {
        private readonly RouteStop[] stops;
        private readonly DateTime startTime;
        private readonly ITimeCostEstimator costs;
        private readonly RoutingStrategy strategy;
        private readonly OptimizeStopOptions options;

        internal RouteOptimizer(RouteStop[] stops, DateTime startTime, ITimeCostEstimator costs, RoutingStrategy strategy, OptimizeStopOptions options)
        {
            this.stops = stops;
            this.startTime = startTime;
            this.costs = costs;
            this.strategy = strategy;
            this.options = options;
        }

        private bool UseWindows
        {
            get { return (options & OptimizeStopOptions.UseWindows) != 0; }
        }

        private ToggleMode TrafficMode
        {
            get { return (options & OptimizeStopOptions.UseTimedTraffic) != 0 ? ToggleMode.Active : ToggleMode.Inactive; }
        }

        /// <summary>
        /// Returns the stops in their new order with their arrival times. A fixed start stays
        /// first and a fixed end stays last; passes bounds the rounds of improvement.
        /// </summary>
        internal List<OptimizedStop> Run(bool fixedStart, bool fixedEnd, int passes)
        {
            int n = stops.Length;
            var order = new List<int>();
            if (n > 0)
            {
                var left = new List<int>();
                for (int i = 0; i < n; i++)
                {
                    left.Add(i);
                }
                int current = 0;
                left.Remove(0);
                order.Add(0);
                int end = fixedEnd && n > 1 ? n - 1 : -1;
                left.Remove(end);
                DateTime time = startTime;
                while (left.Count > 0)
                {
                    int best = left[0];
                    double bestCost = double.MaxValue;
                    foreach (int candidate in left)
                    {
                        double cost = costs.EstimateCost(time, current, candidate, EventKind.Cost, TrafficMode);
                        if (cost < bestCost)
                        {
                            bestCost = cost;
                            best = candidate;
                        }
                    }
                    time = Arrive(time, current, best);
                    order.Add(best);
                    left.Remove(best);
                    current = best;
                }
                if (end >= 0)
                {
                    order.Add(end);
                }
            }

            // Positions that may move: everything but a fixed start and a fixed end. Without a
            // fixed start the first stop may move as well.
            int first = fixedStart ? 1 : 0;
            int last = fixedEnd ? order.Count - 2 : order.Count - 1;
            double score = Score(order);
            for (int pass = 0; pass < passes; pass++)
            {
                bool improved = false;
                for (int i = first; i <= last; i++)
                {
                    for (int j = i + 1; j <= last; j++)
                    {
                        var reversed = new List<int>(order);
                        reversed.Reverse(i, j - i + 1);
                        double reversedScore = Score(reversed);
                        if (reversedScore < score)
                        {
                            order = reversed;
                            score = reversedScore;
                            improved = true;
                        }
                    }
                    for (int j = first; j <= last; j++)
                    {
                        if (j == i)
                        {
                            continue;
                        }
                        var moved = new List<int>(order);
                        int stop = moved[i];
                        moved.RemoveAt(i);
                        moved.Insert(j, stop);
                        double movedScore = Score(moved);
                        if (movedScore < score)
                        {
                            order = moved;
                            score = movedScore;
                            improved = true;
                        }
                    }
                }
                if (!improved)
                {
                    break;
                }
            }

            var result = new List<OptimizedStop>();
            DateTime clock = startTime;
            for (int k = 0; k < order.Count; k++)
            {
                if (k > 0)
                {
                    clock = Arrive(clock, order[k - 1], order[k]);
                }
                result.Add(new OptimizedStop(stops[order[k]], clock));
                clock = Leave(clock, stops[order[k]]);
            }
            return result;
        }

        /// <summary>Arrival at the next stop when leaving the previous one at the time given.</summary>
        private DateTime Arrive(DateTime leaving, int from, int to)
        {
            double seconds = costs.EstimateCost(leaving, from, to, EventKind.None, TrafficMode);
            return leaving.AddSeconds(seconds);
        }

        /// <summary>When the stop is left: after waiting for its window (with UseWindows) and its time on site.</summary>
        private DateTime Leave(DateTime arrival, RouteStop stop)
        {
            DateTime begin = arrival;
            if (UseWindows && IsSet(stop.WindowStart) && begin < stop.WindowStart)
            {
                begin = stop.WindowStart;
            }
            return begin + stop.AverageTime;
        }

        private double Score(List<int> order)
        {
            double total = 0;
            DateTime clock = startTime;
            for (int k = 1; k < order.Count; k++)
            {
                int from = order[k - 1], to = order[k];
                clock = Leave(clock, stops[from]);
                total += costs.EstimateCost(clock, from, to, EventKind.Cost, TrafficMode);
                clock = Arrive(clock, from, to);
                if (UseWindows)
                {
                    RouteStop stop = stops[to];
                    if (IsSet(stop.WindowStart) && clock < stop.WindowStart)
                    {
                        total += (stop.WindowStart - clock).TotalSeconds;
                    }
                    if (IsSet(stop.WindowEnd) && clock > stop.WindowEnd)
                    {
                        total += (clock - stop.WindowEnd).TotalSeconds;
                    }
                }
            }
            return total;
        }

        private static bool IsSet(DateTime time)
        {
            return time.Year > 1 && time != DateTime.MaxValue;
        }

        /// <summary>How an arrival time stands against a stop's time window.</summary>
        internal static class StopWindowRules
        {
            internal static RouteStopWindowViolation GetWindowViolation(RouteStop stop, DateTime arrival)
            {
                if (IsSet(stop.WindowStart) && arrival < stop.WindowStart)
                {
                    return RouteStopWindowViolation.TooEarly;
                }
                if (IsSet(stop.WindowEnd) && arrival > stop.WindowEnd)
                {
                    return RouteStopWindowViolation.TooLate;
                }
                return RouteStopWindowViolation.None;
            }
        }
    }
}
