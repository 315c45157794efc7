namespace Support
{
    using System.Collections;

    /// <summary>
    /// Record holding a list of integers, each written out together with a version and flags
    /// </summary>
    internal class IntListRecord : CamStatement
    {
        /// <summary>
        /// Version written with each item
        /// </summary>
        public int Version;

        /// <summary>
        /// Items to write
        /// </summary>
        public ArrayList Items;

        /// <summary>
        /// Flags written with each item
        /// </summary>
        public int Flags;

        /// <summary>
        /// Gets the number of bytes required in buffer for this record.
        /// </summary>
        public override int EncodedLength
        {
            get
            {
                // A null list is replaced by a single zero item, so both the length and a later
                // Emit cover one record.
                if (Items == null)
                {
                    Items = new ArrayList { 0 };
                }

                const int sizeOfInt = 4;
                // Counts four bytes per item, though Emit appends four values for each one; for 3
                // items this gives 12.
                return Items.Count * sizeOfInt;
            }
        }

        /// <summary>
        /// Write this record out to the buffer list
        /// </summary>
        /// <param name="buffer">The list to append values to.</param>
        public override void Emit(ArrayList buffer)
        {
            // Each entry in Items must be a boxed int, or the cast in the loop throws.
            foreach (int item in Items)
            {
                // Every item is written as the same four values: 12, the item, Version, then
                // Flags.
                buffer.Add(12);

                buffer.Add(item);
                buffer.Add(Version);
                buffer.Add(Flags);
            }
        }
    }
}
