/*
 * Exposes address formatting as JSON-RPC methods, each passing its address or country and culture
 * name straight to one shared formatter. The formatter is chosen once, when the type is first
 * used. It is built from the file named by the AddressFormat app setting, resolved against the
 * application root, when that file exists, and otherwise the default formatter is used.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Server
{
#pragma warning disable 1591

	[Unobfuscated]
	public class JSONAddressFormatter : JSONHandler
	{
		/// <summary>
		/// If reading the file or CreateFromConfig throws here, the type fails to initialize and
		/// every later use of it throws TypeInitializationException.
		/// </summary>
		static JSONAddressFormatter()
		{
			// We have a config specified address formatter?
			string address_formatter_file = ConfigurationManager.AppSettings["AddressFormat"];

			if (address_formatter_file != null)
			{
				// A rooted path in the setting is used as it stands, since Path.Combine returns
				// its second argument when that argument is rooted.
				string absolute_formatter_path = Path.Combine(HttpRuntime.AppDomainAppPath, address_formatter_file);
				
				// A setting that names a missing file falls back to the default formatter without
				// any error.
				if (File.Exists(absolute_formatter_path))
				{
					_formatter = AddressFormatter.CreateFromConfig(File.ReadAllText(absolute_formatter_path));
					return;
				}
			}

			// Failed to build one from the passed in address format config (or there was none) - use default
			_formatter = AddressFormatter.Default;
		}

		/// <summary>
		/// Set only by the static constructor and shared by every instance and call.
		/// </summary>
		private static IAddressFormatter _formatter;

		[Unobfuscated]
		[JsonRpcMethod("GetShortLineForm", false)]
		public string GetShortLineForm(IAddressData address, string cultureName)
		{
			return _formatter.GetShortLineForm(address, cultureName);
		}

		[Unobfuscated]
		[JsonRpcMethod("GetShortLineFormWithCity", false)]
		public string GetShortLineFormWithCity(IAddressData address, string cultureName)
		{
			return _formatter.GetShortLineFormWithCity(address, cultureName);
		}

		[Unobfuscated]
		[JsonRpcMethod("GetLongLineForm", false)]
		public string GetLongLineForm(IAddressData address, string cultureName)
		{
			return _formatter.GetLongLineForm(address, cultureName);
		}

		[Unobfuscated]
		[JsonRpcMethod("GetLongLineFormWithCountry", false)]
		public string GetLongLineFormWithCountry(IAddressData address, string cultureName)
		{
			return _formatter.GetLongLineFormWithCountry(address, cultureName);
		}

		[Unobfuscated]
		[JsonRpcMethod("GetLines", false)]
		public IEnumerable<string> GetLines(IAddressData address, string cultureName)
		{
			return _formatter.GetLines(address, cultureName);
		}

		[Unobfuscated]
		[JsonRpcMethod("GetLinesWithCountry", false)]
		public IEnumerable<string> GetLinesWithCountry(IAddressData address, string cultureName)
		{
			return _formatter.GetLinesWithCountry(address, cultureName);

		}

		[Unobfuscated]
		[JsonRpcMethod("GetCountryString", false)]
		public string GetCountryString(Country country, string cultureName)
		{
			return _formatter.GetCountryString(country, cultureName);
		}

		[Unobfuscated]
		[JsonRpcMethod("GetLabelNames", false)]
		public IEnumerable<string> GetLabelName(string cultureName)
		{
            // Only the dictionary's values are returned, in its enumeration order, and its keys
            // are dropped. Over RPC the method is exposed as GetLabelNames.
            List<string> output_names = new List<string>();
			IDictionary<string, string> key_names = _formatter.GetLabelNames(cultureName);
			foreach (string name in key_names.Values)
			{
                output_names.Add(name);
			}
			
			return output_names;
		}

		[Unobfuscated]
		[JsonRpcMethod("GetOrderedComponents", false)]
		public IEnumerable<string> GetOrderedComponents(string cultureName)
		{
			return _formatter.GetOrderedComponents(cultureName);
		}
    }
}
