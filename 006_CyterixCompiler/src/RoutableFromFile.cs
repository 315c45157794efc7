/*
 * Compiles a routable .qmr file from a .pbf source through QmrTools, using the four routing
 * contracts stored in the current project. Any other source extension only produces an error
 * message.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Cyterix;
using DorveNix;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyterixCompiler
{
	public class RoutableFromFile
	{
		public static async Task CreateQmr(string qmrfile, string sourcefile, List<string> gmgfiles, string userlua, Project current, ReportProgressDelegate reportprogress)
		{
			// The extension is lowercased before the comparison, so ".PBF" also qualifies.
			if (Path.GetExtension(sourcefile).ToLower() == ".pbf")
			{
				// The wrapper drops messages that contain "%" and forwards the rest with progress
				// 0; it always returns true, so the compile cannot be cancelled through it.
				ReportProgressDelegate report = new ReportProgressDelegate((m, s, p) =>
				{
					if (!m.Contains("%"))
					{
						reportprogress(m, s, 0);
					}
					return true;
				});
				reportprogress("----------------------------------------------", eReportStatus.Nothing, 0);
				reportprogress("Compiling routable " + qmrfile, eReportStatus.Nothing, 0);
				string answ = await QmrTools.CompileQmrMulti(new List<string>() { sourcefile },
					qmrfile,
					current.ContractCarFastest, current.ContractCarOverlandFastest, current.ContractPedestrianFastest, current.ContractBicycleFastest,
					true, false,
					report);
				// The string returned by the compile is reported as a plain message.
				reportprogress(answ, eReportStatus.Nothing, 0);
				return;
			}
			else
			{
				reportprogress("----------------------------------------------", eReportStatus.Nothing, 0);
				reportprogress("Can't compile routable from " + sourcefile, eReportStatus.Error, 0);
				return;
			}
		}
	}
}
