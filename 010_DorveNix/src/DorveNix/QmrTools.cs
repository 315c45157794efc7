/*
 * Builds Itinero router databases (.qmr) from OSM files. The public CompileQmrMulti turns the
 * flags into a vehicle list and builds either one database from all inputs or one per input. The
 * private overload loads the data, optionally adds a contracted graph per vehicle, and serialises
 * the result to a file named by OutFile. Progress goes through the supplied delegate, whose false
 * return cancels before a contraction, and failures come back as the returned text instead of as
 * exceptions.
 */
using Itinero;
using Itinero.IO.Osm;
using Itinero.Profiles;
using OsmSharp.Streams;
using LanraVia;
using LanraVia.Geo;
using LanraVia.Localization;
using LanraVia.Navi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Vehicle = Itinero.Osm.Vehicles.Vehicle;

namespace DorveNix
{
    public class QmrTools
    {
        public static async Task<string> CompileQmrMulti(List<string> infiles, string outpath, bool car, bool overland, bool walk, bool bicycle, bool contract, bool join, LanraVia.ReportProgressDelegate progress)
        {
            List<Itinero.Profiles.Vehicle> vehicles = new List<Itinero.Profiles.Vehicle>();
            if (car)
            {
                // Car and overland come from embedded Lua scripts run by DynamicVehicle, while
                // pedestrian and bicycle use Itinero's built-in vehicles; the array order is car,
                // overland, pedestrian, bicycle.
                string carstr = LanraVia.HelperX.ReadTextFromResource("DorveNix.Vehicles.car_lanravia.lua", typeof(QmrTools).GetTypeInfo().Assembly);
                vehicles.Add(new DynamicVehicle(carstr));
            }
            if (overland)
            {
                string carstr = LanraVia.HelperX.ReadTextFromResource("DorveNix.Vehicles.car_overland_lanravia.lua", typeof(QmrTools).GetTypeInfo().Assembly);
                vehicles.Add(new DynamicVehicle(carstr));
            }

            if (walk)
            {
                string pedestrian = LanraVia.HelperX.ReadTextFromResource("DorveNix.Vehicles.pedestrian.lua", typeof(QmrTools).GetTypeInfo().Assembly);
                vehicles.Add(Vehicle.Pedestrian);
            }
            if (bicycle)
            {
                string bicycle_dynamic = LanraVia.HelperX.ReadTextFromResource("DorveNix.Vehicles.bicycle.lua", typeof(QmrTools).GetTypeInfo().Assembly);
                vehicles.Add(Vehicle.Bicycle);
            }
            Itinero.Profiles.Vehicle[] vehiclesarray = vehicles.ToArray();

            string result = "";
            if (join)
            {
                result = await CompileQmrMulti(infiles, outpath, vehiclesarray, contract, progress);
            }
            else
            {
                // Compiled separately, several inputs can't share one .qmr path, so its folder is
                // used and each output gets a generated name; a single input keeps the given file
                // name.
                string fileoutpath = (infiles.Count > 1 && outpath.EndsWithCaseInvariant(".qmr")) ? (Path.GetDirectoryName(outpath) ?? "") : outpath;
                foreach (string filename in infiles)
                {
                    string result1 = await CompileQmrMulti(new List<string>() { filename }, fileoutpath, vehiclesarray, contract, progress);
                    // Each result is appended as its own line, so the caller gets one line per
                    // input.
                    LanraVia.HelperX.AddLine(ref result, result1);
                }
            }
            return result;
        }


