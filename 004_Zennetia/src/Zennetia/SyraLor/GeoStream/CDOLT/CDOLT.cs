using System;
using System.Collections.Generic;
using System.IO;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Diagnostics;

using Zennetia.SyraLor.GeoStream.Server;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
    /// <summary>
    /// JSON-RPC handler for custom data layers. Each user's layer list and each layer's config are
    /// files in CustomDataFolder, and layer changes take StackTile.LayerLock.
    /// </summary>
    public class CDOLT : JSONHandler
    {
        internal const int ApiVersion = 1;

        /// <summary>
        ///  Constructor
        /// </summary>
        static CDOLT()
        {
            // A static constructor, so this runs once per AppDomain before first use, and
            // CustomDataFolder is set before any handler method runs.
            Log.Info("CDOLT Server started.");
            string customDataFolderCustomDataString = System.Configuration.ConfigurationManager.AppSettings["CustomDataFolder"];

            if (!string.IsNullOrEmpty(customDataFolderCustomDataString))
            {
                // Relative settings are resolved against the application root. An absolute setting
                // replaces the root, because Path.Combine keeps a rooted second argument.
                CustomDataFolder = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, customDataFolderCustomDataString);
            }
            else
            {
                CustomDataFolder = System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "CustomData");
            }
        }

        public static string CustomDataFolder { get; private set; }

        /// <summary>
        /// Returns the combined path unchanged, but throws ArgumentException when the file name
        /// resolves outside CustomDataFolder.
        /// </summary>
        private static string GetCustomDataPath(string fileName)
        {
            string path = Path.Combine(CustomDataFolder, fileName);
            string basePath = Path.GetFullPath(CustomDataFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            // Both sides are full paths, and the base ends with a separator, so a sibling folder
            // that shares the prefix cannot match. With base "C:\app\CustomData\", the name
            // "..\x.config" resolves to "C:\app\x.config" and is rejected. A rooted file name
            // replaces the base in Path.Combine and fails the same check.
            if (!Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException(string.Format("Invalid file name: {0}", fileName));
            return path;
        }
  
        internal static UserConfig GetUserConfig(ulong userID)
        {
            // User configs are stored as "{userID}.config" in CustomDataFolder, e.g. 42 gives
            // "42.config".
            string configFile = Path.Combine(CustomDataFolder, string.Format("{0}.config", userID));
            UserConfig user = null;
            try
            {

                user = UserConfig.Load(configFile);
            }
            catch (Exception e)
            {
                // Any load failure is rethrown as GeoStreamRPCException with the original as inner
                // exception, so callers that check for null do not see load errors as null.
                throw new GeoStreamRPCException("Unable to open users config file" + userID + e.Message, e);
            }
            return user;
        }

        #region Delete/Rename/Modify Layers

        [JsonRpcMethod("RenameLayer")]
        public bool RenameLayer(string oldLayerName, string newLayerName)
        {
            return RenameLayerForUser(user.Username, user.UserID, oldLayerName, newLayerName);
        }

        internal static void SetUserGeoStreamServer(ulong userID, string geoStreamServer)
        {
            UserConfig userConfig;
            // Load, change and save happen under LayerLock so they do not interleave with other
            // layer edits that rewrite the same config. Without a config nothing is saved.
            lock (StackTile.LayerLock)
            {
                userConfig = GetUserConfig(userID);
                if (userConfig == null)
                    return;
                userConfig.GeoStreamServer = geoStreamServer;
                userConfig.Save();
            }
        }

        internal static bool RenameLayerForUser(string username, ulong userID, string oldLayerName, string newLayerName)
        {
            UserConfig myUser = GetUserConfig(userID);
            if (myUser == null)
            {
                Log.Info("Renaming Layer: FAILED because userID {0} does not exist.", userID);
                return false;
            }

            lock (StackTile.LayerLock)
            {
                CDOLTLayer layer = myUser.GetLayer(oldLayerName);
                if (layer.Config == null || !layer.Config.HasOwner || layer.Config.Owner != userID)
                {
                    Log.Info("Renaming Layer: FAILED because userID {0} does not have permission to modify layer {1}.", userID, oldLayerName);
                    throw new Zennetia.SyraLor.GeoStream.Server.PermissionException(string.Format("rename layer {0}", oldLayerName));
                }
                // One timestamp is used for every user's copy, so all renamed entries show the
                // same LastUpdate.
                DateTime now = System.DateTime.Now;
                layer.Rename(newLayerName);
                // Each sharing user keeps a copy of the layer entry in their own config. Every
                // copy found under the old name is renamed and points at the owner's layer config.
                foreach (ulong user in layer.Config.Users)
                {
                    UserConfig UserConfig = GetUserConfig(user);
                    if (UserConfig != null)
                    {
                        CDOLTLayer cdoltLayer = UserConfig.GetLayer(oldLayerName);
                        if (cdoltLayer != null)
                        {
                            cdoltLayer.LayerName = newLayerName;
                            cdoltLayer.LastUpdate = now.Ticks;
                            cdoltLayer.LayerConfigName = layer.LayerConfigName;
                            UserConfig.Save();
                        }
                    }
                }

                // The cached repository is moved to the new key rather than dropped, so the open
                // layer keeps serving under its new name.
                if (StackTile.LayerCache.ContainsKey(username + oldLayerName))
                {
                    var container = StackTile.LayerCache[username + oldLayerName];
                    StackTile.LayerCache.Remove(username + oldLayerName);
                    StackTile.LayerCache.Add(username + newLayerName, container);
                }
                    
            }
            return true;
        }


        /// <summary>
        /// Assigns the user to the specified layers config.
        /// </summary>
        [JsonRpcMethod("AddUserToLayer")]
        public bool AddUserToLayer(string layerName, string usernameToAdd)
        {
            if (Zennetia.SyraLor.GeoStream.Authentication.ServerAuthenticator.Users.ContainsKey(usernameToAdd))
            {
                ulong userIDToAdd = Zennetia.SyraLor.GeoStream.Authentication.ServerAuthenticator.Users[usernameToAdd].UserID;
                return AddUserToLayerById(layerName, user.UserID, userIDToAdd);
            }
            else
            {
                Log.Info("Adding user to layer: FAILED because userID {0} does not exist.", usernameToAdd);
                return false;
            }
        }
        static internal bool CreateUserConfigFile(string username, ulong userID)
        {

            string userConfigFileNmame = Path.Combine(CustomDataFolder, userID + ".config");
            // An existing config is never overwritten. The method then returns false.
            if (!File.Exists(userConfigFileNmame))
            {
                using (TextWriter writer = new StreamWriter(File.Create(userConfigFileNmame)))
                {
                    // A minimal user document with an empty Layers list.
                    writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    writer.WriteLine("<UserData xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" " +
                                    "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" Version=\"3.7.0.1\">");
                    writer.WriteLine("<Layers>");
                    writer.WriteLine("</Layers>");
                    writer.WriteLine("</UserData>");
                }
                return true;
            }
            else
                return false;
        }

        internal static bool AddUserToLayerById(string layerName, ulong userID, ulong userIDToaAdd)
        {
            UserConfig myUser = GetUserConfig(userID);
            if (myUser == null)
                return false;
            lock(StackTile.LayerLock)
            {
                CDOLTLayer layer = myUser.GetLayer(layerName);
                if (layer == null)
                {
                    return false;
                }
                if (layer.Config != null && layer.Config.HasOwner && layer.Config.Owner == userID)
                {
                    // The layer config is saved before the target user's config is loaded. If that
                    // user has no config, the method returns false with the layer config already
                    // listing them.
                    layer.Config.AddUser(userIDToaAdd);
                    layer.Config.Save();

                    UserConfig userToAdd = GetUserConfig(userIDToaAdd);
                    if (userToAdd == null)
                        return false;
                    // The added user receives an entry for the same layer object, which points at
                    // the owner's files.
                    userToAdd.AddLayer(layer);
                    userToAdd.Save();
                    return true;
                }
                else
                {
                    Log.Info("Adding user to layer: FAILED because userID {0} does not have permission to modify layer {1}.", userID, layerName);
                    throw new Zennetia.SyraLor.GeoStream.Server.PermissionException(string.Format("add users to {0}", layerName));
                }
            }
        }

        /// <summary>
        /// Unassigns the user to the specified layers config.
        /// </summary>
        [JsonRpcMethod("RemoveUserFromLayer")]
        public bool RemoveUserFromLayer(string layerName, string usernameToRemove)
        {
            if (Zennetia.SyraLor.GeoStream.Authentication.ServerAuthenticator.Users.ContainsKey(usernameToRemove))
            {
                ulong userIDToRemove = Zennetia.SyraLor.GeoStream.Authentication.ServerAuthenticator.Users[usernameToRemove].UserID;
                return RemoveUserFromLayerById(layerName, user.UserID, userIDToRemove);
            }
            else
            {
                Log.Info("Removing user from layer: FAILED because userID {0} does not exist.", usernameToRemove);
                return false;
            }
        }
        internal static bool RemoveUserFromLayerById(string layerName, ulong userID, ulong userIdToRemove)
        {
            UserConfig myUser = GetUserConfig(userIdToRemove);
            if (myUser == null)
            {
                Log.Info("Removing user from layer: FAILED because user {0} does not exist.", userID);
                return false;
            }

            lock (StackTile.LayerLock)
            {
                CDOLTLayer layer = myUser.GetLayer(layerName);
                if (layer == null)
                {
                    Log.Info("Removing user from layer: FAILED because layer {0} does not exist.", layerName);
                    return false;
                }
                if (layer.Config != null && layer.Config.HasOwner && layer.Config.Owner == userID)
                {

                    // Membership is removed from the layer config first, then the layer entry is
                    // removed from the user's config. Both are saved.
                    layer.Config.RemoveUser(userIdToRemove);
                    layer.Config.Save();
                    myUser.RemoveLayer(layerName);
                    myUser.Save();

                    return true;
                }
                else
                {
                    Log.Info("Removing user from layer: FAILED because userID {0} does not have permission to modify layer {1}.", userID, layerName);
                    throw new Zennetia.SyraLor.GeoStream.Server.PermissionException(string.Format("remove users from {0}", layerName));
                }
            }            
        }

        /// <summary>
        /// Deletes the specified layer for all of its users.
        /// 
        /// Requires ownership of the layer.
        /// </summary>
        [JsonRpcMethod("DeleteLayer")]
        public bool DeleteLayer(string layername)
        {
            return DeleteLayerForUser(user.Username, user.UserID, layername);
        }

        /// <summary>
        /// Removes the layer entry from each listed user's config and deletes the files named in
        /// that entry. Returns true only if this succeeded for every user.
        /// </summary>
        private static bool DeleteUserAndDataFiles(List<ulong> users, ulong ownerUserID, string layerName)
        {
            bool deleted = true;

            // Processing continues past users whose config is missing or whose layer removal
            // fails. Any such case makes the result false.
            foreach (ulong uID in users)
            {
                UserConfig userConfig = GetUserConfig(uID);
                if (userConfig == null)
                {
                    deleted = false;
                    continue;
                }

                CDOLTLayer layerToRemove = userConfig.GetLayer(layerName);
                if (layerName != null)
                {
                    bool removed = userConfig.RemoveLayer(layerName);
                    if (removed)
                    {
                        // Cache the file, style & config file names and delete them, if the layer has been deleted successfully.
                        string gbfsFileName = layerToRemove.FileName;
                        string styleFileName = layerToRemove.StyleName;
                        string configFileName = layerToRemove.LayerConfigName;

                        // Save UserConfig
                        userConfig.Save();

                        // Delete gbfs,sty & config files.
                        DeleteDataFiles(ownerUserID + layerName, gbfsFileName, styleFileName, configFileName);
                    }
                    else
                    {
                        deleted = false;
                    }
                }
                else
                {
                    deleted = false;
                }
            }

            if (deleted)
            {
                Log.Info("Deleted layer {0}.", layerName);
            }
            else
            {
                Log.Info("Deleted layer {0}. Could not be deleted for all users.", layerName);
            }
            return deleted;
        }

        internal static bool DeleteLayerForUser(string username, ulong userID, string layerName)
        {
            UserConfig myUser = GetUserConfig(userID);

            if (myUser == null)
                return false;

            bool deleted = false;
            lock (StackTile.LayerLock)
            {
                CDOLTLayer myLayer = myUser.GetLayer(layerName);
                // An unknown layer name returns false without an exception. A layer that exists
                // but is not owned by the caller throws.
                if (myLayer != null)
                {
                    if (myLayer.Config == null || !myLayer.Config.HasOwner || myLayer.Config.Owner != userID)
                    {
                        Log.Info("Delete layer: FAILED because userID {0} does not have permission to modify layer {1}.", userID, layerName);
                        throw new Zennetia.SyraLor.GeoStream.Server.PermissionException(string.Format("delete layer {0}", layerName));
                    }

                    // The caller's cached repository is dropped first. File deletion is then done
                    // for each member through DeleteUserAndDataFiles.
                    DeleteDataFiles(username + layerName, null, null, null);
                    deleted = DeleteUserAndDataFiles(myLayer.Config.Users, myLayer.Config.Owner, layerName);                    
                }
            }
            return deleted;
        }
        #endregion

        #region Layer queries

        /// <summary>
        ///  Gets a list of CDOL layers for the current user.
        /// </summary>
        /// <returns></returns>
        [JsonRpcMethod("GetLayers")]
        public CustomLayer[] GetLayers()
        {
            UserConfig myUser = GetUserConfig(user.UserID);
            // Without a user config, the result is null, not an empty array.
            if (myUser == null)
                return null;

            List<CustomLayer> cl = new List<CustomLayer>();
            lock (StackTile.LayerLock)
            {
                foreach (CDOLTLayer layer in myUser.Layers)
                {
                    // Layers that fail IsValid are left out of the result and only logged.
                    if (layer.IsValid())
                    {
                        cl.Add(layer.ToCustomLayer());
                    }
                    else
                    {
                        Log.Info("GetLayers found an invalid layer. All layers must have indexed columns.");
                    }
                }
            }

            return cl.ToArray();
        }

        /// <summary>
        /// The query methods call DataQuery right after this, relying on the repository set here.
        /// False means the layer is not in the caller's config.
        /// </summary>
        private bool SetLayer(string layerName)
        {
            UserConfig myUser = GetUserConfig(user.UserID);
            CDOLTLayer myLayer = null;

            lock (StackTile.LayerLock)
            {
                myLayer = myUser.GetLayer(layerName);
                if (myLayer == null)
                {
                    return false;
                }
                else if (StackTile.LayerCache.ContainsKey(user.Username + layerName))
                {
                    Repository.CurrentThreadRepository = StackTile.LayerCache[user.Username + layerName].TileRepository;
                }
                else
                {
                    Repository.CurrentThreadRepository = new SimpleRepository(Path.Combine(CustomDataFolder, myLayer.FileName));
                }
    
            }
            return true;
        }

        /// <summary>
        /// Retrieves streets within the specified layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="points">A list of points within the layer to retrieve streets for</param>
        /// <param name="type">Type of street to retrieve.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerStreets")]
        public Street[] QueryLayerStreets(string layerName, LatLon[] points, StreetType type)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryStreets(points, type);
            }
            return new Street[0];
        }

        /// <summary>
        /// Retrieves streets within the specified layer and bounding box.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box to retrieve streets of.</param>
        /// <param name="type">Type of street to retrieve.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerStreets")]
        public Street[] QueryLayerStreets(string layerName, BoundingBox bbox, StreetType type)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryStreets(bbox, type);
            }
            return new Street[0];
        }

        /// <summary>
        /// Retrieves polygons nearest to the specified location from the custom data layer..
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="location">The location to retrieve the nearest polygons of.</param>
        /// <param name="tableName">The name of the polygon table to search.</param>
        /// <returns></returns>
        [JsonRpcMethod("FindLayerNearestPolygons")]
        public Polygon[] FindLayerNearestPolygon(string layerName, LatLon location, string tableName)
        {
            return FindLayerNearestPolygon(layerName, location, tableName, 0.0);
        }

        /// <summary>
        /// Retrieves polygons nearest to the specified location from the custom data layer..
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="location">The location to retrieve the nearest polygons of.</param>
        /// <param name="tableName">The name of the polygon table to search.</param>
        /// <param name="SimplificationLevel">Simplification level for polyline / polygon dependent objects.</param>
        /// <returns></returns>
        [JsonRpcMethod("FindLayerNearestPolygons")]
        public Polygon[] FindLayerNearestPolygon(string layerName, LatLon location, string tableName, double simplificationLevel)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.FindNearestPolygons(location, tableName, simplificationLevel);
            }
            return new Polygon[0];
        }

        /// <summary>
        /// Retrieves lines nearest to the specified location from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="location">The location to retrieve the nearest lines of.</param>
        /// <param name="tableName">The name of the line table to search.</param>
        /// <returns></returns>
        [JsonRpcMethod("FindLayerNearestLines")]
        public Line[] FindLayerNearestLines(string layerName, LatLon location, string tableName)
        {
            return FindLayerNearestLines(layerName, location, tableName, 0.0);
        }

        /// <summary>
        /// Retrieves lines nearest to the specified location within the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="location">The location to retrieve the nearest lines of.</param>
        /// <param name="tableName">The name of the line table to search.</param>
        /// <param name="SimplificationLevel">Simplification level for polyline / polygon dependent objects.</param>
        /// <returns></returns>
        [JsonRpcMethod("FindLayerNearestLines")]
        public Line[] FindLayerNearestLines(string layerName, LatLon location, string tableName, double SimplificationLevel)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.FindNearestLines(location, tableName);
            }
            return new Line[0];
        }

        /// <summary>
        /// Retrieves a point the nearest to the specified location from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="location">The location to retrieve the nearest point of.</param>
        /// <param name="tableName">The name of the point table to search.</param>
        /// <returns></returns>
        [JsonRpcMethod("FindLayerNearestPoints")]
        public PointFeature[] FindLayerNearestPoints(string layerName, LatLon location, string tableName)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.FindNearestPoints(location, tableName);
            }
            return new PointFeature[0];
        }


        /// <summary>
        /// Retrieves polygons within the specified bounding box from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box for which to retrieve polygons.</param>
        /// <param name="tableName">The name of the polygon table to search.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerPolygons")]
        public Polygon[] QueryLayerPolygons(string layerName, BoundingBox bbox, string tableName)
        {
            return QueryLayerPolygons(layerName, bbox, tableName, 0.0);
        }
        /// <summary>
        /// Retrieves polygons within the specified bounding box from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box for which to retrieve polygons.</param>
        /// <param name="tableName">The name of the polygon table to search.</param>
        /// <param name="SimplificationLevel">Simplification level for polyline / polygon dependent objects.</param>
        /// <returns></returns>

        [JsonRpcMethod("QueryLayerPolygons")]
        public Polygon[] QueryLayerPolygons(string layerName, BoundingBox bbox, string tableName, double simplificationLevel)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryPolygons(bbox, tableName, simplificationLevel);
            }
            return new Polygon[0];
        }
 
        
        /// <summary>
        /// Retrieves polygons at the specified location within the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="location">Location for which to retrieve polygons.</param>
        /// <param name="tableName">The name of the polygon table to search.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerPolygonsAtPoint")]
        public Polygon[] QueryLayerPolygonsAtPoint(string layerName, LatLon location, string tableName)
        {
            return QueryLayerPolygonsAtPoint(layerName, location, tableName, 0.0);
        }

        /// <summary>
        /// Retrieves polygons at the specified location within the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="location">Location for which to retrieve polygons.</param>
        /// <param name="tableName">The name of the polygon table to search.</param>
        /// <param name="SimplificationLevel">Simplification level for polyline / polygon dependent objects.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerPolygonsAtPoint")]
        public Polygon[] QueryLayerPolygonsAtPoint(string layerName, LatLon location, string tableName, double simplificationLevel)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryPolygonsAtPoint(location, tableName);                    
            }
            return new Polygon[0];
        }

        /// <summary>
        /// Retrieves points within the specified bounding box from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box for which to retrieve points.</param>
        /// <param name="tableName">The name of the point table to search.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerPoints")]
        public PointFeature[] QueryLayerPoints(string layerName, BoundingBox bbox, string tableName)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryPoints(bbox, tableName);                    
            }
            return new PointFeature[0];
        }

        /// <summary>
        /// Retrieves lines within the specified bounding box from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box for which to retrieve lines.</param>
        /// <param name="tableName">The name of the line table to search.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerLines")]
        public Line[] QueryLayerLines(string layerName, BoundingBox bbox, string tableName)
        {
            return QueryLayerLines(layerName, bbox, tableName, 0.0);
        }

        /// <summary>
        /// Retrieves lines within the specified bounding box from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box for which to retrieve lines.</param>
        /// <param name="tableName">The name of the line table to search.</param>
        /// <param name="SimplificationLevel">Simplification level for polyline / polygon dependent objects.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerLines")]
        public Line[] QueryLayerLines(string layerName, BoundingBox bbox, string tableName, double simplificationLevel)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryLines(bbox, tableName, simplificationLevel);
            }
            return new Line[0];
        }
      

        /// <summary>
        /// Retrieves all POI within the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box to retrieve POI of.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerPOI")]
        public Poi[] QueryLayerPOI(string layerName, BoundingBox bbox)
        {
            return QueryLayerPOI(layerName, bbox, null, null);
        }

        /// <summary>
        /// Retrieves POI within the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box to retrieve POI of.</param>
        /// <param name="type">Array of POITypes to retrieve.</param>
        /// <param name="nameSubstring">POI name substring to filter for.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerPOI")]
        public Poi[] QueryLayerPOI(string layerName, BoundingBox bbox, PoiType[] type, string nameSubstring)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryPoi(bbox, type, nameSubstring);                
            }
            return new Poi[0];
        }

        /// <summary>
        /// Retrieves Links within the specified bounding box from the custom data layer.
        /// </summary>
        /// <param name="layerName">The name of the custom data layer.</param>
        /// <param name="bbox">The bounding box within which to retrieve links.</param>
        /// <returns></returns>
        [JsonRpcMethod("QueryLayerLinks")]
        public StreetLink[] QueryLayerLinks(string layerName, BoundingBox bbox)
        {
            if (SetLayer(layerName))
            {
                return DataQuery.QueryLinks(bbox);                    
            }

            return new StreetLink[0];
        }

        [JsonRpcMethod("QueryLayerIndex")]
        public QueryResult QueryLayerIndex(string layerName, QueryType condition, object value)
        {
            // The defaults are first page starting at result 1 and simplification level 0.
            return QueryLayerIndex(layerName, condition, value, 1, 0);
        }

        [JsonRpcMethod("QueryLayerIndex")]
        public QueryResult QueryLayerIndex(string layerName, QueryType condition, object value, int FirstResult)
        {
            return QueryLayerIndex(layerName, condition, value, FirstResult, 0.0);
        }

        /// <summary>
        /// Page size for QueryLayerIndex. Larger result sets are returned in slices of at most this
        /// many objects.
        /// </summary>
        public const int MAXQUERYRESULTS = 50;
        /// <summary>
        /// A column with this name is removed from every returned object before the result is sent.
        /// </summary>
        private const string LayerMap = "sublayermap";
        
        [JsonRpcMethod("QueryLayerIndex")]
        public QueryResult QueryLayerIndex(string layerName, QueryType condition, object value, int FirstResult, double simplificationLevel)
        {
            UserConfig myUser = GetUserConfig(user.UserID);

            if (myUser == null)
                return null;

            CDOLTLayer myLayer = null;
            string IndexField = string.Empty;

            lock (StackTile.LayerLock)
            {
                myLayer = myUser.GetLayer(layerName);
                if (myLayer == null)
                {
                    return null;
                }

                // Layers without a default index cannot be queried by index, and the result is
                // null.
                if (myLayer.DefaultIndex == null)
                {
                    return null;
                }

                // The index name is read under the lock. The layer object is used after the lock
                // is released.
                IndexField = myLayer.DefaultIndex.Name;
            }

            GISObject[] objects = null;

            QueryResult results = new QueryResult();
            results.value = value;
            results.condition = condition;
            results.DisplayColumn = myLayer.DefaultIndex.Column.Name;
                        

            lock (StackTile.LayerLock)
            {
                if (StackTile.LayerCache.ContainsKey(user.Username + layerName))
                {
                    Repository.CurrentThreadRepository = StackTile.LayerCache[user.Username + layerName].TileRepository;
                }
                else
                {
                    Repository.CurrentThreadRepository = new SimpleRepository(Path.Combine(CustomDataFolder, myLayer.FileName));
                }

            }

            objects = DataQuery.QueryIndex(IndexField, condition, value, simplificationLevel);
            // No matches give null, not an empty result.
            if (objects == null || objects.Length == 0)
            {
                return null;
            }

            if (objects.Length > MAXQUERYRESULTS)
            {
                // The range is checked only when paging applies. With 50 or fewer objects,
                // FirstResult is ignored and all objects are returned starting at 1.
                if (FirstResult > objects.Length || FirstResult < 1)
                {
                    return null;
                }

                // FirstResult is 1-based. With 120 objects and FirstResult 101, countLeft is 120 -
                // 101 + 1 = 20, copied from index 100. With FirstResult 51 it is 70, capped to 50.
                int countLeft = objects.Length - FirstResult + 1;
                if (countLeft > MAXQUERYRESULTS)
                    countLeft = MAXQUERYRESULTS;

                GISObject[] gis = new GISObject[countLeft];

                Array.ConstrainedCopy(objects, FirstResult-1, gis, 0, countLeft);
                results.result = gis;
                results.Count = countLeft;
                results.FirstResult = FirstResult;
                results.TotalResults = objects.Length;
            }
            else
            {
                results.result = objects;
                results.Count= results.TotalResults = objects.Length;
                results.FirstResult = 1;
            }

            

            foreach(GISObject obj in results.result)
            {
                // m_values is parallel to m_columns by index. The value at the sublayermap index
                // is dropped first, then the columns are compacted, so the two arrays stay aligned
                // and one shorter.
                int layerMapIndex = obj.m_columns == null ? -1 : Array.IndexOf(obj.m_columns, LayerMap);
                if (layerMapIndex >= 0) // the values are kept by column index
                {
                    obj.m_values = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(obj.m_values, (v, i) => i != layerMapIndex));
                    string[] columns = new string[obj.m_columns.Length - 1];
                    int c = 0;
                    foreach (string col in obj.m_columns)
                    {
                        if (!LayerMap.Equals(col))
                        {
                            columns[c] = col;
                            c += 1;
                        }
                    }
                    obj.m_columns = columns;
                }
            }

            // The layer's full column list is copied, so changes to the result do not change the
            // layer's array.
            results.Columns = new CustomDataColumn[myLayer.Columns.Length];
            myLayer.Columns.CopyTo(results.Columns, 0);

            return results;
        }

        #endregion

        #region Layer Uploading/Updating

        [JsonRpcMethod("UploadStart")]
        /// <summary>
        /// Signifies starting uploading streaming shape file.
        /// </summary>
        /// <param name="GBFSFilename">The uploaded GBFS file. Used as reference 
        /// internally by the UploadComplete method.
        /// </param>
        /// <returns>The upload session ID for use when calling UploadComplete to finalize the upload process</returns>
        public string UploadStart(string GBFSFilename, int DataSetHash)
        {
            Log.Info("Starting layer upload: {0}", GBFSFilename);
            Directory.CreateDirectory(CustomDataFolder);
            // The "N" format gives 32 hex digits without hyphens, which is used as the session
            // file name "{id}.UPLOAD".
            string uploadSessionID = Guid.NewGuid().ToString("N");
            using (StreamWriter uploadFile = File.CreateText(Path.Combine(CustomDataFolder, string.Format("{0}.UPLOAD", uploadSessionID))))
            {
                // The first line holds "{GBFSFilename},{DataSetHash}". ReadUploadFileName and
                // GetDatasetHashForUploadID split it on the first comma, and UploadStatus skips
                // it.
                uploadFile.WriteLine(string.Format("{0},{1}", GBFSFilename, DataSetHash));
            }
            return uploadSessionID;
        }

        static internal string ReadUploadFileName(string uploadSessionID)
        {
            string sessionData = string.Empty;
            using (StreamReader sr = File.OpenText(GetCustomDataPath(string.Format("{0}.UPLOAD", uploadSessionID))))
            {
                sessionData = sr.ReadLine();
            }
            string[] data = sessionData.Split(',');
            // Only the text before the first comma is returned, trimmed.
            return data[0].Trim();
        }

        private int GetDatasetHashForUploadID(string uploadSessionID)
        {
            string sessionData = string.Empty;
            using (StreamReader sr = File.OpenText(GetCustomDataPath(string.Format("{0}.UPLOAD", uploadSessionID))))
            {
                sessionData = sr.ReadLine();
            }
            string[] data = sessionData.Split(',');
            return int.Parse(data[1].Trim());
        }

        [JsonRpcMethod("UploadStatus")]
        /// <summary>
        /// Gets array of integers returned that signifies the order of files
        /// that have been uploaded (in order) and gunzipped...
        /// </summary>
        /// <param name="uploadSessionID">The upload session ID for which to get the status</param>
        /// <returns>An array of integers indicating the order that files were uploaded and received</returns>
        public int[] UploadStatus(string uploadSessionID)
        {
            string uploadMetaData = GetCustomDataPath(string.Format("{0}.UPLOAD", uploadSessionID));

            if (!File.Exists(uploadMetaData))
            {
                // A missing session file is reported as the single value -1 instead of an
                // exception.
                return new List<int>() { -1 }.ToArray();
            }

            List<int> data = new List<int>();
            using (StreamReader sr = new StreamReader(uploadMetaData))
            {
                sr.ReadLine(); // First line doesn't matter..
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Every line after the first must be an integer, otherwise int.Parse throws.
                    data.Add(int.Parse(line.Trim()));
                }
            }
            return data.ToArray();
        }

        [JsonRpcMethod("UpdateComplete")]
        /// <summary>
        /// Finish updating files for a layer.
        /// </summary>
        /// <returns></returns>
        public bool UpdateComplete(string layerName, string uploadSessionID, string camFilename)
        {
            if (user == null)
                throw new Zennetia.SyraLor.GeoStream.Authentication.AuthenticationRequiredException();

            UserConfig myUser = GetUserConfig(user.UserID);
            if (myUser == null)
                return false;

            string oldStyleFile = string.Empty;
            string uploadMetaDataPath = GetCustomDataPath(string.Format("{0}.UPLOAD", uploadSessionID));
            string oldNewStyleFilePath = GetCustomDataPath(camFilename);
            string camFilePath = GetCustomDataPath(
                string.Format("{0}_{1}", user.UserID, camFilename));
            
            lock (StackTile.LayerLock)
            {
                CDOLTLayer myLayer = myUser.GetLayer(layerName);

                // On refusal, the session file and the uploaded style file are removed before
                // throwing, so a denied update leaves nothing behind.
                if (myLayer.Config == null || !myLayer.Config.HasOwner || myLayer.Config.Owner != user.UserID)
                {
                    File.Delete(uploadMetaDataPath);
                    File.Delete(oldNewStyleFilePath);
                    Log.Info("Layer update : FAILED because user {0} does not have permission to modify layer {1}.", user.UserID, layerName);
                    throw new Zennetia.SyraLor.GeoStream.Server.PermissionException(string.Format("update layer {0}", layerName));
                }

                oldStyleFile = myLayer.StyleName;
                // The new style is named "{userID}_{camFilename}", e.g. user 42 and "roads.cam"
                // give "42_roads.cam". The move below gives the uploaded file that name.
                myLayer.StyleName = Path.GetFileName(camFilePath);

                myLayer.LastUpdate = DateTime.Now.ToUniversalTime().Ticks;
            }

            lock (StackTile.LayerLock)
            {
                myUser.Save();

                // The cache entry is dropped so the next access opens the layer again with the new
                // style.
                if (StackTile.LayerCache.ContainsKey(user.Username + layerName))
                {
                    StackTile.LayerCache.Remove(user.Username + layerName);
                }

                // The old style is deleted before the move so that File.Move does not meet an
                // existing file when the old and new names are the same.
                File.Delete(Path.Combine(CustomDataFolder, oldStyleFile));
                
                // Rename the .cam file.
                File.Move(oldNewStyleFilePath, camFilePath);
            }

            File.Delete(uploadMetaDataPath);
            Log.Info("Layer update complete: {0}", layerName);

            return true;
        }

        /// <summary>
        /// Finishes working with the uploaded StreamingShapeFile.
        /// </summary>
        /// <returns>True if successful</returns>
        [JsonRpcMethod("UploadComplete")]
        public bool UploadComplete(CustomLayer newLayer, string uploadSessionID, string camfilename, bool replace)
        {
            if (user == null)
                throw new Zennetia.SyraLor.GeoStream.Authentication.AuthenticationRequiredException();

            string gbfsfilename = ReadUploadFileName(uploadSessionID);
            string oldGBFSFile = string.Empty;
            string oldStyleFile = string.Empty;
            string deleteOldConfigName = string.Empty;
            // int.Parse throws when the second field of the session file is missing or not a
            // number.
            int newHash = GetDatasetHashForUploadID(uploadSessionID);

            // The dataset hash is compared before any config or file is changed. On a mismatch,
            // the uploaded GBFS file stays in the folder under its upload name.
            using (Zennetia.SyraLor.Repositories.SimpleRepository repo = new SimpleRepository(GetCustomDataPath(gbfsfilename)))
            {
                if (repo.DatasetHashCode != newHash)
                {
                    Log.Info("Layer upload : FAILED for layer {0} because of a datasethash mismatch.", newLayer.Name);
                    throw new Exception("GBFS upload error: Hash mismatch");
                }
            }

            string camFilepath = GetCustomDataPath(camfilename);
            string camFilePath = GetCustomDataPath(
                string.Format("{0}_{1}", user.UserID, camfilename));

            string gbfsFilePath = GetCustomDataPath(gbfsfilename);
            string gbfs_userpath = GetCustomDataPath(
                string.Format("{0}_{1}", user.UserID, gbfsfilename));

            string camfile_newname = string.Format("{0}_{1}.config", user.UserID, newLayer.Name);
            // Called only for its check. It throws before any config is touched if the layer name
            // would take the config file out of CustomDataFolder.
            GetCustomDataPath(camfile_newname);
            string configFile = Path.Combine(CustomDataFolder, user.UserID + ".config");

            lock (StackTile.LayerLock)
            {
                UserConfig myUser;
                CDOLTLayer myLayer;

                if (!File.Exists(configFile))
                {
                    myUser = UserConfig.Create(configFile);
                    myLayer = new CDOLTLayer(newLayer, gbfs_userpath, camFilePath);
                    myUser.Layers.Add(myLayer);
                }
                else
                {
                    myUser = UserConfig.Load(configFile);
                    myLayer = myUser.GetLayer(newLayer.Name);

                    // When the user config exists, the caller's replace flag is overridden. It
                    // becomes true exactly when a layer with this name already exists for the
                    // user.
                    if (myLayer != null)
                    {
                        replace = true;
                    }
                    else
                    {
                        replace = false;
                        myLayer = new CDOLTLayer(newLayer, gbfs_userpath, camFilePath);
                        myUser.Layers.Add(myLayer);
                    }
                }

                if (replace)
                {
                    if (myLayer.Config == null || !myLayer.Config.HasOwner || myLayer.Config.Owner != user.UserID)
                    {
                        Log.Info("Layer upload : FAILED because user {0} does not have permission to modify layer {1}.", user.UserID, myLayer.LayerName);
                        throw new Zennetia.SyraLor.GeoStream.Server.PermissionException(string.Format("replace layer {0}", myLayer.LayerName));
                    }

                    // A previous layer config stored under another name is deleted after the new
                    // one is saved. A config with the same name is overwritten by Save and must
                    // not be deleted.
                    if (camfile_newname != myLayer.LayerConfigName)
                    {
                        deleteOldConfigName = myLayer.LayerConfigName;
                    }
                    oldGBFSFile = myLayer.FileName;
                    oldStyleFile = myLayer.StyleName;

                    // The existing entry is replaced by a fresh layer built from the upload. The
                    // old file, style and config names were captured first so they can be deleted
                    // below.
                    myUser.Layers.Remove(myLayer);
                    myLayer = new CDOLTLayer(newLayer, gbfs_userpath, camFilePath);
                    myUser.Layers.Add(myLayer);
                }
                // Layer configs are named "{userID}_{layerName}.config", e.g. user 42 and layer
                // "Parcels" give "42_Parcels.config". They sit beside the per-user
                // "{userID}.config" files.
                myLayer.LayerConfigName = camfile_newname;

                // The uploader always becomes owner and a member, so the same user can later
                // rename, share, update or delete the layer.
                myLayer.Config.HasOwner = true;
                myLayer.Config.Owner = user.UserID;
                myLayer.Config.AddUser(user.UserID);
                myLayer.DatasetHash = newHash;
                myLayer.Config.Save();
                myUser.Save();

                if (replace)
                {
                    // Old files are deleted before the moves below on purpose. File.Move throws
                    // when the destination exists, and a re-upload with the same file names
                    // targets the same "{userID}_..." paths. DeleteDataFiles also drops the cache
                    // entry under "{username}{layerName}", so no disposed repository is served
                    // afterwards.
                    DeleteDataFiles(user.Username + newLayer.Name, oldGBFSFile, oldStyleFile, deleteOldConfigName);
                }

                // The uploaded files are moved into place only after both configs are saved. If a
                // permission or hash check throws earlier, the uploaded files are left under their
                // upload names.
                File.Move(camFilepath, camFilePath);
                File.Move(gbfsFilePath, gbfs_userpath);
            }                        

            File.Delete(GetCustomDataPath(string.Format("{0}.UPLOAD", uploadSessionID)));
            Log.Info("Layer upload complete: {0}", gbfsfilename);
            return true;
        }

        /// <summary>
        /// Drops and disposes any cached repository for the key, then deletes the named files from
        /// CustomDataFolder if they exist.
        /// </summary>
        private static void DeleteDataFiles(string layerName, string gbfsFileName, string styleFileName, string configFileName)
        {
            // Callers already hold LayerLock. Monitor locks are re-entrant for the same thread, so
            // this nested lock does not deadlock.
            lock (StackTile.LayerLock)
            {
                // The key is the user-prefixed cache key, not a bare layer name.
                if (StackTile.LayerCache.ContainsKey(layerName))
                {
                    var container = StackTile.LayerCache[layerName];
                    StackTile.LayerCache.Remove(layerName);
                    // If this thread was pointed at the repository being disposed, the pointer is
                    // cleared so later queries on this thread cannot use a disposed repository.
                    if (Repository.CurrentThreadRepository == container.TileRepository)
                    {
                        Repository.CurrentThreadRepository = null;
                    }

                    container.TileRepository.Dispose();
                    container.TileRepository = null;
                    GC.Collect();
                    // Runs pending finalizers after the dispose and before the file deletes below,
                    // so handles released only on finalization are closed before File.Delete is
                    // reached.
                    GC.WaitForPendingFinalizers();
                }

                // remove .gbfs file
                if (!string.IsNullOrEmpty(gbfsFileName))
                {
                    if (File.Exists(Path.Combine(CustomDataFolder, gbfsFileName)))
                    {
                        File.Delete(Path.Combine(CustomDataFolder, gbfsFileName));
                    }
                }

                //Remove .sty file.
                if (!string.IsNullOrEmpty(styleFileName))
                {
                    if (File.Exists(Path.Combine(CustomDataFolder, styleFileName)))
                    {
                        File.Delete(Path.Combine(CustomDataFolder, styleFileName));
                    }
                }

                //Remove .config file.
                if (!string.IsNullOrEmpty(configFileName))
                {
                    if (File.Exists(Path.Combine(CustomDataFolder, configFileName)))
                    {
                        File.Delete(Path.Combine(CustomDataFolder, configFileName));
                    }
                }
            }
        }
        #endregion
    }
}
