/*
 * Holds a shield as an address, kind and length, and renders it either as text or as a
 * createShield argument instruction. Both forms use the order address, kind, length.
 */
namespace Support
{
    using Zennetia.SyraLor.Compiler.Assembler;

    internal class ShieldInstruction : CamElement
    {
        public int Address;
        public int Length;
        public ShieldKind Kind;

        public override string ToString()
        {
            // Kind is printed as its number, so Address 16, Readonly and Length 8 print as
            // "SHIELD:16,1,8".
            return string.Format("SHIELD:{0},{1},{2}", Address, (int) Kind, Length);
        }

        public override CamStatement ToInstruction()
        {
            // The arguments keep the same order as ToString: address, kind number, length.
            return new ArgumentInstruction(OpCodes.createShield, new[] {
                Address, (int) Kind,
                Length
            });
        }

        public enum ShieldKind
        {
            Standard = 0,
            Readonly = 1,
            Exclusive = 2,
            Shared = 3
        }
    }
}
