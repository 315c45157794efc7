/*
 * Encodes an opcode followed by a list of int arrays into a flat int stream, and reports how many
 * ints that encoding takes.
 */
using System;

using Zennetia.SyraLor.Compiler.Assembler;
using System.Collections;

namespace Support
{
	class PathInstruction:CamStatement
	{

		ArrayList dataInt;
		
		public PathInstruction(OpCodes opcode,ArrayList data)
		{
			this.OpCode=opcode;
            this.dataInt = data;
		}


		public override void Emit(System.Collections.ArrayList output)
		{
			output.Add(((int)OpCode));
            // Writes the number of arrays, not the number of ints. For example, two arrays of two
            // ints emit the opcode, then 2, then four values.
            output.Add(dataInt.Count);
            // Each element must be an int[], or the cast throws.
            foreach (int[] arrayElement in dataInt)
            {
                foreach(int arrayItem in arrayElement)
                    output.Add(arrayItem);
            }
		    
		}

        public override int EncodedLength
        {
            get
            {
                int arrayElementCount = 2;//for length and opcode
                foreach (int[] arrayElement in dataInt)
                {
                    foreach(int arrayItem in arrayElement)
                        arrayElementCount ++;
                }
                return arrayElementCount;
            }
        }
	}
}
