using System;
using System.Configuration;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
	/// <summary>
	/// Struct used to encapsulate the client stats settings read from the application configuration.
	/// </summary>
	[JSONSerializable]
	public struct ClientStatsInfo
	{
		private static int __tileBatchSize;

		static ClientStatsInfo()
		{
			// A batch size of 0 is kept when the setting is missing or cannot be parsed.
			__tileBatchSize = 0;
			string configValue = ConfigurationManager.AppSettings["ClientStatsTileBatchSize"];
			if (!string.IsNullOrEmpty(configValue))
			{
				// A failed TryParse also writes 0 into the field, so an unparsable setting leaves
				// the batch size at 0.
				bool parseSuccess = int.TryParse(configValue, out __tileBatchSize);
				if (!parseSuccess)
				{
					GeoStreamSettings.GeoStreamLog.Error("Could not parse ClientStatsTileBatchSize as int ({0})", configValue);
				}
			}
		}

		/// <summary>
		/// Gets the number of tiles the client sends to be recorded at a time.
		/// </summary>
		[Serialize]
		public Int32 TileBatchSize { get { return __tileBatchSize; } }
	}
}
