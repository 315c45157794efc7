/*
 * Empty gauge hooks; the compiler drops BeginGauge and EndGauge calls unless PERFORMANCE_GAUGE is
 * defined.
 */
using System.Diagnostics;

namespace Support
{
	class PerformanceGauge
	{

		[Conditional("PERFORMANCE_GAUGE")]
		public static void BeginGauge(string name)
		{
		}

		[Conditional("PERFORMANCE_GAUGE")]
		public static void EndGauge(string name)
		{
		}



		/// <summary>
		/// Unlike the gauge methods, this is not conditional, so its calls always stay compiled.
		/// </summary>
		public static void Flush()
		{
		}


	}
}
