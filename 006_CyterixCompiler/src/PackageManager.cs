/*
 * Builds a .qmp package in the output folder. An existing file of that name is deleted first, then
 * the library PackageManager creates the package, with PacketManagerAllData supplying file access.
 * Errors reach the caller unchanged.
 */
using LanraVia;
using LanraVia.Db;
using LanraVia.Packages;
using LanraVia.Cyterix;
using System;
using System.IO;
using System.Threading.Tasks;

namespace CyterixCompiler
{
	public class PackageManager
	{
		public static async Task CreateQmp(string output_path, string name, BoundingBox bb, ReportProgressDelegate reportprogress)
		{
			try
			{
				string qmpfile = Path.Combine(output_path, name + ".qmp");
				reportprogress("----------------------------------------------", eReportStatus.Nothing, 0);
				reportprogress("Creating package " + qmpfile, eReportStatus.Nothing, 0);
				if (File.Exists(qmpfile))
				{
					File.Delete(qmpfile);
				}

				// Progress messages from package creation go straight to the caller's callback.
				LanraVia.Packages.PackageManager mgr = new LanraVia.Packages.PackageManager(new PacketManagerAllData(), reportprogress);
				await mgr.CreateSimple(output_path, name, bb);
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
