using System;
using System.Runtime.InteropServices;

namespace RALVEVEX
{
    /// <summary>
    /// The TVNode class is the ancestor of any class hanging in the scene graph:
    /// TVMesh, TVBone, TVCamera, TVLight, TVSoundSource and TVAttachPoint inherit from it.
    /// </summary>
    public class TVNode : IDisposable
    {
        ///  <summary>
        ///  DLL to C# interface
        ///  </summary>
        unsafe private CTVNode* pNode = null;

        /// <summary>
        /// Set low level node core.
        /// </summary>
        public unsafe void SetCorePointer(CTVNode* pCore)
        {
            // Release previous instance if any
            if (pNode != null)
            {
                // Deletes the old native node before taking the new pointer, so this wrapper owns
                // only one core at a time. A caller that passes the pointer it already holds gets
                // it deleted and then stored again, leaving a dangling pointer.
                CTVNodeFuncWrapper.TV_DELETE(pNode);
            }

            // Set new core instance
            pNode = pCore;
        }

        /// <summary>
        /// Get low level node core.
        /// </summary>
        public unsafe CTVNode* GetCorePointer()
        {
            // Hands out the raw core with ownership kept here. The pointer goes stale once this
            // object is disposed or SetCorePointer replaces it, so callers must not hold it past
            // either.
            return pNode;
        }

        /// <summary>
        /// Gets the object index.
        /// </summary>
        /// <returns>node index </returns>
        public unsafe int GetIndex()
        {
            // Every call below passes pNode straight to the native side with no null check. After
            // Dispose sets pNode to null, any call hands null to the native wrapper.
            return CTVNodeFuncWrapper.GetIndex(pNode);
        }

        /// <summary>
        /// Sets the object index.
        /// </summary>
        /// <param name="iIndex"></param>
        public unsafe void SetIndex(int iIndex)
        {
            CTVNodeFuncWrapper.SetIndex(pNode, iIndex);
        }

        /// <summary>
        /// Sets this object's position.
        /// </summary>
        /// <param name="fX">The f X.</param>
        /// <param name="fY">The f Y.</param>
        /// <param name="fZ">The f Z.</param>
        public unsafe void SetPosition(float fX, float fY, float fZ)
        {
            // Position is set in absolute terms. MoveRelative is the call that moves along the
            // node's own axes.
            CTVNodeFuncWrapper.SetPosition(pNode, fX, fY, fZ);
        }

        /// <summary>
        /// Sets this object's rotation angle relative to the three axis.
        /// </summary>
        /// <param name="fRotationAngleX">The f rotation angle X.</param>
        /// <param name="fRotationAngleY">The f rotation angle Y.</param>
        /// <param name="fRotationAngleZ">The f rotation angle Z.</param>
        public unsafe void SetRotation(float fRotationAngleX, float fRotationAngleY, float fRotationAngleZ)
        {
            CTVNodeFuncWrapper.SetRotation(pNode, fRotationAngleX, fRotationAngleY, fRotationAngleZ);
        }

        /// <summary>
        /// Sets this object's scale factor.
        /// </summary>
        /// <param name="fX">The f X.</param>
        /// <param name="fY">The f Y.</param>
        /// <param name="fZ">The f Z.</param>
        public unsafe void SetScale(float fX, float fY, float fZ)
        {
            CTVNodeFuncWrapper.SetScale(pNode, fX, fY, fZ);
        }

        /// <summary>
        /// Moves this node in relative space. This means that the object moves according to its current angle. Example : rotating a mesh to 90¡ on the Y axis, and
        /// then calling MoveRelative with a FrontBack movement of 100 will move the object 100 units to the RIGHT. in other words, this function moves the object
        /// along THE RELATIVE AXIS SYSTEM attached to the object.
        /// </summary>
        /// <param name="fFrontBack">The f front back.</param>
        /// <param name="fUpDown">The f up down.</param>
        /// <param name="fLeftRight">The f left right.</param>
        public unsafe void MoveRelative(float fFrontBack, float fUpDown, float fLeftRight)
        {
            // Arguments go in front/back, up/down, left/right order, which is not X, Y, Z. With a
            // 90 degree Y rotation, a front/back value of 100 moves the node 100 units to the
            // right.
            CTVNodeFuncWrapper.MoveRelative(pNode, fFrontBack, fUpDown, fLeftRight);
        }

