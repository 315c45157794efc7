/*
 * Mirrors three native structs. The first holds link classification inputs: routes per class tile,
 * a rectangular area, and three short export switches for raw, R-tree and WKT output. The second
 * holds the route class, radius and index count of classification data. The third holds route
 * calculation counters such as links evaluated and constraint reruns.
 */
namespace Zennetia.SyraLor.Internal
{
    [MakeNativeStruct("routing/linkclassification/linkclassifierparams.h", "LinkClassifierParams")]
    public struct LinkClassifierParams
    {
        public uint RoutesPerClassTile;
        public Rectangle Area;
        public short RawExport;
        public short RtreeExport;
        public short WktExport;
    }

    [MakeNativeStruct("routing/network/new_classification_data_gen.h", "NewClassificationData")]
    public struct NewClassificationData
    {
        public int RouteClass;
        public int Radius;
        public int NumIndexes;
    }
}

namespace Zennetia.SyraLor.Internal.Routing
{
    [MakeNativeStruct("routing/routecalcinfo_gen.h", "RouteCalcInfo")]
    internal struct RouteCalcInfo
    {
        public int LinksEvaluated;
        public int Universes;
        public int Appearances;
        public int ConstraintReruns;
    }
}
