using System.IO;
using System.Net;
using Zennetia.SyraLor.Serialization;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor;

namespace Support
{
	internal class InstanceMetadataServer : IServer
	{
		#region IServer Members

		public string Hostname
		{
			get
			{
				string name = GetMetaData("public-hostname");
				// An empty host name falls back to the public IPv4 address. A null name means the
				// request failed, and it is returned as is.
				if (name != null && name.Length == 0)
				{
					name = GetMetaData("public-ipv4");
				}
				return name;
			}
		}

		public string UniqueIdentifier
		{
			get { return GetMetaData("instance-id"); }
		}


		public string Region
		{
			get 
			{
				// The identity document comes from the "dynamic" category, not "meta-data". It is
				// parsed as JSON, and the result is null when the document or its region field is
				// missing.
				var regionDoc = GetMetaData("instance-identity/document", "dynamic");
				if (regionDoc != null)
				{
					var stream = new JsonDocument(regionDoc);
					var jsonRoot = new JSONObject(stream);
					return jsonRoot.Get<string>("region", null);
				}
				return null;
			}
		}

		#endregion

		string GetMetaData(string tag)
		{
			return GetMetaData(tag, "meta-data");
		}
		string GetMetaData(string tag, string category)
		{
			string val = null;
			try 
			{
				// The address is read from configuration on every call, and a fixed default is
				// used when the setting is absent.
				string METADATA_IP = System.Configuration.ConfigurationManager.AppSettings["InstanceMetadataAddress"] ?? "169.254.169.254";
				string url = string.Format("http://{0}/latest/{1}/{2}", METADATA_IP, category, tag);
				var request = (HttpWebRequest)WebRequest.Create(url);
				// Both the connect and the read limits are 2000 ms, so a failed lookup costs a few
				// seconds at most before the catch returns null.
				request.Timeout = 2000;
				request.ReadWriteTimeout = 2000;
				var response = request.GetResponse();
				Stream stream = response.GetResponseStream();
                val = new StreamReader(stream).ReadToEnd();
			} 
			catch 
			{
			} 

			return val;
		}

	}
}
