/*
 * Wraps any object of type T so it can be passed where an IMarkEx is expected. The interface
 * members are plain auto-properties or getter-only properties left at their defaults, and Save
 * does nothing. The constructor sets only MarkObject; Mark stays null until assigned. ToString is
 * delegated to the wrapped object.
 */
using LanraVia.Geo;
using LanraVia.Maps;
using System;

namespace LanraVia.Db
{
    public class ObjectEx<T> : IMarkEx
    {
        public ObjectEx(T markobject)
        {
            MarkObject = markobject;
        }

        public T MarkObject { get;  set;  }

        #region IMarkEx
        public EnumsConsts.eDatatypes Datatype { get; }

        public IMark Mark { get; set; }

        public ViewModel Viewmodel { get; set; }

        public bool IsReadOnly {get;}

        public Segments Track { get; set; }

        public LocationArea BoundingBox { get; }

        public LanraVia.Cyterix.VectorMap VectorMap { get; set; }

        public bool Hidden { get; set; }
        public string Name2 { get; set; }
        public bool NeedRecalc { get; set; }
        public long ID { get; set; }

        public LocationVector Vector { get; set; }

        public IMarkEx Clone
        {
            get;
        }

        public Coordinate Startpoint
        {
            get;
        }

        public MouseHit MouseHit { get; set; }

        public void SetVectorStart(Coordinate coo)
        {
        }

        #endregion
        public override string ToString()
        {
            // Needs a non-null MarkObject.
            return MarkObject.ToString();
        }
        public int CompareTo(object obj)
        {
            // Uses Mark rather than MarkObject, so Mark must be set, and the other object must be
            // a MapEx.
            return this.Mark.Name.CompareTo((obj as MapEx).Mark.Name);
        }

        public void Save(bool full_save)
        {
        }
    }
}
