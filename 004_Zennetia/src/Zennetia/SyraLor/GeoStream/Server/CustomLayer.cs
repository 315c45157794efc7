using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>A column of a custom data layer: its name and type.</summary>
    [JSONSerializable]
    public class CustomDataColumn
    {
        [Serialize] public string Name { get; set; }
        [Serialize] public ColumnType Type { get; set; }
    }

    /// <summary>A searchable index of a custom data layer, on one column.</summary>
    [JSONSerializable]
    public class Index
    {
        [Serialize] public string Name { get; set; }
        [Serialize] public CustomDataColumn Column { get; set; }
    }

    /// <summary>A table of a custom data layer with its columns.</summary>
    [JSONSerializable]
    public class CustomDataTable
    {
        [Serialize] public string Name { get; set; }
        [Serialize] public CustomDataColumn[] Columns { get; set; }
    }

    /// <summary>How a custom data layer is described to clients (and by them when uploading one).</summary>
    [JSONSerializable]
    public class CustomLayer
    {
        [Serialize] public string Name { get; set; }
        [Serialize, OptionalMember] public string DisplayName { get; set; }
        [Serialize, OptionalMember] public string DatasetHash { get; set; }
        [Serialize, OptionalMember] public string LastUpdate { get; set; }
        [Serialize, OptionalMember] public string ReverseGeocodeTableName { get; set; }
        [Serialize, OptionalMember] public string FormatString { get; set; }
        [Serialize, OptionalMember] public BoundingBox BoundingRegion { get; set; }
        [Serialize, OptionalMember] public Index DefaultIndex { get; set; }
        [Serialize, OptionalMember] public Index[] Indices { get; set; }
        [Serialize, OptionalMember] public CustomDataColumn[] Columns { get; set; }
        [Serialize, OptionalMember] public CustomDataTable[] Tables { get; set; }
    }

    /// <summary>A page of the features a custom data layer query found.</summary>
    [JSONSerializable]
    public class QueryResult
    {
        [Serialize] public object value;
        [Serialize] public QueryType condition;
        [Serialize] public string DisplayColumn;
        [Serialize] public GISObject[] result;
        [Serialize] public int Count;
        [Serialize] public int FirstResult;
        [Serialize] public int TotalResults;
        [Serialize] public CustomDataColumn[] Columns;
    }
}
