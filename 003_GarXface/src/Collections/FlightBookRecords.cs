/*
 * Presents a native flight-book record list as an enumerable .NET collection by passing the stored
 * list pointer to pClSTL functions. Reads return a new FlightBookRecord wrapper around the element
 * pointer from FlightBookRecordList_at. Writes and additions pass each record's GetInternalPtr
 * result to the native side. The nested Enumerator keeps a reference to the owning collection and
 * asks for the native size again on every step.
 */
using System;
using System.Collections;
using GarXface4;
using System.Runtime.CompilerServices;

namespace GarXface.Collections
{
  // FlightBookRecords Collection Class
  public class FlightBookRecords : IEnumerable
  {
    unsafe internal FlightBookRecords( FlightBookRecordList* pLst )
    {
      m_pLst = pLst;
    }

    internal FlightBookRecords(){}

    public unsafe  int Count
    {
      get 
      {
        // The native size is cast to int before it is returned.
        return ( int ) pClSTL.GxList_size( ( GxList* ) m_pLst );
      }
    }

    unsafe public FlightBookRecord this[ int index ]
    {
      get 
      {
        if( index >= pClSTL.GxList_size(  ( GxList* ) m_pLst ) )
          throw new IndexOutOfRangeException();
        return new FlightBookRecord( pClSTL.FlightBookRecordList_at( m_pLst, ( uint ) index ) );

      }
      set
      {
        if( index >= pClSTL.GxList_size(  ( GxList* ) m_pLst ) )
          throw new IndexOutOfRangeException();

        // Writes value into the element already at index through FlightBookRecord_Assign, so the
        // list's size stays the same.
        pClSTL.FlightBookRecord_Assign( pClSTL.FlightBookRecordList_at( m_pLst, ( uint ) index ), value.GetInternalPtr() );
      }
    }

    unsafe public void Remove(int index)
    {
      if( index >= pClSTL.GxList_size( ( GxList* ) m_pLst ) )
        throw new IndexOutOfRangeException();

      // Removes the element at index through the GxList view of the list, so later elements move
      // down one position.
      pClSTL.GxList_erase( ( GxList* ) m_pLst, ( uint ) index );
    }

    unsafe public void Add(FlightBookRecord newObject)
    {
      pClSTL.FlightBookRecordList_push_back( m_pLst, newObject.GetInternalPtr() );
    }


    unsafe public void Insert(int index, FlightBookRecord newObject)
    {
      pClSTL.FlightBookRecordList_insert( m_pLst, ( uint ) index, newObject.GetInternalPtr() );
    }

    unsafe public void Clear()
    {
      pClSTL.GxList_clear( ( GxList* ) m_pLst );
    }

    public virtual IEnumerator GetEnumerator ()
    {
      return new Enumerator( this );
    }

    public class Enumerator : IEnumerator
    {
      private int index;
      private FlightBookRecords m_pLst;
      
      public Enumerator( FlightBookRecords pLst )
      {
        m_pLst = pLst;
        // -1 means the enumerator sits before the first element, so the first MoveNext lands on
        // index 0.
        index = -1;
      }
      
      unsafe public virtual object Current
      {
        get
        {
          // Throws InvalidOperationException before the first MoveNext and once index reaches the
          // size; with 2 records, index 2 throws.
          if (index > -1)
          {
            int pos = index;
            if (pos < pClSTL.GxList_size(  ( GxList* ) m_pLst.m_pLst ) )
            {
              return new FlightBookRecord( pClSTL.FlightBookRecordList_at( m_pLst.m_pLst, ( uint ) pos ) );
            }
          }
          throw new InvalidOperationException();
        }
      }
      
      public virtual void Reset()
      {
        index = -1;
      }
      
      unsafe public virtual bool MoveNext()
      {
        // Advances first and then compares with the current size, so with 2 records the calls
        // return true, true, false.
        index ++;
        return (index < pClSTL.GxList_size(  ( GxList* ) m_pLst.m_pLst ) );
      }
    }

    /// <summary>
    /// Typed pointer to the native list, cast to GxList* for the size, erase and clear calls.
    /// </summary>
    unsafe private FlightBookRecordList* m_pLst;

  }


}
