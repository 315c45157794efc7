using System.Collections;

namespace Zennetia.SyraLor.Compiler.Assembler
{
    [System.Serializable]
    class SymbolTable
    {
        public int StartValue;
        public ArrayList Strings = new ArrayList();
        public Hashtable StringLookup = new Hashtable();

        public SymbolTable(int startValue)
        {
            this.StartValue = startValue;
        }

        public int AddString(string str)
        {
            return AddString(str, true);
        }

        /// <param name="addIfMissing">Should create new entry if string isn't in the table.</param>
        public int AddString(string str, bool addIfMissing)
        {
            // Lookups are case-insensitive: "abc" and "ABC" share one index, and the stored form
            // is the upper-case one.
            str = str.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

            object strIndex = StringLookup[str];
            if (strIndex != null) return (int)strIndex;

			// If it hasn't been found and the lookup only is wanted return -1 as an error
			if (!addIfMissing) return -1;

			// Otherwise add to the lookup and return a new index
			int newIndex = Strings.Count + StartValue;
            Strings.Add(str);
            StringLookup[str] = newIndex;
            return newIndex;
        }
        /// <summary>
        /// Counts the reserved range below StartValue too, so it is the next index to be handed
        /// out, not the number of strings.
        /// </summary>
        public int Count { get { return StartValue + Strings.Count; } }
    }
}
