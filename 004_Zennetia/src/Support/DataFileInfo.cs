/*
 * Records where a repository file was created and from what: the constructor reads the host name,
 * the first IPv4 address and the repository's metadata, and puts "not found" in place of empty
 * values. ToJSON and FromJSON round-trip those nine strings. SendCreationNotification posts a JSON
 * string supplied by the caller to a configured service, with retries.
 */
using System.Text;
using System.Windows.Forms; 
using Zennetia.SyraLor;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Text.RegularExpressions;
using Zennetia.SyraLor.Serialization;

namespace Support
{
	class DataFileInfo : IJSONSerializable
	{
		const string NotFound = "not found";

		string date;
		string machineName;
		string machineIP;
		string filePath;
		string fileType;
		string vendor;
		string country;
		string quarter;
		string fileSpecificData;

		public DataFileInfo(Zennetia.SyraLor.Repositories.SimpleRepository repository)
		{
			Date = DateTime.Now.ToString();
			var hostEntry = Dns.GetHostEntry(Dns.GetHostName());
			MachineName = ValueOrNotFound(hostEntry.HostName);

			foreach (var address in hostEntry.AddressList)
			{
				// Takes the first IPv4 address only. If the host has none, MachineIP is left null
				// rather than "not found".
				if (address.AddressFamily.ToString() == "InterNetwork")
				{
					MachineIP = ValueOrNotFound(address.ToString());
					break;
				}
			}

			FilePath = ValueOrNotFound(repository.FileName);
			// Takes the text after the last dot, so "/d/roads.map" gives "map". A path with no dot
			// gives -1 + 1 = 0, so the whole path is returned.
			FileType = ValueOrNotFound(FilePath.Substring(FilePath.LastIndexOfAny(".".ToCharArray()) + 1));
			Vendor = ValueOrNotFound(repository.CopyrightString);
			if (repository.Countries.Length > 0)
			{
				Country = ValueOrNotFound(repository.Countries[0].ToString());
			}
			else if (repository.HasGlobalData)
			{
				Country = "Global";
			}
			else
			{
				Country = "Unknown";
			}
			Quarter = GetQuarter(repository);
			// This must run after Vendor and Country are set, because ExtractFileSpecificData
			// filters on both.
			FileSpecificData = ValueOrNotFound(ExtractFileSpecificData(repository.ToString()));
		}

		public string Date
		{
			get
			{
				return date;
			}

			private set
			{
				date = value;
			}
		}

		public string MachineName
		{
			get
			{
				return machineName;
			}

			private set
			{
				machineName = value;
			}
		}

		public string MachineIP
		{
			get
			{
				return machineIP;
			}

			private set
			{
				machineIP = value;
			}
		}

		public string FilePath
		{
			get
			{
				return filePath;
			}

			private set
			{
				filePath = value;
			}
		}

		public string FileType
		{
			get
			{
				return fileType;
			}

			private set
			{
				fileType = value;
			}
		}

		public string Vendor
		{
			get
			{
				return vendor;
			}

			private set
			{
				vendor = value;
			}
		}

		public string Country
		{
			get
			{
				return country;
			}

			private set
			{
				country = value;
			}
		}

		public string Quarter
		{
			get
			{
				return quarter;
			}

			private set
			{
				quarter = value;
			}
		}

		public string FileSpecificData
		{
			get
			{
				return fileSpecificData;
			}

			set
			{
				fileSpecificData = value;
			}
		}

		public string JSONName => "__createdDataFileInfo";

		public JSONObject ToJSON()
		{
			return new JSONObject
			{
				{ "Date", Date },
				{ "MachineName", MachineName },
				{ "MachineIP", MachineIP },
				{ "FilePath", FilePath },
				{ "FileType", FileType },
				{ "Vendor", Vendor },
				{ "Country", Country },
				{ "Quarter", Quarter },
				{ "FileSpecificData", FileSpecificData },
			};
		}

