/*
 * Turns user names into numeric user IDs through ServerAuthenticator.Users, then passes them to
 * CDOLT layer, config and server calls, or to ServerAuthenticator for account changes. A static
 * constructor loads IP ranges once from an XML file named by the CustomDataMasks app setting.
 * MasksEmpty and PassesMask then read that shared list. Each call that takes a username relies on
 * that name already being a key in Users.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using Support;
using Zennetia.SyraLor.GeoStream.Authentication;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
	public static class CDOLTAdmin
	{
		/// <summary>
		/// Filled only by the static constructor, this stays empty if the setting is absent or if
		/// loading fails before any mask is added.
		/// </summary>
		private static List<DrillDownAdapters.IpRange> m_Masks;

		static CDOLTAdmin()
		{
			m_Masks = new List<DrillDownAdapters.IpRange>();
			if (ConfigurationManager.AppSettings["CustomDataMasks"] != null)
			{
				// The configured value is resolved relative to the web application's root
				// directory.
				string path = Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["CustomDataMasks"]);
				// Any exception while opening, deserializing or parsing ends loading with no error
				// raised, and ranges parsed before the failure stay in the list.
				try
				{
					using (StreamReader reader = new StreamReader(path))
					{
						XmlReaderSettings settings = new XmlReaderSettings();
						// With DTDs ignored and no resolver set, the XML reader fetches no
						// external entities or documents.
						settings.DtdProcessing = DtdProcessing.Ignore;
						settings.XmlResolver = null;
						using (XmlReader xmlReader = XmlReader.Create(reader, settings))
						{
							XmlSerializer serializer = new XmlSerializer(typeof(Netmasks));
							Netmasks masks = (Netmasks)serializer.Deserialize(xmlReader);
							foreach (string mask in masks.netmask)
							{
								m_Masks.Add(DrillDownAdapters.IpRange.Parse(mask));
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public static bool MasksEmpty()
		{
			return m_Masks.Count == 0;
		}

		/// <summary>
		/// This scans in list order and returns true at the first range containing the address, so
		/// with no masks loaded every address fails.
		/// </summary>
		public static bool PassesMask(IPAddress ip)
		{
			foreach (DrillDownAdapters.IpRange range in m_Masks)
			{
				if (range.Contains(ip))
				{
					return true;
				}
			}
			return false;
		}

		public static List<string> GetUserNames()
		{
			List<string> names = new List<string>();
			foreach (KeyValuePair<string, AuthenticatedUser> user in ServerAuthenticator.Users)
			{
				names.Add(user.Key);
			}
			return names;
		}

		public static ulong GetUserID(string username)
		{
			return ServerAuthenticator.Users[username].UserId;
		}

		public static UserConfig LoadUserData(string username)
		{
			ulong userId = ServerAuthenticator.Users[username].UserId;
			return CDOLT.GetUserConfig(userId);
		}

		public static bool AddUserToLayer(string username, string layername, string userNameToAdd)
		{
			// Both the acting user and the user being added are resolved to IDs before CDOLT
			// receives them.
			return CDOLT.AddUserToLayerById(layername, ServerAuthenticator.Users[username].UserId, ServerAuthenticator.Users[userNameToAdd].UserId);
		}

		public static bool DeleteUserFromLayer(string username, string layername, string userNameToRemove)
		{
			return CDOLT.RemoveUserFromLayerById(layername, ServerAuthenticator.Users[username].UserId, ServerAuthenticator.Users[userNameToRemove].UserId);
		}

		public static bool DeleteLayer(string username, string layername)
		{
			return CDOLT.DeleteLayerForUser(username, ServerAuthenticator.Users[username].UserId, layername);
		}

		public static void RenameLayer(string username, string oldLayerName, string newLayerName)
		{
			CDOLT.RenameLayerForUser(username, ServerAuthenticator.Users[username].UserId, oldLayerName, newLayerName);
		}

		public static bool IsLayerNameValid(string name, out string reason)
		{
			return DrillDownAdapters.NameValidator.TryValidateName(name, out reason);
		}

		/// <summary>
		/// The account is registered with the authenticator first, and then its CDOLT config file
		/// is created with the same ID.
		/// </summary>
		public static void AddCDOLTUser(string username, string Password, ulong UserID)
		{
			ServerAuthenticator.AddUser(username, Password, UserID);
			CDOLT.CreateUserConfigFile(username, UserID);
		}

		public static void UpdateGeoStreamServer(string username, string geostreamServer)
		{
			CDOLT.SetUserGeoStreamServer(ServerAuthenticator.Users[username].UserId, geostreamServer);
		}

		public static void DeleteCDOLTUser(string username)
		{
			ServerAuthenticator.RemoveUser(ServerAuthenticator.Users[username].UserId);
		}

		public static void SetPassword(string username, string newPassword)
		{
			ServerAuthenticator.ChangePassword(ServerAuthenticator.Users[username].UserId, newPassword);
		}
	}
}