        /// <summary>
        /// Rotates the object on the X axis.
        /// </summary>
        /// <param name="fAngleX">The f angle X.</param>
        public unsafe void RotateX(float fAngleX)
        {
            // This overload always passes true for bRelative, so it matches RotateX(fAngleX,
            // true).
            CTVNodeFuncWrapper.RotateX(pNode, fAngleX, true);
        }

        /// <summary>
        /// Rotates the object on the X axis.
        /// </summary>
        /// <param name="fAngleX">The f angle X.</param>
        /// <param name="bRelative">If true, "relative rotation" is performed. When this flag is set to false, the "relative angle" for this node in relation to its mother node is calculated. Calculating this angle means processing the angle difference between this node (child), and its parent node. This is a matrix process, so this will always give the correct result, even if the two nodes are Father and child nodes.</param>
        public unsafe void RotateX(float fAngleX, [MarshalAs(UnmanagedType.U1)] bool bRelative)
        {
            // The U1 marshalling keeps the bool one byte wide to match the native flag. The other
            // bool parameters in this file use the same attribute.
            CTVNodeFuncWrapper.RotateX(pNode, fAngleX, bRelative);
        }

        /// <summary>
        /// Rotates the object on the Y axis.
        /// </summary>
        /// <param name="fAngleY">The f angle Y.</param>
        public unsafe void RotateY(float fAngleY)
        {
            // This overload always passes true for bRelative, as RotateX does.
            CTVNodeFuncWrapper.RotateY(pNode, fAngleY, true);
        }

        /// <summary>
        /// Rotates the object on the Y axis.
        /// </summary>
        /// <param name="fAngleY">The f angle Y.</param>
        /// <param name="bRelative">If true, "relative rotation" is performed. When this flag is set to false, the "relative angle" for this node in relation to its mother node is calculated. Calculating this angle means processing the angle difference between this node (child), and its parent node. This is a matrix process, so this will always give the correct result, even if the two nodes are Father and child nodes.</param>
        public unsafe void RotateY(float fAngleY, [MarshalAs(UnmanagedType.U1)] bool bRelative)
        {
            CTVNodeFuncWrapper.RotateY(pNode, fAngleY, bRelative);
        }

        /// <summary>
        /// Rotates the object on the Z axis.
        /// </summary>
        /// <param name="fAngleZ">The f angle Z.</param>
        public unsafe void RotateZ(float fAngleZ)
        {
            // This overload always passes true for bRelative, as RotateX does.
            CTVNodeFuncWrapper.RotateZ(pNode, fAngleZ, true);
        }

        /// <summary>
        /// Rotates the object on the Z axis.
        /// </summary>
        /// <param name="fAngleZ">The f angle Z.</param>
        /// <param name="bRelative">If true, "relative rotation" is performed. When this flag is set to false, the "relative angle" for this node in relation to its mother node is calculated. Calculating this angle means processing the angle difference between this node (child), and its parent node. This is a matrix process, so this will always give the correct result, even if the two nodes are Father and child nodes.</param>
        public unsafe void RotateZ(float fAngleZ, [MarshalAs(UnmanagedType.U1)] bool bRelative)
        {
            CTVNodeFuncWrapper.RotateZ(pNode, fAngleZ, bRelative);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight). SetParent works exactly like AttachTo, but the matrix of the child node is kept in its world matrix.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
        {
            // The short overload passes bKeepMatrix as true.
            CTVNodeFuncWrapper.AttachTo(pNode, eObjectType, iObjectIndex, iSubIndex, true);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight). SetParent works exactly like AttachTo, but the matrix of the child node is kept in its world matrix.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        /// <param name="bKeepMatrix">if set to <c>true</c> [b keep matrix].</param>
        public unsafe void AttachTo(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, [MarshalAs(UnmanagedType.U1)] bool bKeepMatrix)
        {
            CTVNodeFuncWrapper.AttachTo(pNode, eObjectType, iObjectIndex, iSubIndex, bKeepMatrix);
        }

