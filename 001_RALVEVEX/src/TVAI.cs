using System.Security;
using System;
using RALVEVEX;

namespace RALVEVEX
{
   ///<summary>
   /// TVAI class. This class is used to manage 3D tools for AIs, it encapsulate the a* algorithm.
   ///</summary>
   public unsafe class TVAI :IDisposable
   {
       /// <summary>
       /// Native engine object this wrapper owns; it is deleted by SetCorePointer and ReleaseCore,
       /// so it must not also be deleted elsewhere.
       /// </summary>
       private unsafe CTVAI *pAI;
       public unsafe void SetCorePointer(CTVAI *pCore)
       {
        // Taking a new core pointer deletes the one held before, so handing the same pointer back
        // in would delete it and then keep it.
        if(pAI != null)
           CTVAI.Delete(pAI);
        pAI = pCore;
       }
       public unsafe CTVAI *GetCorePointer()
       {
        return pAI;
       }
       public unsafe int GetIndex()
       {
        // Reads the first 32 bits of the native object as its index; this needs a non-null core
        // pointer.
        return *(int*)pAI;
       }
       public unsafe void SetIndex(int iIndex)
       {
        *(int*)pAI = iIndex;
       }

       /// <Summary> Initialize the grid system </Summary>
       public unsafe bool InitGridSystem(int iWidth, int iHeight)
       {
        return(pAI->InitGridSystem(iWidth,  iHeight));
       }

       /// <Summary> Set the weight of a grid element </Summary>
       public unsafe void SetGridWeight(int iWeight, int iX, int iY)
       {
        pAI->SetGridWeight( iWeight,  iX,  iY);
       }

       /// <Summary> Gets the weight of a grid element </Summary>
       public unsafe int GetGridWeight(int iX, int iY)
       {
         return(pAI->GetGridWeight( iX,  iY));
       }

       /// <Summary> Create the node graph of the grid system </Summary>
       public unsafe void SetGridParameters()
       {
        // The parameterless form allows diagonal moves.
        pAI->SetGridParameters(true);
       }

       /// <Summary> Create the node graph of the grid system </Summary>
       public unsafe void SetGridParameters(bool bAllowDiagonal)
       {
        pAI->SetGridParameters(bAllowDiagonal);
       }

       /// <Summary> Initialize the Node system </Summary>
       public unsafe bool InitNodeSystem()
       {
        return(pAI->InitNodeSystem());
       }

       /// <Summary> Add a new node </Summary>
       public unsafe int AddNode(float fX, float fY, float fZ)
       {
        // The four-argument form with a weight of 1.
        return(pAI->AddNode( fX,  fY,  fZ,  1));
       }

       /// <Summary> Add a new node </Summary>
       public unsafe int AddNode(float fX, float fY, float fZ, float fWeight)
       {
         return(pAI->AddNode( fX,  fY,  fZ,  fWeight));
       }

       /// <Summary> Remove a node </Summary>
       public unsafe void RemoveNode(int iIndex)
       {
        pAI->RemoveNode(iIndex);
       }

       /// <Summary> Set the weight of a node </Summary>
       public unsafe void SetNodeWeight(int iIndex, float fWeight)
       {
        pAI->SetNodeWeight( iIndex,  fWeight);
       }

       /// <Summary> Gets the weight of a node </Summary>
       public unsafe float GetNodeWeight(int iIndex)
       {
        return(pAI->GetNodeWeight(iIndex));
       }

       /// <Summary> Enable / Disable a node </Summary>
       public unsafe void EnableNode(int iIndex, bool bEnable)
       {
        pAI->EnableNode( iIndex,  bEnable);
       }

       /// <Summary> Checks whether a node is enabled or not </Summary>
       public unsafe bool IsNodeEnabled(int iIndex)
       {
        return(pAI->IsNodeEnabled(iIndex));
       }

       /// <Summary> Create the node graph </Summary>
       public unsafe void CreateNodeGraph()
       {
        // The parameterless form uses world collision when building the graph.
        pAI->CreateNodeGraph(true);
       }

