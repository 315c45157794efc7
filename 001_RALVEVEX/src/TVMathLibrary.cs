/*
 * Exposes native math routines through an IDisposable wrapper. Each method forwards its arguments,
 * in order, to a Module1.TVMathLibrary_* function and returns that function's float result
 * unchanged. The native object comes from SetCorePointer and is released through
 * Module1.DeleteMathLibrary on replacement or on Dispose.
 */
using System;
using System.Runtime.InteropServices;
namespace RALVEVEX
{
    public class TVMathLibrary : System.IDisposable
    {
        /// <summary>
        /// Null until SetCorePointer runs; ReleaseCore resets it so the delete runs only once.
        /// </summary>
        private unsafe CTVMathLibrary* pMathLibrary;

        /// <summary>
        /// The previous pointer is released before pCore is stored, so pCore must be a different
        /// object.
        /// </summary>
        public unsafe void SetCorePointer(RALVEVEX.CTVMathLibrary* pCore)
        {
            if (this.pMathLibrary != null)
            {
                Module1.DeleteMathLibrary(this.pMathLibrary, 1u);
            }
            this.pMathLibrary = pCore;
        }

        public unsafe RALVEVEX.CTVMathLibrary* GetCorePointer()
        {
            return this.pMathLibrary;
        }

        /// <summary>
        /// Reads the first four bytes of the native object as an int; SetIndex writes them.
        /// </summary>
        public unsafe int GetIndex()
        {
            return *(int*)this.pMathLibrary;
        }

        public unsafe void SetIndex(int iIndex)
        {
            *(int*)this.pMathLibrary = iIndex;
        }

        public unsafe float GetDistance2D(float fX1, float fY1, float fX2, float fY2)
        {
            return Module1.TVMathLibrary_GetDistance2D(this.pMathLibrary, fX1, fY1, fX2, fY2);
        }

        public unsafe float GetDistance3D(float fX1, float fY1, float fZ1, float fX2, float fY2, float fZ2)
        {
            return Module1.TVMathLibrary_GetDistance3D(this.pMathLibrary, fX1, fY1, fZ1, fX2, fY2, fZ2);
        }

        /// <summary>
        /// Takes X and Z, not X and Y, and forwards them in that order.
        /// </summary>
        public unsafe float Direction2Ang(float fX, float fZ)
        {
            return Module1.TVMathLibrary_Direction2Ang(this.pMathLibrary, fX, fZ);
        }

        public unsafe float Deg2Rad(float fAngleInDegrees)
        {
            return Module1.TVMathLibrary_Deg2Rad(this.pMathLibrary, fAngleInDegrees);
        }

        public unsafe float Rad2Deg(float fAngleInRadians)
        {
            return Module1.TVMathLibrary_Rad2Deg(this.pMathLibrary, fAngleInRadians);
        }

        /// <summary>
        /// Arguments keep the y-then-x order: ATan2(1, 0) sends fY = 1 and fX = 0.
        /// </summary>
        public unsafe float ATan2(float fY, float fX)
        {
            return Module1.TVMathLibrary_ATan2(this.pMathLibrary, fY, fX);
        }

        public unsafe float ASin(float fX)
        {
            return Module1.TVMathLibrary_ASin(this.pMathLibrary, fX);
        }

        public unsafe float ACos(float fX)
        {
            return Module1.TVMathLibrary_ACos(this.pMathLibrary, fX);
        }

        public unsafe float ATan(float fX)
        {
            return Module1.TVMathLibrary_ATan(this.pMathLibrary, fX);
        }

        /// <summary>
        /// Releases with the same 1u argument as SetCorePointer, then nulls the field.
        /// </summary>
        private unsafe void ReleaseCore()
        {
            if (this.pMathLibrary != null)
            {
                Module1.DeleteMathLibrary(this.pMathLibrary, 1u);
            }
            this.pMathLibrary = default(RALVEVEX.CTVMathLibrary*);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseCore();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
