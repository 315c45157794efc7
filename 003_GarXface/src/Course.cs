using System;
using System.Runtime.InteropServices;

namespace GarXface
{
    /// <summary>
    /// A course. In unmanaged this class is represented by GarXface4::Course; an instance made with
    /// the public constructor owns its record, one made from a list entry borrows it.
    /// </summary>
    public unsafe class Course : IDisposable
    {
        private GarXface4.Course* m_pCourse;
        private bool m_bCreatedInternal;

        public Course()
        {
            m_pCourse = Module1.CourseCreate((GarXface4.Course*)Marshal.AllocHGlobal(sizeof(GarXface4.Course)));
            m_bCreatedInternal = false;
        }

        internal Course(GarXface4.Course* pCourse)
        {
            m_pCourse = pCourse;
            m_bCreatedInternal = true;
        }

        internal GarXface4.Course* GetInternalPtr()
        {
            return m_pCourse;
        }

        /// <summary>The number the device gave the course; 0 until it has been sent.</summary>
        public uint Id
        {
            get { return Module1.CourseGetId(m_pCourse); }
        }

        public uint Index
        {
            get { return Module1.CourseGetIndex(m_pCourse); }
            set { Module1.CourseSetIndex(m_pCourse, value); }
        }

        public string Name
        {
            get { return new String(Module1.CourseGetName(m_pCourse)); }
            set
            {
                IntPtr p = Marshal.StringToHGlobalAnsi(value);
                if (p != IntPtr.Zero)
                {
                    Module1.CourseSetName(m_pCourse, (sbyte*)p);
                    Marshal.FreeHGlobal(p);
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !m_bCreatedInternal && m_pCourse != null)
            {
                Module1.CourseDestroy(m_pCourse);
                Marshal.FreeHGlobal((IntPtr)m_pCourse);
                m_pCourse = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
