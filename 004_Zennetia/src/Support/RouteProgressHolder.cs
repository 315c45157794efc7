using Zennetia.SyraLor.Routing;

namespace Support
{
    /// <summary>
    /// Passes the router's progress reports (the fraction done of the current step) on to a
    /// route's RouteProgress delegate, scaled into the calculator's ProgressOffset and Distance
    /// (the share of the whole calculation the current step has).
    /// </summary>
    internal class RouteProgressHolder
    {
        internal delegate void RouteProgressCallback(double fraction);

        private readonly IRouteCalculator2 calculator;
        private readonly RouteProgress progress;

        /// <summary>The callback handed to the router; held here so it stays alive while set.</summary>
        internal readonly RouteProgressCallback Callback;

        internal RouteProgressHolder(IRouteCalculator2 calculator, RouteProgress progress)
        {
            this.calculator = calculator;
            this.progress = progress;
            Callback = Report;
        }

        private void Report(double fraction)
        {
            progress(calculator.ProgressOffset + calculator.Distance * fraction, "Routing");
        }
    }
}