		/// <summary>
		/// Missing keys become empty strings, not "not found" as in the constructor.
		/// </summary>
		public void FromJSON(JSONObject source)
		{
			Date = source.Get("Date", string.Empty);
			MachineName = source.Get("MachineName", string.Empty);
			MachineIP = source.Get("MachineIP", string.Empty);
			FilePath = source.Get("FilePath", string.Empty);
			FileType = source.Get("FileType", string.Empty);
			Vendor = source.Get("Vendor", string.Empty);
			Country = source.Get("Country", string.Empty);
			Quarter = source.Get("Quarter", string.Empty);
			FileSpecificData = source.Get("FileSpecificData", string.Empty);
		}

		private string GetQuarter(Zennetia.SyraLor.Repositories.SimpleRepository repository)
		{
			// VendorVersion wins when present. Otherwise Version is parsed into a quarter, and
			// with neither the result stays "not found".
			var result = NotFound;

			if (!string.IsNullOrEmpty(repository.VendorVersion))
			{
				result = repository.VendorVersion;
			}
			else if (!string.IsNullOrEmpty(repository.Version))
			{
				result = ParseQuarterFromVersion(repository.Version);
			}

			return result;
		}

		private string ParseQuarterFromVersion(string version)
		{
			try
			{
				var result = string.Empty;
				// Expects a first space-separated token like "a/5/b" and returns the third slash
				// field plus a quarter from the month, so 5 gives "b.2". Months of 13 and above
				// get no suffix. Too few fields or a non-numeric month land in the catch and
				// return "not found".
				var datePart = version.Split(new[] { ' ' })[0];
				var dateParts = datePart.Split(new[] { '/' });
				result = dateParts[2];
				var month = int.Parse(dateParts[1]);
				if (month < 4)
				{
					result += ".1";
				}
				else if (month < 7)
				{
					result += ".2";
				}
				else if (month < 10)
				{
					result += ".3";
				}
				else if (month < 13)
				{
					result += ".4";
				}

				return result;
			}
			catch
			{ }

			return NotFound;
		}

		private string ExtractFileSpecificData(string repositoryName)
		{
			var parts = new List<string>();

			foreach (var part in repositoryName.Split('_'))
			{
				// Keeps the underscore parts that do not contain Vendor, do not equal Country and
				// hold no digit. With Vendor "V" and Country "EU", "V_EU_Roads_R7" gives "Roads".
				if (!part.Contains(Vendor) && part != Country && !Regex.IsMatch(part, "\\d"))
				{
					parts.Add(part);
				}
			}

			return string.Join("_", parts.ToArray());
		}

		private string ValueOrNotFound(string value)
		{
			var result = string.Empty;

			if (value != null && value.Length > 0)
			{
				result = value;
			}
			else
			{
				result = NotFound;
			}

			return result;
		}

		public void SendCreationNotification(string json)
		{
			// Makes up to six POSTs. Each failure, including a non-success status raised by
			// GetResponse, is swallowed and followed by a 10-second sleep, even after the last
			// attempt. A success breaks out of the loop.
			const int maxAttempts = 6;
			for (int attempt = 0; attempt < maxAttempts; ++attempt)
			{
				try
				{
					HttpWebRequest request = (HttpWebRequest) WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["RepositoryServiceUrl"] ?? "http://repository-service.example:5050/repository_creation_notification");
					request.ContentType = "application/json; charset=utf-8";
					request.Method = "POST";
					// The length is the UTF-8 byte count without a preamble, which matches what
					// the default StreamWriter writes.
					request.ContentLength = new UTF8Encoding(false).GetByteCount(json);

					using (var writer = new System.IO.StreamWriter(request.GetRequestStream()))
					{
						writer.Write(json);
					}

					// Getting and disposing the response completes the request. The body is
					// ignored.
					using (request.GetResponse())
					{
					}
				}
				catch
				{
					Thread.Sleep(10000);
					continue;
				}

				break;
			}
		}
	}
}
