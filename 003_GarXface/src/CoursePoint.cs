using System;
using System.Runtime.InteropServices;

namespace GarXface
{
    /// <summary>
    /// A point of a course (a summit, a turn, water ...). In unmanaged this class is represented by
    /// GarXface4::CoursePoint.
    /// </summary>
    public unsafe class CoursePoint : IDisposable
    {
        public enum CoursePointTypes
        {
            /// <summary>
            /// Type casts these by number, so their order must stay the same as the native
            /// CoursePointTypes.
            /// </summary>
            Generic, Summit, Valley, Water, Food, Danger, Left, Right, Straight
        }

        private GarXface4.CoursePoint* m_pPoint;
        private bool m_bCreatedInternal;

        /// <summary>
        /// The native point is constructed in a block taken from the global heap.
        /// m_bCreatedInternal false makes Dispose destroy and free it.
        /// </summary>
        public CoursePoint()
        {
            m_pPoint = Module1.CoursePointCreate((GarXface4.CoursePoint*)Marshal.AllocHGlobal(sizeof(GarXface4.CoursePoint)));
            m_bCreatedInternal = false;
        }

        /// <summary>
        /// This wraps a point whose memory this object does not own. m_bCreatedInternal true keeps
        /// Dispose from destroying or freeing it.
        /// </summary>
        internal CoursePoint(GarXface4.CoursePoint* pPoint)
        {
            m_pPoint = pPoint;
            m_bCreatedInternal = true;
        }

        internal GarXface4.CoursePoint* GetInternalPtr()
        {
            return m_pPoint;
        }

        public string Name
        {
            get { return new String(Module1.CoursePointGetName(m_pPoint)); }
            set
            {
                // StringToHGlobalAnsi gives zero for a null value, so setting null leaves the name
                // unchanged.
                IntPtr p = Marshal.StringToHGlobalAnsi(value);
                if (p != IntPtr.Zero)
                {
                    Module1.CoursePointSetName(m_pPoint, (sbyte*)p);
                    Marshal.FreeHGlobal(p);
                }
            }
        }

        /// <summary>Index of the course the point belongs to.</summary>
        public uint CourseIndex
        {
            get { return Module1.CoursePointGetCourseIndex(m_pPoint); }
            set { Module1.CoursePointSetCourseIndex(m_pPoint, value); }
        }

        /// <summary>Time of the track point the course point lies on.</summary>
        public uint TrackPointTime
        {
            get { return Module1.CoursePointGetTrackPointTime(m_pPoint); }
            set { Module1.CoursePointSetTrackPointTime(m_pPoint, value); }
        }

        public CoursePointTypes Type
        {
            get { return (CoursePointTypes)Module1.CoursePointGetType(m_pPoint); }
            // The cast is by number and relies on both enumerations keeping the same order.
            set { Module1.CoursePointSetType(m_pPoint, (GarXface4.CoursePoint.CoursePointTypes)value); }
        }

        public override string ToString()
        {
            return Name;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only points made by the public constructor are released. The native destructor must
            // run before the block is freed.
            if (disposing && !m_bCreatedInternal && m_pPoint != null)
            {
                Module1.CoursePointDestroy(m_pPoint);
                Marshal.FreeHGlobal((IntPtr)m_pPoint);
                m_pPoint = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