        /// <summary>
        /// Sets the parent of this node. SetParent works exactly like AttachTo, but the matrix of the child node is kept in its world matrix.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) which is parent.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        public unsafe void SetParent(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
        {
            // No keep-matrix flag is passed here. The doc comment says SetParent keeps the child's
            // world matrix.
            CTVNodeFuncWrapper.SetParent(pNode, eObjectType, iObjectIndex, iSubIndex);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight) with the offset given in a position and a rotation angle. 
        /// SetParentEx works exactly like SetParent (the matrix of the child node is kept in its world matrix), but allows for an explicit offset
        /// to be set in the TV_NODE structure attached to each node.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex)
        {
            // All six offsets are zero. Each shorter overload fills the offsets it leaves out with
            // 0, so SetParentEx(t, i, s, 5) means translation X 5 and every other offset 0.
            CTVNodeFuncWrapper.SetParentEx(pNode, eObjectType, iObjectIndex, iSubIndex, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight) with the offset given in a position and a rotation angle. 
        /// SetParentEx works exactly like SetParent (the matrix of the child node is kept in its world matrix), but allows for an explicit offset
        /// to be set in the TV_NODE structure attached to each node.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        /// <param name="fTranslationOffsetX">The f translation offset X.</param>
        public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX)
        {
            // Only translation X is supplied. The other five offsets are zero.
            CTVNodeFuncWrapper.SetParentEx(pNode, eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight) with the offset given in a position and a rotation angle. 
        /// SetParentEx works exactly like SetParent (the matrix of the child node is kept in its world matrix), but allows for an explicit offset
        /// to be set in the TV_NODE structure attached to each node.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        /// <param name="fTranslationOffsetX">The f translation offset X.</param>
        /// <param name="fTranslationOffsetY">The f translation offset Y.</param>
        public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY)
        {
            // Translation X and Y are supplied. Z and all rotation offsets are zero.
            CTVNodeFuncWrapper.SetParentEx(pNode, eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, 0.0f, 0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight) with the offset given in a position and a rotation angle. 
        /// SetParentEx works exactly like SetParent (the matrix of the child node is kept in its world matrix), but allows for an explicit offset
        /// to be set in the TV_NODE structure attached to each node.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        /// <param name="fTranslationOffsetX">The f translation offset X.</param>
        /// <param name="fTranslationOffsetY">The f translation offset Y.</param>
        /// <param name="fTranslationOffsetZ">The f translation offset Z.</param>
        public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ )
        {
            // Only the rotation offsets default to zero.
            CTVNodeFuncWrapper.SetParentEx(pNode, eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, 0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight) with the offset given in a position and a rotation angle. 
        /// SetParentEx works exactly like SetParent (the matrix of the child node is kept in its world matrix), but allows for an explicit offset
        /// to be set in the TV_NODE structure attached to each node.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        /// <param name="fTranslationOffsetX">The f translation offset X.</param>
        /// <param name="fTranslationOffsetY">The f translation offset Y.</param>
        /// <param name="fTranslationOffsetZ">The f translation offset Z.</param>
        /// <param name="fRotationOffsetX">The f rotation offset X.</param>
        public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX )
        {
            // Rotation X is given. Rotation Y and Z default to zero.
            CTVNodeFuncWrapper.SetParentEx(pNode, eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, 0.0f, 0.0f);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight) with the offset given in a position and a rotation angle. 
        /// SetParentEx works exactly like SetParent (the matrix of the child node is kept in its world matrix), but allows for an explicit offset
        /// to be set in the TV_NODE structure attached to each node.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        /// <param name="fTranslationOffsetX">The f translation offset X.</param>
        /// <param name="fTranslationOffsetY">The f translation offset Y.</param>
        /// <param name="fTranslationOffsetZ">The f translation offset Z.</param>
        /// <param name="fRotationOffsetX">The f rotation offset X.</param>
        /// <param name="fRotationOffsetY">The f rotation offset Y.</param>
        public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY )
        {
            // Only rotation Z defaults to zero.
            CTVNodeFuncWrapper.SetParentEx(pNode, eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, 0.0f);
        }