       /// <Summary> Create the node graph </Summary>
       public unsafe void CreateNodeGraph(bool bUseWorldCollision)
       {
        pAI->CreateNodeGraph(bUseWorldCollision);
       }

       /// <Summary> Set parameters for the node graph creation </Summary>
       public unsafe void SetNodeSystemParameters(float fNodeSearchRadius, float fMaxAltitudeChange)
       {
        pAI->SetNodeSystemParameters(fNodeSearchRadius, fMaxAltitudeChange);
       }

       /// <Summary> Gets the number of nodes </Summary>
       public unsafe int GetNodeCount()
       {
         return(pAI->GetNodeCount());
       }

       /// <Summary> Destroys the system </Summary>
       public unsafe void Destroy()
       {
        pAI->Destroy();
       }

       /// <Summary> Save the system to file</Summary>
       public unsafe bool Save(String sDatasource)
       {
        // The native copy of the string is freed after the call, so the native side must not keep
        // the pointer it is given.
        sbyte *sDataSourceStr = Module1.ConvertStringToChar(sDatasource);
        bool bResult = pAI->Save(sDataSourceStr);
        if(sDataSourceStr != null)
           Module1.Delete(sDataSourceStr);
        return(bResult);
       }

       /// <Summary> Load the system from file</Summary>
       public unsafe bool Load(String sDatasource)
       {
        sbyte *sDataSourceStr = Module1.ConvertStringToChar(sDatasource);
        bool bResult = pAI->Load(sDataSourceStr);
        if(sDataSourceStr != null)
           Module1.Delete(sDataSourceStr);
        return(bResult);
       }

       /// <Summary> Set the position of a node </Summary>
       public unsafe void SetNodePosition(int iNode, float fX, float fY, float fZ)
       {
        pAI->SetNodePosition(iNode, fX, fY, fZ);
       }

       /// <Summary> Remove a link between 2 nodes </Summary>
       public unsafe void RemoveNodeLink(int iNode1, int iNode2)
       {
        pAI->RemoveNodeLink(iNode1, iNode2);
       }

       /// <Summary> Add a link between 2 nodes </Summary>
       public unsafe void AddNodeLink(int iNode1, int iNode2)
       {
        pAI->AddNodeLink( iNode1,  iNode2);
       }

       /// <Summary> Sets a tag on the AI system </Summary>
       public unsafe void SetTag(String sTag)
       {
        sbyte *sTagStr = Module1.ConvertStringToChar(sTag);
        pAI->SetTag(sTagStr);
        if(sTagStr != null)
           Module1.Delete(sTagStr);
       }

      /// <Summary> Sets a 32 bits user data on the Object. </Summary>
       public unsafe void SetUserData(int i32bitsUserData)
       {
        pAI->SetUserData(i32bitsUserData);
       }

      /// <Summary> Gets the 32 bits user data of the Object. </Summary>
       public unsafe int GetUserData()
       {
        return(pAI->GetUserData());
       }

       /// <Summary> Gets the tag of the AI system </Summary>
       public unsafe String GetTag()
       {
        String sTag = null;
        // The returned string is a managed copy; the native tag buffer is not freed here.
        sTag = Module1.ConvertCharToString(pAI->GetTag());
        return(sTag);
       }

       private unsafe void ReleaseCore()
       {
        // Pointer is cleared after deletion so that a second Dispose call does nothing.
        if(pAI != null)
           CTVAI.Delete(pAI);
        pAI = null;
       }

       protected virtual void Dispose(bool bDisposing)
       {
        // Native memory is only released on an explicit Dispose; there is no finalizer, so an
        // undisposed wrapper keeps its native object.
        if (bDisposing)
           {
            ReleaseCore();
           }
       }

       // Implement IDisposable.
       public void Dispose()
       {
           Dispose(true);
           // GC.SuppressFinalize only matters if a derived class adds a finalizer.
           GC.SuppressFinalize(this);
       }
    }
}