        private static async Task<string> CompileQmrMulti(List<string> infiles, string outpath, Itinero.Profiles.Vehicle[] vehiclesarray, bool contract, LanraVia.ReportProgressDelegate progress)
        {
            string result = "";
            try
            {
                await Task.Run(() =>
                {
                    // Example: one input, two vehicles and contract set gives 2 + 2 = 4, matching
                    // one read, two contraction and one save message.
                    int steps = 2 * infiles.Count + (contract ? vehiclesarray.Length : 0) * infiles.Count;
                    int step = 0;

                    bool allowInlets = true;
                    bool nodesPreserved = false;
                    RouterDb routerDb = new RouterDb(5000.0f);

                    List<StreamWithProgress> files = new List<StreamWithProgress>();
                    List<OsmStreamSource> sources = new List<OsmStreamSource>();
                    foreach (string filename in infiles)
                    {
                        // Each input is wrapped so that reading reports progress; the streams stay
                        // open until LoadOsmData has consumed them.
                        StreamWithProgress f = new StreamWithProgress(File.OpenRead(filename), progress, string.Format("{0}/{1} - reading {2}", ++step, steps, filename));
                        files.Add(f);
                        sources.Add(new PBFOsmStreamSource(f.Stream));
                    }
                    routerDb.LoadOsmData(sources.ToArray(), nodesPreserved, allowInlets, vehiclesarray);

                    // Disposed only after loading, because LoadOsmData reads from these streams.
                    foreach (StreamWithProgress f in files)
                    {
                        f.Dispose();
                    }
                    GC.Collect();

                    if (contract)
                    {
                        foreach (Itinero.Profiles.Vehicle vehicle in vehiclesarray)
                        {
                            // A false return from the delegate cancels before the next
                            // contraction; the lambda returns early, so no output file is written
                            // and the result is the cancelled text.
                            if (!progress(string.Format("{0}/{1} - add contraction {2}", ++step, steps, vehicle.Name), LanraVia.eReportStatus.Processing, 0))
                            {
                                result = AppResources.TextCancelled;
                                return;
                            }

                            // One contracted graph is added per vehicle, built on its fastest
                            // profile.
                            routerDb.AddContracted(vehicle.Fastest(), allowInlets);
                            GC.Collect();
                        }
                    }

                    progress("Saving " + outpath, LanraVia.eReportStatus.Processing, 0);
                    string outfilename = OutFile(outpath, infiles, contract);
                    // FileMode.Create overwrites an existing output file.
                    using (StreamWithProgress fs = new StreamWithProgress(new FileInfo(outfilename).Open(FileMode.Create), progress, string.Format("{0}/{1} - saving {2}", ++step, steps, outfilename)))
                    {
                        routerDb.Serialize(fs.Stream);
                    }
                    long filesize = new FileInfo(outfilename).Length;

                    progress("", LanraVia.eReportStatus.Done, 0);

                    result = "Ok, " + outfilename + ", size "  + Units.FormatSizeMem(filesize);
                });
            }
            catch (Exception ex)
            {
                progress("", LanraVia.eReportStatus.Error, 0);
                result = LanraVia.HelperX.CreateExeptionMessage(ex, true);
            }
            GC.Collect();
            return result;
        }

        private static void TestRb1(RouterDb routerDb, Itinero.Profiles.Vehicle[] vehiclesarray)
        {
            List<Profile> profs = routerDb.GetSupportedProfiles().ToList();
            List<Itinero.Profiles.Vehicle> vehs = routerDb.GetSupportedVehicles().ToList();
            List<string> profprofs = routerDb.GetContractedProfiles().ToList();
        }

        /// <summary>
        /// A .qmr root is used unchanged; otherwise the name comes from the inputs:
        /// germany-latest.osm.pbf loses .pbf as its extension, then -latest.osm, and the
        /// proper-cased base gets _c.qmr or _nc.qmr inside root.
        /// </summary>
        private static string OutFile(string root, List<string> files, bool contracted)
        {
            if (root.EndsWithCaseInvariant(".qmr"))
                return root;
            IEnumerable<string> files2 = from f in files select Path.GetFileNameWithoutExtension(f).Replace("-latest.osm", "").ToProperCase(true);
            // Joined inputs give their names separated by hyphens.
            string infilenames = string.Join("-", files2);
            string outfilename = infilenames + (contracted ? "_c" : "_nc") + ".qmr";
            return Path.Combine(root, outfilename);
        }
    }

}
