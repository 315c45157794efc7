/*
 * Helpers over RoutingNativeMethods for routing queries. ApplyAccessKeys copies a managed key
 * array into unmanaged memory and wraps it in a CustomRoutingAccessKeyList. It passes a pointer to
 * that list to the native setter and frees the block afterwards. QueryLinkInfo turns the native
 * integer result into a bool. CountInRectangle forwards a rectangle query with a per-link
 * callback. A lock-guarded free list lets PoolNode objects be rented and returned.
 */
using System;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using System.Runtime.InteropServices;

namespace Support
{
  internal class RoutingNativeBridge
  {
    [MakeNativeStruct("CustomRoutingAccessKeyList_gen.h", "CustomRoutingAccessKeyList")]
    public struct CustomRoutingAccessKeyList
    {
      [CustomNativeType("const uint32*")]
      public IntPtr AccessKeys;
      public int Length;
    }

    static PoolNode s_freeNodes;
    static int s_nodeCount;

    class PoolNode
    {
      public PoolNode NextNode;
      public IntPtr NativePointer = new IntPtr(0);
    }

    static object s_poolLock = new object();

    internal enum LinkOrder 
    {
      None = 0,
      Forward = 1,
      Reverse = 2,
    }

    static IntPtr BuildAccessKeyList(uint[] accessKeys, ref CustomRoutingAccessKeyList list)
    {
      // A null or empty array gives length 0 and no allocation, so the list holds IntPtr.Zero with
      // Length 0.
      int length = accessKeys == null? 0 : accessKeys.Length;

      IntPtr outAccessKeys = length == 0? IntPtr.Zero : NativeMemory.AllocGlobal(length * 4);

      try
      {
        for (var i = 0; i < length; ++i)
        {
          // Each key takes 4 bytes, written as its int bit pattern; three keys fill a 12-byte
          // block at offsets 0, 4 and 8.
          Marshal.WriteInt32(outAccessKeys, i * 4, (int)accessKeys[i]);
        }

        list = new CustomRoutingAccessKeyList { 
          AccessKeys = outAccessKeys,
          Length = length
        };
    
        return outAccessKeys;
      }
      catch
      {
        // On failure the block is freed here and IntPtr.Zero is returned, so the caller's finally
        // has nothing left to free.
        if(length > 0)
        {
          NativeMemory.FreeGlobal(outAccessKeys);
        }
        return IntPtr.Zero;
      }

    }

    [StructLayout(LayoutKind.Sequential, Size = 0x24)]
    struct NativeFeatureQuery 
    {
      public Rectangle Bounds;
      public FeatureInfo Feature;
      public UInt16 Flags;
      public UInt16 Index;
      public uint Id;
      public uint Tag;
    }

    internal static unsafe void ApplyAccessKeys(IntPtr handle, uint[] accessKeys)
    {
      var list = new CustomRoutingAccessKeyList();
      IntPtr accessPtr = BuildAccessKeyList(accessKeys, ref list);
      
      try
      {

        // The list and the block it points to must stay valid for the whole call; the finally
        // frees the block only after the call returns.
        RoutingNativeMethods.SetCustomRoutingAccessKeys(handle, &list);
      }
      finally
      {
        if(accessPtr != IntPtr.Zero)
        {
          NativeMemory.FreeGlobal(accessPtr);
        }
      }

    }

    internal static bool QueryLinkInfo(FeatureInfo feature, uint id, ref GBMarshalHelper.gb_address address, uint[] accessKeys, ref int resultStreetWidth, uint numAccessKeys) 
    {
      return RoutingNativeMethods.QueryLinkInfo(feature, id, ref address, accessKeys, ref resultStreetWidth, numAccessKeys) != 0;
    }

    internal static bool QueryLinkInfo(FeatureInfo feature, uint id, ref GBMarshalHelper.gb_address address, uint[] accessKeys, ref int resultStreetWidth) 
    {
      UInt32 numAccessKeys = 0;
      
      if(accessKeys != null)
      {
        // The count passed is half the array length; for example, 6 entries give 3, and a null
        // array gives 0.
        numAccessKeys = (uint)accessKeys.Length / 2;
      }
      return QueryLinkInfo(feature, id, ref address, accessKeys, ref resultStreetWidth, numAccessKeys);
    }

    static PoolNode RentNode() 
    {
      PoolNode head, res;
      lock (s_poolLock) 
      {
        // Reuses the head of the free list when there is one; otherwise a new node is created and
        // counted in s_nodeCount.
        if(s_freeNodes != null) 
        {
          head = s_freeNodes;
          s_freeNodes = head.NextNode;
          res = head;
        } 
        else 
        {
          s_nodeCount++;
          res = new PoolNode();
        }
      }
      return res;
    }

    static unsafe void ReturnNode(PoolNode node, NativeFeatureQuery* query) 
    {
      lock (s_poolLock) 
      {
        // The node records the query pointer and is pushed onto the head of the free list, under
        // the same lock RentNode uses.
        node.NativePointer = new IntPtr(query);
        node.NextNode = s_freeNodes;
        s_freeNodes = node;
      }
    }

    internal static int CountInRectangle(Zennetia.SyraLor.Rectangle bounds, RouteLinkCallback callback) 
    {
      return RoutingNativeMethods.QueryStreetLinksWithinRectangle(ref bounds, callback, IntPtr.Zero);
    }
  }
}
