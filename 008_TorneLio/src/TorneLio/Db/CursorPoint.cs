using System.Collections;

namespace TorneLio.Db
{
    /// <summary>
    /// This cursor walks through the points of one parent mark.
    /// </summary>
    public class CursorPoint : Cursor
    {
        public IMark Parent { get; set; }

        /// <summary>  ***********************************
        /// Construct a Cursor as an Enumerator to move through the points of a Mark
        ///
        /// </summary>
        public CursorPoint(IEnumerable enumerable, ViewModel _viemodel, IMark _parent)
        {
            Viewmodel = _viemodel;
            Parent = _parent;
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
            return Viewmodel.SavePoint((IMarkPoint)item);
        }

        /// <summary>
        /// Returns the 1-based position of the point with this id, or 0 if it is not found. When it
        /// is not found, the cursor ends up at position 0.
        /// </summary>
        public int SetPositionId(int id)
        {
            if (Iter == null) return 0;

            // If the current item already has this id, the method returns without enumerating
            // again.
            if (CurrentItem != null && ((IMarkPoint)CurrentItem).Id == id)
                return current_position;

            Iter = Source.GetEnumerator();
            current_position = 0;
            while (Iter.MoveNext())
            {
                current_position++;
                if (((IMarkPoint)Iter.Current).Id == id)
                    return current_position;
            }
            ReCreate();
            return 0;
        }

        public IMarkPoint GetItem(int id)
        {
            if (CurrentItem != null && ((IMarkPoint)CurrentItem).Id == id)
                return (IMarkPoint)CurrentItem;
            // The runtime type of an item chooses which point type is loaded.
            System.Type t;
            if (current_position > 0)
                t = Iter.Current.GetType();
            else
            {
                // before the first item: take the type from the first item of the source
                IEnumerator e = Source.GetEnumerator();
                t = e.MoveNext() ? e.Current.GetType() : null;
                (e as System.IDisposable)?.Dispose();
                if (t == null)
                    return null;
            }
            return Viewmodel.GetPoint(id, t);
        }

        /// <summary>
        /// Asks the view model for the next free position at the end of Parent.
        /// </summary>
        public int GetNewPosAtEnd()
        {
            return Viewmodel.GetNewPos(Parent);
        }

        /// <summary>
        /// Passes the position and count for Parent on to the view model unchanged.
        /// </summary>
        public void InsertAtPos(int pos, int count)
        {
            Viewmodel.InsertAtPos(Parent, pos, count);
        }

    }
}
