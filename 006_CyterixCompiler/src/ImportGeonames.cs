using ClipperLib;
using LanraVia;
using LanraVia.Cyterix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;

namespace CyterixCompiler
{
	/// <summary>
	/// Imports a tab-separated gazetteer dump as Pois, one per line; bad lines are counted in
	/// _errors instead of stopping the import.
	/// </summary>
	public class ImportGeonames : IProjectImporter
	{
		DateTime _start;
		int _total;
		int _shapes;
		int _errors;

		long _id;

		VectorMap _vecMap;

		Dictionary<string, StyleTags> _styleTags = null;
		TagMappingEx _tagMapping = null;
		RenderThemeEx _renderThemeex = null;
		ReportProgressDelegate _reportProgress;

		public ImportGeonames(Dictionary<string, StyleTags> styletags, VectorMap vecmap, TagMappingEx tagmapping, RenderThemeEx renderthemeex)
		{
			_vecMap = vecmap;
			_styleTags = styletags;
			_tagMapping = tagmapping;
			_renderThemeex = renderthemeex;
		}

		public string Summary
		{
			get
			{
				return String.Format("Done in time {0}, Shapes {1}, Errors {2}", LanraVia.Geo.Units.ToStringDuration(DateTime.Now - _start), _shapes.ToString("0,0"), _errors.ToString("0,0"));
			}
		}

		public void Import(string file, ReportProgressDelegate reportprogress)
		{
			_reportProgress = reportprogress;

			_start = DateTime.Now;

			// https://dotnetcoretutorials.com/2017/06/26/reading-text-file-fast-c-streamreader-memory-efficient/
			// nema header, sve razdvojeno na TAB, komentari počinju sa #

			_vecMap.Connection.Execute("BEGIN TRANSACTION");

			long fileSizeInBytes = new FileInfo(file).Length;

			using (StreamReader sr = new StreamReader(file))
			{
				string line;
				long read = 0;
				while ((line = sr.ReadLine()) != null)
				{
					ImportPoi(line);

					// Progress uses characters read against file bytes; line breaks and multibyte
					// text make it inexact, so it may not reach 100.
					read += line.Length;

					float percent = (float)read / (float)fileSizeInBytes * 100;
					if (!_reportProgress("Import shapes", eReportStatus.progress, (int)percent))
						throw new Exception("Cancelled");
				}
			}

			_vecMap.Connection.Execute("COMMIT TRANSACTION");
		}

		void ImportPoi(string line)
		{
			// nema header, sve razdvojeno na TAB, komentari počinju sa #

			// najpasti su US nazivi
			//19959	Ouxy	Ouxy		50.1160000	9.0332000	S	SPNG	DE			3		Europe/Berlin	2016-09-18
			//2988720	Frejus	Frejus	Frejus	43.4333300	6.7333300	S	RCRSR	FR			0		Europe/Paris	2016-09-18
			//2996278	Floréal	Floreal		-20.1833300	57.4833300	V	FRST	MU			0		Indian/Mauritius	2016-09-18
			//2974455	Fleurus	Fleurus		50.4833300	4.5500000	P	PPL	BE		WLG		16096	134		Europe/Brussels	2016-09-18
			//6809479	Abū Hudriyah	Abu Hudriyah		29.9333300	31.3333300	P	PPL	EG	07	65		88093		None	Africa/Cairo	2016-10-10
			//6433687	Colegio	Colegio		9.9166700	-84.0833300	P	PPL	CR	SJ	322		87195		None	America/Costa_Rica	2016-10-10
			//6555491	Confluencia	Confluencia		-1.7666700	-78.6000000	P	PPL	EC	M	1303		402110		None	America/Guayaquil	2016-10-10
			//5950497	Ketchikan	Ketchikan	Cetakan,Кічикан,Кечикан,Кэтчикэн,Ketskhikan,ケチカン,캐치칸,큐칙킨,케치칸	55.3341700	-131.6461200	P	PPLA2	US	AK	130		7467		None	America/Juneau	2016-12-05
			//4099452	Norcross	Norcross		33.9412200	-84.2135000	P	PPL	US	GA	135	121	17216		Norcross,Norcross,Норкросс	America/New_York	2016-06-09
			//2991042	Franqueses del Vallès, les	Franqueses del Vallès, les	Franqueses del Valles	41.6333300	2.3166700	P	PPL	ES	CT	B		15622	167		Europe/Madrid	2016-03-01

			try
			{
				string[] s = line.Split('\t');

				// nema Geonames text fajlova sa manje od 19 stupaca
				if (s != null && s.Length < 5)
					return;

				string fclass = s[6].Trim();
				string fcode = s[7].Trim();
				string countrycode = s[8].Trim();

				StyleTags sd = AddStyleTag(fclass, fcode);
				if (sd != null)
				{
					string name = s[1].Trim();
					string asciiname = s[2].Trim();
					string alternatenames = s[3].Trim();

					// Label is the name, with the ASCII form appended as "en=" when it differs.
					string display_name = !String.IsNullOrEmpty(name) ? name : asciiname;
					if (!String.IsNullOrEmpty(asciiname) && asciiname != display_name)
						display_name = display_name + "\nen=" + asciiname;


					string info = countrycode;
					if (!String.IsNullOrEmpty(alternatenames))
					{
						// iz alternatenames postavi na prvo mjesto info
						List<string> names = alternatenames.Split(',').Where(a => a != name && a != asciiname).ToList();
						names.Insert(0, countrycode);
						info = String.Join(",",names);
					}

					// 428236	Lagune d`Aby	Lagune d`Aby	Lagune	5.333330	-3.93333	S	FLTU	CI			0		Africa/Abidjan	2012-11-28
					// 33.0.-37.0000	229.1830	Vereda Breñas	Vereda Brenas			S	TRL	ES	29			0		Atlantic/Canary	2012-10-20

					float lat = LanraVia.Geo.Units.StringToSingle(s[4]);
					float lon = LanraVia.Geo.Units.StringToSingle(s[5]);

					// ponekad u GN dataset uđe string bez koordinata !!!!!!!!!!!!!!
					if (HelperX.IsBetween(lat, -90, 90) && HelperX.IsBetween(lon, -360, 380))
					{ 
						Poi p = new Poi()
						{
							Id = int.Parse(s[0]),
							Label = display_name,
							Info = info,
							Lat = lat,
							Lon = lon,
							StyleId = sd.Id,
							Z = sd.Z0
						};

						_vecMap.AddPoi(p);
						_shapes++;
					}
				}
			}
			catch (Exception)
			{
				_errors++;
			}
		}

		/// <summary>
		/// Style key combines feature class and code, for example "featureclass=P,featurecode=PPL".
		/// </summary>
		StyleTags AddStyleTag(string featureclass, string featurecode)
		{
			string tags = String.Format("featureclass={0},featurecode={1}", featureclass, featurecode);

			float? z = _tagMapping.GetMinZoom(tags + ",", "pois");
			if (z != null)
			{
				if (_styleTags.ContainsKey(tags))
				{
					_styleTags[tags].Count++;
					return _styleTags[tags];
				}
				else
				{
					StyleTags st = new StyleTags()
					{
						Id = _styleTags.Count + 1,
						Count = 1,
						Z0 = z.Value,
						Z1 = _tagMapping.GetMaxZoom(tags, "pois"),
						Tags = tags,
					};

					_styleTags.Add(tags, st);
					return st;
				}
			}
			else
				return null; // ne ubacuj ga , _tagMapping ga ne koristi
		}
	}
}
