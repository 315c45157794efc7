/*
 * A CAM element carrying a pen id, scale and flags. It renders as text or as a createPenMapped
 * instruction whose middle argument is Scale passed through FloatToIntBits.
 */
using System;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
    internal class PenMappedOperand : CamElement
    {
        public int PenId;
        public float Scale;
        public int Flags;
        public PenMappedOperand()
        {
        }
        public override string ToString()
        {
            return string.Format("PEN_MAPPED:{0},{1},{2}", PenId, Scale, Flags);
        }

        public override CamStatement ToInstruction()
        {
            return new ArgumentInstruction(OpCodes.createPenMapped, new Int32[] { PenId, CamElement.FloatToIntBits(Scale), Flags });
        }
    }
}
