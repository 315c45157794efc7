/*
 * Interns elements by their upper-cased text in the inherited string table. The first element seen
 * under a name is stored by its id, and its instruction is appended to the shared instructions
 * list.
 */
using System;
using System.Collections;
using Zennetia.SyraLor.Compiler.Assembler;

namespace Support
{
    internal class SymbolRegistry : SymbolTable
    {
        private ArrayList instructions;
        public bool AllowNewSymbols = true;
        private Hashtable symbolsById = new Hashtable();

        public SymbolRegistry(ArrayList instructions)
            : base(1)
        {
            this.instructions = instructions;
        }

        public CamElement GetSymbol(int id)
        {
            return (CamElement)symbolsById[id];
        }

        public int Intern(CamElement element)
        {
            string key = element.ToString().ToUpper();
            // A name already in the table, in any letter case, adds no element and no second
            // instruction.
            if (StringLookup[key] != null)
                return AddString(key);

            int id = AddString(key);
            symbolsById[id] = element;
            instructions.Add(element.ToInstruction());
            return id;
        }

        public string GetName(int id)
        {
            return ((CamElement)symbolsById[id]).ToString();
        }
    }
}
