/*
 * Contract for file importers: import with progress reporting, then a summary.
 */
using LanraVia;

namespace CyterixCompiler
{
	interface IProjectImporter
	{
		void Import(string file, ReportProgressDelegate reportprogress);

		string Summary { get; }
	}
}
