/*
 * Wraps an IMark with geometry and runtime state: bounding box, track segments, owning view model,
 * datatype, hidden and read-only flags, a vector with a settable start, and a mouse-hit record.
 */
using LanraVia.Geo;
using LanraVia.Maps;
using System;

namespace LanraVia.Db
{
    public interface IMarkEx
    {
        LocationArea BoundingBox { get;  }

        Segments Track { get; set; }

        IMark Mark { get; set; }
        ViewModel Viewmodel { get; set; }
        EnumsConsts.eDatatypes Datatype { get; }

        void Save(bool full_save);

        bool NeedRecalc { get; set; }

        bool Hidden { get; set; }
        bool IsReadOnly { get; }

        string Name2 { get; set; }

        /// <summary>
        /// ID is 64-bit, separate from the int Id on IMark.
        /// </summary>
        Int64 ID { get; set; }

        void SetVectorStart(Coordinate coo);

        LocationVector Vector { get; set; }

        IMarkEx Clone { get; }

        Coordinate Startpoint { get; }

        MouseHit MouseHit { get; set; }


    }



}
