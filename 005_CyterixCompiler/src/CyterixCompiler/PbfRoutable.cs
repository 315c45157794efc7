/*
 * Compiles one or more OpenStreetMap PBF files into an Itinero router database and serialises it
 * to the .qmr file. The project flags pick which vehicles are loaded and which contracted graphs
 * are added. The progress delegate is polled between steps, and a false return aborts with a
 * "Cancelled" exception. Progress starts at 10, rises by 10 per contracted profile and jumps to 90
 * for writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Itinero;
using Itinero.IO.Osm;
using Itinero.Osm.Vehicles;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Cyterix;

namespace CyterixCompiler
	{
	public class PbfRoutable
		{
		public static void CreateQmr(string qmrfile, List<string> pbffiles, Project current, ReportProgressDelegate reportprogress)
			{
				try
					{
						reportprogress("----------------------------------------------", eReportStatus.Nothing);
						reportprogress("Compiling routable " + qmrfile, eReportStatus.Nothing);

						DateTime start = DateTime.Now;

						RouterDb db = new RouterDb(5000f);

						List<Vehicle> loadVehicles = new List<Vehicle>();
						// Car is added once even when both car flags are set. Each vehicle whose
						// profile is contracted later is loaded here.
						if (current.ContractCarOverlandFastest)
							loadVehicles.Add(Vehicle.CarOverland);
						if (current.ContractCarFastest || current.ContractCarShortest)
							loadVehicles.Add(Vehicle.Car);
						if (current.ContractBicycleFastest)
							loadVehicles.Add(Vehicle.Bicycle);
						if (current.ContractPedestrianFastest)
							loadVehicles.Add(Vehicle.Pedestrian);
						// With no flag set there is nothing to route, so the call fails before
						// reading any file.
						if (loadVehicles.Count == 0)
							throw new Exception("please check at least one vehicle type");

						int perc = 10;


						// All files load into the same database, and their progress reports stay
						// at 10.
						foreach (string path in pbffiles)
							{
								if (!reportprogress("loading " + path, eReportStatus.Info, perc))
									throw new Exception("Cancelled");

								using (FileStream fileStream = new FileInfo(path).OpenRead())
									{
										db.LoadOsmData(fileStream, loadVehicles.ToArray());
									}
							}

						//calculate contraction hierarchies
						if (current.ContractCarOverlandFastest)
							{
								// With all five flags set, the reports run 20, 30, 40, 50, 60
								// before the jump to 90.
								perc += 10;
								if (!reportprogress("ContractCarOverlandFastest", eReportStatus.Info, perc))
									throw new Exception("Cancelled");
								db.AddContracted(Vehicle.CarOverland.Fastest());
							}

						if (current.ContractCarFastest)
							{
								perc += 10;
								if (!reportprogress("ContractCarFastest", eReportStatus.Info, perc))
									throw new Exception("Cancelled");
								db.AddContracted(Vehicle.Car.Fastest());
							}

						if (current.ContractCarShortest)
							{
								perc += 10;
								if (!reportprogress("ContractCarShortest", eReportStatus.Info, perc))
									throw new Exception("Cancelled");
								db.AddContracted(Vehicle.Car.Shortest());
							}

						if (current.ContractBicycleFastest)
							{
								perc += 10;
								if (!reportprogress("ContractBicycle", eReportStatus.Info, perc))
									throw new Exception("Cancelled");
								// The bicycle graph uses the balanced profile, while the other
								// vehicles use fastest or shortest.
								db.AddContracted(new Bicycle().Balanced());
							}

						if (current.ContractPedestrianFastest)
							{
								perc += 10;
								if (!reportprogress("ContractPedestrianFastest", eReportStatus.Info, perc))
									throw new Exception("Cancelled");
								db.AddContracted(Vehicle.Pedestrian.Fastest());
							}

						if (!reportprogress("writing file", eReportStatus.Info, 90))
							throw new Exception("Cancelled");

						// Create overwrites an existing file. The file size is read back after the
						// stream closes, for the final report.
						using (FileStream stream = new FileInfo(qmrfile).Open(FileMode.Create, FileAccess.ReadWrite))
							{
								db.Serialize(stream);
							}
						long size = new FileInfo(qmrfile).Length;

						reportprogress("Done  " + Units.FormatSizeMem(size, Units.eSizeUnit.Auto) + "  " + Units.ToStringDuration(DateTime.Now - start),
							eReportStatus.Done);
					}
				catch (Exception)
					{
						throw;
					}
			}
		}
	}
