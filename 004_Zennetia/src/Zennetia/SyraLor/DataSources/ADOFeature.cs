/*
 * Holds one point feature as a location plus a column-name-to-value dictionary; ToString renders
 * the location and then the pairs in key order, and ToJSON copies only the values that JSONObject
 * accepts.
 */
using System.Text;
using System.Collections.Generic;
using Zennetia.SyraLor.Serialization;
using System.Data.SqlTypes;

namespace Zennetia.SyraLor.DataSources {
	public class ADOFeature : IPointFeature {
		LatLon _location;
		Dictionary<string, object> _metadata;

		public ADOFeature(LatLon loc, Dictionary<string, object> data) {
			// A null dictionary becomes an empty one, so Data, the indexer, ToString and ToJSON
			// always have a dictionary to read.
			if ( data == null ) {
				data = new Dictionary<string, object>(  );
			}
			_location = loc;
			_metadata = data;
			
		}
		#region IPointFeature Members

		public LatLon Location {
			get { return _location; }
		}

		public Dictionary<string, object> Data {
			get { return _metadata; }
		}

		/// <summary>
		/// An unknown column throws KeyNotFoundException from the dictionary lookup.
		/// </summary>
		public object this[string column] {
			get { return Data[column]; }
		}
		#endregion

		public override string ToString() {
			StringBuilder text = new StringBuilder();
			
			text.Append("{" + _location.ToString() + "}");
			// Sorting by key fixes the order, e.g. {loc}{a:1}{b:2}.
			SortedDictionary<string, object> pairs = new SortedDictionary<string, object>(_metadata);
			
			foreach (string name in pairs.Keys) {
				text.Append("{" + name + ":" + pairs[name].ToString() + "}");
			}

			return text.ToString();
		}

		public JSONObject ToJSON() {
			JSONObject result = new JSONObject();
			foreach (KeyValuePair<string,object> pair in Data) {
				// Values that fail this test are skipped silently, and the location is not
				// written.
				if ( JSONObject.IsSerializableValue( pair.Value ) ) {
					result[ pair.Key ] = pair.Value;
				}
			}
			return result;
		}

	}
}
