/*
 * Merges statistics text made of "index,json" lines into one running StatBlock per index, combined
 * with StatBlock's + operator. AggregatedContent writes the totals back out as "index,text" lines
 * in ascending index order. A line that has no comma, has a non-integer prefix or has a negative
 * index is skipped without logging. A line with bad JSON is logged through the injected ILogger
 * and skipped.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Serialization;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class StatisticsAggregator
	{
		private readonly ILogger logger;
		private readonly SortedDictionary<int, StatBlock> statBlocks = new SortedDictionary<int, StatBlock>();
		/// <summary>
		/// The smallest index stored so far. It stays int.MaxValue until a valid line arrives.
		/// </summary>
		private int firstBlock = int.MaxValue;

		public StatisticsAggregator(ILogger logger)
		{
			this.logger = logger;
		}
		
		public void AddStatistics(string content)
		{
			// Splitting on each character of the newline sequence splits "\r\n" into two breaks.
			// RemoveEmptyEntries then drops the empty piece between them, so "3,{..}\r\n4,{..}"
			// yields exactly two lines.
			string[] lines = content.Split(Environment.NewLine.ToCharArray(),
			                               StringSplitOptions.RemoveEmptyEntries);

			foreach (string line in lines)
			{
				int commaLocation = line.IndexOf(',');

				int index;
				// For example, "x,{..}" and "-2,{..}" are both skipped here and never reach the
				// deserializer.
				if(commaLocation<0 ||
				   !int.TryParse(line.Substring(0, commaLocation), out index) ||
				   index < 0)
					continue; // Not a valid stat line.

				// Only the first comma separates index from payload, so commas inside the JSON
				// stay intact.
				string json = line.Substring(commaLocation + 1);

				StatBlock block;
				try { block = JSONFormatter.Deserialize<StatBlock>(json); }
				catch (JSONFormatException jfe) {
					logger.LogException(jfe, "The json string for {0} was not formed properly. Line with invalid json: {1}", index, line);
					continue;
				}
				catch (Exceptions.UnknownJSONTypeException ujte)
				{
					logger.LogException(ujte, "Type in the input JSON string was not recognized and was skipped. Line with json: {0}", line);
					continue;
				}
				// Ensure index exists.
				StatBlock existing;
				if (!statBlocks.TryGetValue(index, out existing))
				{
					existing = new StatBlock();
				}
				
				
				// A fresh StatBlock acts as the starting total, so two "5,..." lines leave a
				// single entry, the sum of both blocks.
				statBlocks[index] = existing + block;


				if (index < firstBlock)
					firstBlock = index;
			}
		}

		public string AggregatedContent()
		{
			StringBuilder sb = new StringBuilder();

			foreach (KeyValuePair<int, StatBlock> entry in statBlocks)
			{
				// Blocks with no stat names are left out of the output entirely.
				if (entry.Key >= firstBlock && entry.Value.GetStatNames().Count > 0)
				{
					string line = LineFromBlock(entry.Key, entry.Value);
					sb.AppendLine(line);
				}
			}

			return sb.ToString();
		}

		private string LineFromBlock(int index, StatBlock block)
		{
			return index + "," + block;
		}
	}
}
