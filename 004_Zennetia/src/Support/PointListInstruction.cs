/*
 * Encodes the point list once per ring id, or once with ring id 0 when no ring ids were added.
 * Each record is tag 8, fill color, opacity, ring id, point count, then the points. For example,
 * three points and two rings give (5 + 3) × 2 = 16 slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
	class PointListInstruction : CamStatement
	{
		public int fillColor;
		public int opacity;

		List<int> ringIds = new List<int>();
		List<int> points = new List<int>();

		public void AddRingId(int ringId)
		{
			ringIds.Add(ringId);
		}

		public void AddPoint(int point)
		{
			points.Add(point);
		}

		public override int EncodedLength
		{
			get
			{
				return (5 + points.Count) * Math.Max(1, ringIds.Count);
			}
		}

		public override void Emit(ArrayList output)
		{
			foreach (int ringId in ringIds.Count > 0 ? ringIds : new List<int>(new int[1]))
			{
				output.Add(8);

				output.Add(fillColor);
				output.Add(opacity);

				output.Add(ringId);

				output.Add(points.Count);
				foreach (int point in points)
				{
					output.Add(point);
				}
			}
		}
	}
}
