/*
 * Contract that sends batches of MetricDatum values and raises OnError with an Exception argument.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Repositories;
using System.Drawing.Imaging;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public interface IStatisticsReporter
	{
		event Action<Exception> OnError;
		void ReportStatistics(IEnumerable<MetricDatum> data);
	}

} 