        /// <summary>
        /// Attaches this node to another node (TVMesh, TVBone, TVAttachPoint or TVLight) with the offset given in a position and a rotation angle. 
        /// SetParentEx works exactly like SetParent (the matrix of the child node is kept in its world matrix), but allows for an explicit offset
        /// to be set in the TV_NODE structure attached to each node.
        /// </summary>
        /// <param name="eObjectType">Type of the e object (CONST_TV_NODETYPE) to which attach this node.</param>
        /// <param name="iObjectIndex">Index of the object.</param>
        /// <param name="iSubIndex">Sub index of the object.</param>
        /// <param name="fTranslationOffsetX">The f translation offset X.</param>
        /// <param name="fTranslationOffsetY">The f translation offset Y.</param>
        /// <param name="fTranslationOffsetZ">The f translation offset Z.</param>
        /// <param name="fRotationOffsetX">The f rotation offset X.</param>
        /// <param name="fRotationOffsetY">The f rotation offset Y.</param>
        /// <param name="fRotationOffsetZ">The f rotation offset Z.</param>
        public unsafe void SetParentEx(CONST_TV_NODETYPE eObjectType, int iObjectIndex, int iSubIndex, float fTranslationOffsetX, float fTranslationOffsetY, float fTranslationOffsetZ, float fRotationOffsetX, float fRotationOffsetY, float fRotationOffsetZ)
        {
            // Full form. Argument order is translation X, Y, Z, then rotation X, Y, Z.
            CTVNodeFuncWrapper.SetParentEx(pNode, eObjectType, iObjectIndex, iSubIndex, fTranslationOffsetX, fTranslationOffsetY, fTranslationOffsetZ, fRotationOffsetX, fRotationOffsetY, fRotationOffsetZ);
        }

        /// <summary>
        /// Gets the user data (a 32 bits value representing a pointer or a data)
        /// </summary>
        public unsafe int GetUserData()
        {
            // The value is a 32 bit int. Storing a pointer in it only holds when pointers are 32
            // bits wide.
            return CTVNodeFuncWrapper.GetUserData(pNode);
        }

        /// <summary>
        /// Sets the user data (a 32 bits value representing a pointer or a data)
        /// </summary>
        public unsafe void SetUserData(int i32BitsPointerOrData)
        {
            // The engine keeps this value opaque. Nothing here interprets it.
            CTVNodeFuncWrapper.SetUserData(pNode, i32BitsPointerOrData);
        }


        /// <summary>
        /// Gets the custom text associated with this node.
        /// </summary>
        public unsafe string GetTag()
        {
            // This is a nasty work around in order to return a C# string type.
            // The native char buffer is converted into a managed string. A null or empty result
            // depends on Module1.ConvertCharToString.
            return Module1.ConvertCharToString(CTVNodeFuncWrapper.GetTag(pNode));
        }

        /// <summary>
        /// Sets a custom text as tag to this node.
        /// </summary>
        /// <param name="sTag">The s tag.</param>
        public unsafe void SetTag(string sTag)
        {
            // The converted buffer is freed right after the native call, so the native side must
            // copy the tag rather than keep the pointer.
            sbyte* pCharTag = Module1.ConvertStringToChar(sTag);
            CTVNodeFuncWrapper.SetTag(pNode, pCharTag);
            // The null check lets Delete be skipped when conversion produced nothing, for example
            // for a null tag.
            if (pCharTag != null)
            {
                Module1.Delete(pCharTag);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Deletes the core once and then nulls it. Because of this, calling Dispose twice does not
        /// delete the same native node twice.
        /// </summary>
        unsafe private void ReleaseCore()
        {
            // Release DLL instance
            if (pNode != null)
            {
                CTVNodeFuncWrapper.TV_DELETE(pNode);
            }
            pNode = null;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native release happens only on the disposing path. The class declares no finalizer,
            // so an undisposed node leaves its native core alive.
            if (disposing)
            {
                // Release DLL instance
                ReleaseCore();
            }
        }

        /// <summary>
        /// Releases the low level node instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization has effect only if a derived class adds a finalizer.
            GC.SuppressFinalize(this);
        }
        #endregion
    }  
}
