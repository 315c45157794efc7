/*
 * Specialises Cursor for marks. The constructor wires the view model, category and source and
 * positions the cursor before the first item, and Save forwards to the view model. SetPositionId
 * walks the source until an item's Id matches. GetItem prefers the current item over a view model
 * lookup.
 */
using System.Collections;

namespace TorneLio.Db
{
    public class CursorMark : Cursor
    {
        public Categorie Categorie { get; set; }

        /// <summary>  ***********************************
        /// Construct a Cursor as an Enumerator to move through Marks
        ///
        /// </summary>
        public CursorMark(IEnumerable enumerable, ViewModel _viemodel, Categorie _categorie)
        {
            Viewmodel = _viemodel;
            Categorie = _categorie;
            Source = enumerable;
            ReCreate();
        }

        /// <summary>  **************************************************************
        /// Save the item as viewman item
        /// </summary>
        /// <returns>
        /// Returns 1 when item saved, 0 if an error has occured</returns>   
        public override int Save(object item)
        {
            return Viewmodel.SaveMark((IMark)item);
        }

        public int SetPositionId(int id)
        {
            if (Iter == null) return 0;

            // Id 0 is treated as no mark and is never searched.
            if (id == 0) return 0;

            if (CurrentItem != null && ((IMark)CurrentItem).Id == id)
                return current_position;

            Iter = Source.GetEnumerator();
            current_position = 0;
            while (Iter.MoveNext())
            {
                current_position++;
                if (((IMark)Iter.Current).Id == id)
                    return current_position;
            }
            // On a miss the enumerator is rebuilt so the cursor sits before the first item and 0
            // is returned; a hit returns the 1-based position.
            ReCreate();
            return 0;
        }

        public IMark GetItem(int id)
        {
            if (CurrentItem != null && ((IMark)CurrentItem).Id == id)
                return (IMark)CurrentItem;

            return Viewmodel.GetMark(id, Categorie.Datatype);
        }
    }
}
