using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace TorneLio.Db
{
    /// <summary>
    /// This is a forward-only enumerator over Source that counts positions from 1. Position 0 means
    /// it sits before the first item. Moving backwards restarts the enumeration from the beginning.
    /// </summary>
    public abstract class Cursor
    {
        internal const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
        internal IEnumerable Source;
        internal IEnumerator Iter;
        internal int current_position;
        internal int mCount = 0;

        /// <summary>  **************************************************************
        /// Save the actual viewer item
        /// </summary>
        /// <returns>
        /// Returns 1 when item saved, 0 if an error has occured</returns>   
        public abstract int Save(object item);

        public ViewModel Viewmodel { get; set; }

        /// <summary>
        /// A value of 0 means there is no current item, and CurrentItem then returns null.
        /// </summary>
        public int CurrentPosition { get { return current_position; } }

        /// <summary>  **********************************************************
        /// Set the cursor to the given position.
        /// </summary>
        /// <param name="cursor_position"></param>
        /// <returns>
        /// true - the position was available
        /// false - the position was not available </returns>
        public bool SetPosition(int cursor_position)
        {
            // Iter is null once SetFieldValue has run. After that, positioning fails until the
            // cursor is rebuilt.
            if (Iter == null) return false;
            if (cursor_position == CurrentPosition)
                return true;
            // The enumerator cannot move backwards, so going back means restarting at position 0
            // and walking forward again.
            if (cursor_position < CurrentPosition)
                ReCreate();

            // Stops at the end of the source, so a position beyond Count is reported as false.
            while (CurrentPosition < cursor_position && Iter.MoveNext())
                current_position++;

            // When the walk hits the end first, the cursor stays on the last item. It does not go
            // back to where it was before the call.
            return current_position == cursor_position;
        }

        internal void ReCreate()
        {
            Iter = Source.GetEnumerator();
            current_position = 0;
        }

        /// <summary>
        /// Iter.Current has to be valid here, because its runtime type tells the view model which
        /// kind of item to delete. If the cursor sits at position 0, Current is undefined.
        /// </summary>
        public int DeleteItem(int id)
        {
            int ret = Viewmodel.DeleteItem(id, Iter.Current.GetType());
            // On success the cursor is reset to position 0, so the caller must position it again.
            if (ret == 1) { mCount = 0; ReCreate(); }
            return ret;
        }
        public int DeleteItems(List<int> ids)
        {
            int ret = 0;
            if (ids != null && ids.Count > 0)
            {
                // The type is taken once, from the current item, and used for every id in the
                // list.
                Type t = Iter.Current.GetType();
                foreach (int ID in ids)
                    ret += Viewmodel.DeleteItem(ID, t);

                // ret is the sum of the per-item results, so a partial success still resets the
                // cursor.
                if (ret > 0)
                {
                    mCount = 0;
                    ReCreate();
                }
            }
            return ret;
        }

        public int Count
        {
            get
            {
                // Zero counts as "not computed yet", so an empty source is walked again on every
                // call. A delete clears the cached value. Reading Count resets the cursor to
                // position 0.
                if (mCount == 0)
                {
                    ReCreate();
                    while (Iter.MoveNext()) mCount++;
                    ReCreate();
                }
                return mCount;
            }
        }

        public object CurrentItem
        {
            get { return current_position > 0 ? Iter.Current : null; }
        }

        /// <summary>
        /// Sets the fieldvalue of the current or a given item
        /// </summary>
        /// <param name="fieldname"></param>
        /// <param name="value"></param>
        /// <param name="item"></param>
        public bool SetFieldValue(string fieldname, object value, object item = null)
        {
            bool ret = false;
            // With no item given, the current item is used. Reflection looks only at public
            // instance properties.
            if (item == null) item = CurrentItem;
            if (item != null)
            {
                PropertyInfo pinf = item.GetType().GetProperty(fieldname, flags);
                if (pinf != null)
                {
                    pinf.SetValue(item, value, null);
                    // The item is saved right after the change. KillMe then sets Iter to null and
                    // the position to 0, so further positioning fails until the cursor is rebuilt.
                    Save(item);
                    KillMe();
                    ret = true;
                }
            }
            return ret;
        }


        public object GetFieldValue(string fieldname, object item = null)
        {
            object ret = null;
            if (item == null) item = CurrentItem;
            if (item != null)
            {
                PropertyInfo pinf = item.GetType().GetProperty(fieldname, flags);
                if (pinf != null)
                    ret = pinf.GetValue(item, null);
            }
            return ret;
        }

        private void KillMe()
        {
            Iter = null;
            current_position = 0;
        }

    }
}
