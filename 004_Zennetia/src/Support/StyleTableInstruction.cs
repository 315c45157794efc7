/*
 * Encodes one style record per record id. Each record holds tag 11, the id, four style values, the
 * counted zoom levels and the counted option key/value pairs.
 */
using Zennetia.SyraLor.Compiler.Assembler;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Support
{
	class StyleTableInstruction : CamStatement
	{
		public int fillColor;
		public int strokeColor;
		public int strokeWidth;
		public int opacity;
		public ArrayList recordIds;

		public Dictionary<RenderOptions, int> optionValues = new Dictionary<RenderOptions, int>();

		readonly List<int> zoomLevels = new List<int>();

		public void AddZoomLevel(int zoomLevel)
		{
			zoomLevels.Add(zoomLevel);
		}

		public override int EncodedLength
		{
			get
			{
				// Each record has eight fixed slots plus one per zoom level and two per option.
				// For example, two zoom levels and one option give 12 slots per record.
				int length = 8 + zoomLevels.Count + optionValues.Count * 2;
				
				// Reading this property is what fills a null recordIds with a single id 0; Emit
				// iterates recordIds directly, so it depends on this having happened first.
				if (recordIds == null)
				{
					recordIds = new ArrayList();
					recordIds.Add(0);
				}
				
				return recordIds.Count * length;
			}
		}
		public override void Emit(ArrayList output)
		{
			foreach (int recordId in recordIds)
			{
				output.Add(11);
				output.Add(recordId);

				output.Add(fillColor);
				output.Add(strokeColor);
				output.Add(strokeWidth);
				output.Add(opacity);

				output.Add(zoomLevels.Count);
				foreach (int zoomLevel in zoomLevels)
				{
					output.Add(zoomLevel);
				}

				output.Add(optionValues.Count);
				foreach(KeyValuePair<RenderOptions, int> option in optionValues)
				{
					output.Add((int)option.Key);
					output.Add(option.Value);
				}
			}
		}
	}
}
