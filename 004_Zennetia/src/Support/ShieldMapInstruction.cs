/*
 * Collects route option triples, renders them as text in ToString, and converts them into a
 * createShieldMap PathInstruction that receives this same entries list.
 */
using Zennetia.SyraLor.Compiler.Assembler;
using System;
using System.Collections;

namespace Support
{
	class ShieldMapInstruction : CamElement
	{
		public System.Collections.ArrayList entries = new System.Collections.ArrayList();

		public void AddEntry(RouteOption option, int firstValue, int secondValue)
		{
			// Each entry is an int array holding the option, the first value and the second value.
			entries.Add(new int[]{(int)option, firstValue, secondValue});
		}


		public override string ToString()
		{
			string text = "SHIELD:MAP:";
			foreach(int[] entry in entries)
			{
				text += String.Format("[{0},{1},{2}]", entry[0], entry[1], entry[2]);
			}
			return text;
		}

		public override CamStatement ToInstruction()
		{
			return new PathInstruction(OpCodes.createShieldMap, entries);
		}
	}
}
