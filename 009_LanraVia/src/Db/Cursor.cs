using System;
using System.Collections;
using System.Reflection;

namespace LanraVia.Db
{
    // Database Cursor
    // we need four cursors, to store/insert marks and points respectively
    // a general one, and one for filtering the list

    public abstract class Cursor : IDisposable
    {
        /// <summary>
        /// Walks an enumerable forward with a 1-based position. Position 0 means before the first
        /// item. Moving backwards restarts from the beginning.
        /// </summary>
        public IEnumerable Source;
        internal IEnumerator Iter;
        internal int current_position;
        internal int mCount;

        // calls save from the viemodel
        // gets type from current positio
        // we need to create a new datamodel here because of app_close
        // you need one to update the current marks
        public abstract int Save(object item);

        public static void Destroy(ref Cursor cursor)
        {
            if (cursor != null)
            {
                cursor.Dispose();
                cursor = null;
            }
        }

        public ViewModel Viewmodel { get; set; }
        public int CurrentPosition => current_position;

        public bool SetPosition(int cursor_position)
        {
            if (Iter == null)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                return false; // oops
            }

            if (cursor_position == CurrentPosition)
                return true;

            // Enumerators only go forward, so a backward move rebuilds the iterator and walks
            // again from 0.
            if (cursor_position < CurrentPosition) // else No reset fo forward moving  //otherwise current crap glitches may occur...
                ReCreate();

            while (CurrentPosition < cursor_position)
                if (Iter.MoveNext())
                    current_position++;
                else
                    break;

            // False when the source ended before the target. In that case the cursor stays on the
            // last reachable position.
            return current_position == cursor_position;
        }

        // destroy and recreate the iterator, but do not dispose the cursor itself 
        public void ReCreate()
        {
            FinalizeIter();
            Iter = Source.GetEnumerator();
            current_position = 0;
        }

        public int DeleteItem(int id)
        {
            // The delete is a soft delete. After one row is deleted, the iterator is rebuilt so
            // the sequence is read again.
            int delcount = Viewmodel.DeleteItem(id, Iter.Current.GetType(), DeleteMode.MarkAsDeleted);
            if (delcount == 1)
            {
                mCount = 0;
                ReCreate();
            }

            return delcount;
        }

        public int DeleteItems(System.Collections.Generic.List<int> ids)
        {
            int delcount = 0;
            if (ids != null && ids.Count > 0)
            {
                Type t = Iter.Current.GetType();
                foreach (var id in ids)
                    delcount += Viewmodel.DeleteItem(id, t, DeleteMode.MarkAsDeleted);
                if (delcount > 0)
                    mCount = 0;
                // Rebuilds only when more than one row is deleted, so a single delete from this
                // list keeps the old iterator.
                if (delcount > 1)
                    ReCreate();
            }
            return delcount;
        }

        public int Count
        {
            get
            {
                // A count of 0 is not cached, so an empty source is walked again on every read.
                // Counting rebuilds the iterator, which resets the position to 0.
                if (mCount == 0)
                {
                    // first time, count unknown
                    ReCreate();
                    while (Iter.MoveNext())
                        mCount++;
                    ReCreate();
                }
                return mCount;
            }
        }

        public object CurrentItem
        {
            get
            {
                // Enumerator.Current is undefined before the first MoveNext, so position 0 gives
                // null.
                if (current_position > 0)
                    return Iter.Current;
                else
                    return null;
            }
        }

        public bool SetFieldValue(String fieldname, object value, object item = null)
        {
            bool result = false;
            if (item == null)
                item = CurrentItem; // null stays null
            if (item != null)
            {
                // The field name is normalised to its first letter upper and the rest lower, for
                // example "idcat" becomes "Idcat". Properties with inner capitals are therefore
                // not found.
                fieldname = ToProperCase(fieldname);
                PropertyInfo fi = item.GetType().GetRuntimeProperty(fieldname);
                if (fi != null)
                {
                    // R/O properties protection !
                    fi.SetValue(item, value, null);
                    //directly save the value
                    Save(item);
                    // The iterator is drained and dropped after saving, so the next positioning
                    // call needs ReCreate or a SetPositionId reset.
                    FinalizeIter();
                    current_position = 0;
                    result = true;
                }
            }
            return result;
        }

