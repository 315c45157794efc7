/*
 * Wraps a native table query pointer: it reads the query's feature mask and table name and writes
 * a feature array into it. The name is resolved once and cached, and SetFeatures converts each
 * feature with the query's own allocator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennetia.SyraLor.Mapping;
namespace Zennetia.SyraLor.Repositories
{
public class TableQuery
{
    private string m_tableName;
    unsafe private NativeTableQuery* m_ptr;

    unsafe internal TableQuery(NativeTableQuery* nativeObj)
    {
        m_ptr = nativeObj;
    }

    unsafe public FeatureType FeatureTypeMask
    {
        get { return m_ptr->m_featureMask; }
    }

    public bool WantPolygons
    {
        get { return (FeatureTypeMask & FeatureType.Polygon) != 0; }
    }

    public bool WantLines
    {
        get { return (FeatureTypeMask & FeatureType.Line) != 0; }
    }

    public bool WantPoints
    {
        get { return (FeatureTypeMask & FeatureType.Point) != 0; }
    }

    unsafe public string TableName
    { get {
        // A null result is not cached, so resolution repeats on the next read.
        if(m_tableName == null)
            m_tableName = StringUtil.ResolveSyraLorString(m_ptr->m_tableName);
        return m_tableName; } }

    unsafe internal void SetFeatures(IEnumerable<GISObject> features)
    {
        // Reuses an IList directly; any other sequence is copied once so Count and indexing work
        // without enumerating it again.
        var flist = features as IList<GISObject> ?? new List<GISObject>(features);

        // The pointer array takes sizeof(IntPtr) bytes per feature, so 3 features in a 64-bit
        // process need 24 bytes. The count is stored before the loop because the loop reads it
        // back as its bound, and with zero features the loop does not run.
        m_ptr->m_features = (GBMarshalHelper.NativeFeature**)GBMarshalHelper.Alloc(m_ptr->m_alloc, sizeof(IntPtr) * flist.Count);
        m_ptr->m_numFeatures = flist.Count;

        for (var i = 0; i < m_ptr->m_numFeatures; i++)
            m_ptr->m_features[i] = flist[i].ToNative(m_ptr->m_alloc);
    }
}
}
