using System;
using System.Collections.Generic;
using System.Linq;
using Support;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.IO;
using Zennetia.SyraLor.Serialization;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Util;
using System.Security.Cryptography;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
	/// <summary>
	/// This class is responsible for returning the connection info to the client
	/// </summary>
	[JSONSerializable]
	public class ServerInfo
	{
		public ServerInfo(AuthenticatedUser user)
		{
            DataSet defaultDataSet = user.GetDefaultDataSet();
			DataSet[] permittedDataSets = user.GetAllowedDataSets();

			List<NameHashPair> dataSetNameHashList = new List<NameHashPair>();
			List<DataSet> dataSetList = new List<DataSet>();

			foreach (DataSet dataSet in permittedDataSets)
			{
				AddDataSetToList(dataSetNameHashList, dataSet);
				dataSetList.Add(dataSet);
			}

			// The default dataset is always offered, even when it is not among the permitted ones,
			// so the client can always resolve DefaultDataSetName.
			DefaultDataSetName = defaultDataSet.Name;

			// Matching is by name only, so a permitted dataset with the same name as the default
			// stops the default being added again.
			if (!dataSetNameHashList.Exists(item => item.Name == DefaultDataSetName))
			{
				AddDataSetToList(dataSetNameHashList, defaultDataSet);
				dataSetList.Add(defaultDataSet);
			}

			DataSetsNameHash = dataSetNameHashList.ToArray();

			// Built from dataSetList rather than the hash list so that each bounding box comes
			// from the same DataSet object as its hash entry.
			List<NameBoundingBoxPair> dataSetBBPairList = dataSetList.ConvertAll(dataSet => new NameBoundingBoxPair { DataSetName = dataSet.Name, BoundingBoxData = dataSet.Repository.BoundingBoxData });
			DataSetsRepositoryData = dataSetBBPairList.ToArray();

			var mapNameToHash = MapStyleRegistry.GetStyleIds();
			var nameHashList = new List<NameHashPair>();
			foreach (var kvp in mapNameToHash)
			{
				nameHashList.Add(new NameHashPair { Name = kvp.Key, Hash = kvp.Value });
			}
			MapStylesNameHash = nameHashList.ToArray();

			ClientStats = new ClientStatsInfo();
		}

		private void AddDataSetToList(List<NameHashPair> dataSetNameHashList, DataSet dataSet)
		{
			string hashCodeString = dataSet.Repository.DatasetHashCodeString;
			dataSetNameHashList.Add(new NameHashPair { Name = dataSet.Name, Hash = hashCodeString });
		}

        #region Properties
		/// <summary>
		/// Gets the dataset name and hash pairs that the user is permitted to perform web feature services on.
		/// </summary>
		[Serialize]
		public NameHashPair[] DataSetsNameHash { get; private set; }
		/// <summary>
		/// Gets the map style names and the hashes for each map style
		/// </summary>
		[Serialize]
		public NameHashPair[] MapStylesNameHash { get; private set; }
		/// <summary>
		/// Gets the default data set name as per the servers configuration.
		/// </summary>
		[Serialize]
		public string DefaultDataSetName { get; private set; }
		/// <summary>
		/// Gets the client stats settings as per the server configuration.
		/// </summary>
		[Serialize]
		public ClientStatsInfo ClientStats { get; private set; }
		/// <summary>
		/// Gets the data set name and internal ID bounding box pairs that the
		/// user is permitted to perform GeoStream requests on.
		/// </summary>
        /// <remarks>
        /// Note that this is used mainly to allow either the client-side Map or a
        /// a client-side Routing.NET program to translate a bounding box requested
        /// in coordinates to a rectangle in Unsigned32Bit internal coordinates before
        /// making a GeoStream request. This allows us to not need to know anything about
        /// which coordinate systems the client understands. We just provide the bounding
        /// box so that they can calculate the appropriate network request.
        /// </remarks>
        [Serialize]
        public NameBoundingBoxPair[] DataSetsRepositoryData { get; private set; }

		#endregion

		/// <summary>
		/// Return the hash of the named dataset
		/// </summary>
		/// <param name="dataSetName">name of the dataset to return the hash for</param>
		/// <returns>String object containing the current hash of the dataset, or an empty string
		/// if the dataset is unknown</returns>
		public string GetDataSetHash(string dataSetName)
		{
			return GetHash(DataSetsNameHash, dataSetName);
		}
		/// <summary>
		/// Return the hash of the map style
		/// </summary>
		/// <param name="mapStyleName">name of the map style to return the hash for</param>
		/// <returns>String object containing the current hash of the map style, or an empty string
		/// if the map style is unknown</returns>
		public string GetMapStyleHash(string mapStyleName)
		{
			return GetHash(MapStylesNameHash, mapStyleName);
		}

		private string GetHash(NameHashPair[] nameHashPairs, string name)
		{
			// NameHashPair is read as a value whose Hash is null when nothing matches, and that
			// case turns into an empty string.
			NameHashPair hashPair = ArrayUtils.Find(nameHashPairs, item => item.Name == name);
			return hashPair.Hash != null ? hashPair.Hash : String.Empty;
		}
	}
}