        public object GetFieldValue(String fieldname, object item = null)
        {
            object result = null;
            if (item == null)
                item = CurrentItem; // null stays null
            if (item != null)
            {
                fieldname = ToProperCase(fieldname);
                PropertyInfo fi = item.GetType().GetRuntimeProperty(fieldname);
                if (fi != null)
                {
                    // R/O properties protection !
                    result = fi.GetValue(item);
                }
            }
            return result;
        }

        private void FinalizeIter()
        {
            // this will cause all pending disposables to perform 
            if (Iter != null)
            {
                while (Iter.MoveNext()) ;
                Iter = null;
            }
        }

        private string ToProperCase(string name)
        {
            return name.Substring(0, 1).ToUpper() + name.Substring(1).ToLower();
        }

        public void Dispose()
        {
            FinalizeIter();
            Source = null;
        }
    }

    public class CursorPoint : Cursor
    {
        public IMark Parent { get; set; }
        public CursorPoint(IEnumerable enumerable, ViewModel _viemodel, IMark _parent)
        {
            Viewmodel = _viemodel;
            Parent = _parent;
            Source = enumerable;
            ReCreate();
        }

        public override int Save(object item)
        {
            return Viewmodel.SavePoint((IMarkPoint)item);
        }

        public int SetPositionId(int id)
        {
            if (Iter == null)
                return 0;// oops

            if (CurrentItem != null && ((IMarkPoint)CurrentItem).Id == id)
                return CurrentPosition;

            // Searches from the start, numbering items from 1. A miss rebuilds the iterator
            // and leaves the position at 0.
            Iter = Source.GetEnumerator();
            current_position = 0;
            while (Iter.MoveNext())
            {
                current_position++;
                if (((IMarkPoint)Iter.Current).Id == id) // its the first one
                    return current_position; // record found
            }

            ReCreate();
            return 0; // nothing found
        }

        public IMarkPoint GetItem(int id)
        {
            if (CurrentItem != null && ((IMarkPoint)CurrentItem).Id == id)
                return (IMarkPoint)CurrentItem; // cursor still has the item doesnt need to go to the database

            // then its the original database
            Type t;
            if (current_position > 0)
                t = Iter.Current.GetType();
            else
            {
                // before the first item: take the type from the first item of the source
                IEnumerator e = Source.GetEnumerator();
                t = e.MoveNext() ? e.Current.GetType() : null;
                (e as IDisposable)?.Dispose();
                if (t == null)
                    return null;
            }
            return Viewmodel.GetPoint(id, t);
        }

        public int GetNewPosAtEnd()
        {
            return Viewmodel.GetNewPos(Parent);
        }

        public void InsertAtPos(int pos, int count)
        {
            Viewmodel.InsertAtPos(Parent, pos, count);
        }
    }

    public class CursorMark : Cursor
    {
        // the categorie
        public Categorie Categorie { get; set; }


        public CursorMark(IEnumerable enumerable, ViewModel _viemodel, Categorie _categorie)
        {
            Viewmodel = _viemodel;
            Categorie = _categorie;
            Source = enumerable;
            ReCreate();
        }

        public override int Save(object item)
        {
            return Viewmodel.SaveMark((IMark)item);
        }

        public int SetPositionId(int id)
        {
            if (Iter == null)
                return 0; // oops

            // Id 0 belongs to unsaved marks, so it is never searched.
            if (id == 0)
                return 0; // oops

            if (CurrentItem != null && ((IMark)CurrentItem).Id == id)
                return CurrentPosition;

            Iter = Source.GetEnumerator();
            current_position = 0;
            while (Iter.MoveNext())
            {
                current_position++;
                if (((IMark)Iter.Current).Id == id) // its the first one
                    return current_position; // record found
            }

            ReCreate();
            return 0; // nothing found
        }

        public IMark GetItem(int id)
        {
            if (CurrentItem != null && ((IMark)CurrentItem).Id == id)
                return (IMark)CurrentItem; // cursor still has the item doesnt need to go to the database

            // then its the original database
            return Viewmodel.GetMark(id, Categorie.Datatype);
        }
    }
}
