/*
 * Contract for importing one file with progress reporting, then exposing a summary.
 */
using LanraVia;

namespace CyterixCompiler
{
    internal interface IProjectImporter
    {
        void Import(string file, ReportProgressDelegate reportprogress);

        string Summary { get; }
    }
}
