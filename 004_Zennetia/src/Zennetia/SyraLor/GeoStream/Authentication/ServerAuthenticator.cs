/*
 * Keeps a process-wide table of users, loaded from an auth file (XML or comma-separated text), an
 * optional per-user info XML and a friends file that maps IP ranges to users, and issues and
 * checks access tokens for those users. A client first calls GetLoginToken, which stores a login
 * request under the history's current record count. Login then finds that record by id and
 * supplied credentials and encodes it into a Guid token with the server key. Later requests go
 * through ValidateRequest, ValidateToken and Validate, which decode the token, check its expiry
 * and the caller's address, and map the embedded user id back to a user; a request with no token
 * falls back to a friends-file entry for the caller's address. ReloadUsers builds new tables and
 * swaps them in only when a load succeeds, while AddUser, RemoveUser and ChangePassword rewrite
 * the XML auth file on disk under the shared lock.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using Zennetia.SyraLor.Authentication;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream.Server;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Internal;
using System.IO;
using Support;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
	public class ServerAuthenticator : Authenticator
	{
		private const string PluginSettingsKey = "LoginRequestsHistoryPlugin";
		private const string RegionSettingsKey = "LoginRequestsHistoryRegion";
		private const string DomainSettingsKey = "LoginRequestsHistoryDomain";

		/// <summary>
		/// Held while a login request is recorded and while the auth file is rewritten.
		/// </summary>
		static readonly object _lock;

		[Unobfuscated]
		internal static Dictionary<string, AuthenticatedUser> Users;
		/// <summary>
		/// Maps the user id carried in a decoded token to a username, which then indexes Users;
		/// Validate relies on both tables coming from the same reload.
		/// </summary>
		static Dictionary<ulong, string> _ids2Users;
		
		/// <summary>
		/// Friends-file entries (an IP range plus a user), consulted only for requests that carry
		/// no token.
		/// </summary>
		static List<TileSession> _authorisedUsers;

		/// <summary>
		/// Encodes the record found by Login into a Guid token and decodes it again in
		/// VerifyAuthToken, so a token only decodes under the key it was built with.
		/// </summary>
		static readonly TokenCodec _serverKeyPair;
		/// <summary>
		/// Upper bound on a session, and also the expiry given when the requested one is unset or
		/// too near.
		/// </summary>
		static readonly TimeSpan _maxSessionTimeSpan;

		static IGeoDataSource _loginHistory;
		static IAuthenticationSource _authSource;

		public static IAuthenticationSource AuthenticationSource
		{
			get { return _authSource; }
			// Assigning a source reloads at once, so the current tables are replaced if the new
			// source's files load.
			set { _authSource = value; ReloadUsers(); }
		}

		internal static IGeoDataSource LoginHistory { get { return _loginHistory; } set { _loginHistory = value; } }

		static ServerAuthenticator()
		{
			// The collections and default source must exist before ReloadUsers runs at the end,
			// since reloading reads AuthenticationSource and clears these collections.
			_lock = new object();
			_authorisedUsers = new List<TileSession>();
			Users = new Dictionary<string, AuthenticatedUser>();
			_authSource = new FileAuthenticationSource();

			var serverKey = ConfigurationManager.AppSettings["ServerKey"];
			if (serverKey != null)
			{
				_serverKeyPair = new TokenCodec(serverKey);
			}
			else
			{
				// Without a configured ServerKey the tokens are encoded with a key made at random when the server starts.
				var randomKey = new byte[16];
				using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(randomKey);
				_serverKeyPair = new TokenCodec(new Guid(randomKey));
			}
			
			// MaxSessionLength is read only when the source has an auth file and is parsed by
			// TimeSpan.Parse, so "30.00:00:00" gives 30 days; otherwise one year stays.
			var maxSessionTimeSpan = TimeSpan.FromDays(365);
			if (AuthenticationSource.AuthFile != null)
			{
				if (ConfigurationManager.AppSettings["MaxSessionLength"] != null)
				{
					maxSessionTimeSpan = TimeSpan.Parse(ConfigurationManager.AppSettings["MaxSessionLength"]);
				}

				_ids2Users = new Dictionary<ulong, string>();
			}

			_maxSessionTimeSpan = maxSessionTimeSpan;

			// A store loaded from the configured plugin backs login requests through
			// LoginRequestCache; with no plugin an in-process RoundRobinSlots holds them.
			var store = TryLoadAttributeStore();
			if (store != null)
			{
				GeoStreamSettings.GeoStreamLog.Info("LoginRequestsHistory plugin found; using DistributedLoginRequestHistory.");
				_loginHistory = new LoginRequestCache(store);
			}
			else
			{
				_loginHistory = new RoundRobinSlots();
			}

			if (AuthenticationSource.AuthFile != null)
			{
				ReloadUsers();
			}
		}

		/// <summary>
		/// Attempts to load an IAttributeStore from the Geostream bin directory.
		/// </summary>
		static IAttributeStore TryLoadAttributeStore()
		{
			// Stays null unless TryLoadPlugin invokes the callback; a null result selects the
			// in-process history.
			IAttributeStore attributeStore = null;

			var pluginName = ConfigurationManager.AppSettings[PluginSettingsKey];
			if (!String.IsNullOrEmpty(pluginName))
			{
				// A setting of Foo gives the path BinDirectory + "/Foo.dll".
				var plugin = string.Format("{0}/{1}.dll", GeoStreamSettings.BinDirectory, pluginName);
				GeoStreamSettings.TryLoadPlugin<IAttributeStore>(
					plugin,
					store => attributeStore = store,
					GeoStreamSettings.GeoStreamLog,
					RegionSettingsKey,
					DomainSettingsKey);
			}

			return attributeStore;
		}

		public static LoginToken GetLoginToken(string username, string ipAddress, uint mask, DateTime expiry)
		{
			LoginToken token;
			lock (_lock)
			{
				// The id is the history's record count read under the lock, so two concurrent
				// callers do not get the same id.
				var requestId = _loginHistory.GetRecordCount();
				token = new LoginToken(requestId);

				// GenerateAuthList throws NoSuchUserException for an unknown name before anything
				// is stored, and IPAddress.Parse throws on a malformed address.
				var request = new RepositoryDescriptor(username, token.Randomness, GenerateAuthList(username, IPAddress.Parse(ipAddress), mask, expiry));
				try
				{
					// The busy exception from SetRecord is caught, so the token is returned
					// whether or not the record was stored.
					_loginHistory.SetRecord(requestId, request);
				}
				catch (GeoStreamServerBusyException)
				{
				}
			}
			return token;
		}

		public static Guid Login(int loginId, Guid suppliedCredentials, out DateTime expiry, out uint iprange)
		{
			// The history matches the supplied credentials against the stored request using
			// Authenticator.GenerateLoginCredentials; the id is cast to uint for the lookup.
			var request = _loginHistory.FindRecord((uint) loginId, suppliedCredentials, Authenticator.GenerateLoginCredentials);
			expiry = request.Timestamp;

			if (DateTime.UtcNow > request.Timestamp)
				throw new AuthenticationTokenExpiredException();

			iprange = request.Kind.Mask;
			
			// The returned Guid is the whole record encrypted with the server key, which
			// VerifyAuthToken later decodes.
			return _serverKeyPair.Encode(request);
		}

		/// <summary>
		/// Clamps the requested expiry: with a 365-day limit, a request two years ahead becomes now
		/// + 365 days, and DateTime.MinValue or a time under a minute away also becomes now + 365
		/// days, not a short session.
		/// </summary>
		static StampedItem GenerateAuthList(string username, IPAddress ipAddress, uint mask, DateTime expiry)
		{
			AuthenticatedUser user;
			if (username == null || !Users.TryGetValue(username, out user))
				throw new NoSuchUserException(username);
			
			if (expiry > DateTime.UtcNow + _maxSessionTimeSpan)
				expiry = DateTime.UtcNow + _maxSessionTimeSpan;

			if (expiry == DateTime.MinValue || expiry < DateTime.UtcNow.AddMinutes(1))
				expiry = DateTime.UtcNow + _maxSessionTimeSpan;

			var ipRange = new IpRange(ipAddress, mask);
			
			return new StampedItem(user.UserId, ipRange, expiry);
		}

		internal static AuthenticatedUser ValidateRequest(HttpRequest request)
		{
			// The short parameter name "a" wins over "auth_geostream" when both are present.
			var credentials = request["a"] ?? request["auth_geostream"];
			return ValidateToken(credentials, request.UserHostAddress);
		}

		internal static AuthenticatedUser ValidateToken(string credentials, string userHostAddress)
		{
			// An empty or malformed credential string becomes Guid.Empty, which Validate treats as
			// no token and answers from the friends entries instead of failing.
			var authToken = Guid.Empty;
			if (!String.IsNullOrEmpty(credentials))
			{
				try
				{
					authToken = new Guid(credentials);
				}
				catch (FormatException){}
			}
			return Validate(authToken, userHostAddress);
		}

		public static AuthenticatedUser Validate(Guid authToken, string ipAddress)
		{
			// IPAddress.Parse throws FormatException for a string that is not an address.
			var address = IPAddress.Parse(ipAddress);
			if (authToken != Guid.Empty)
			{
				var authList = VerifyAuthToken(authToken, address);
				return Validate(authList);
			}
			else
			{
				return GetLoopbackAuth(address);
			}
		}

		static StampedItem VerifyAuthToken(Guid credentials, IPAddress ipAddress)
		{
			// Expiry is checked before the address, so an expired token from the wrong address
			// reports expiry.
			var authList = _serverKeyPair.Decode(credentials);

			if (DateTime.UtcNow > authList.Timestamp)
				throw new AuthenticationTokenExpiredException();

			if (!authList.Kind.IsIpInRange(ipAddress))
				throw new UnauthorizedIpException(ipAddress);

			return authList;
		}

		static AuthenticatedUser Validate(StampedItem authList)
		{
			string username;
			// A token for a user id dropped by a later reload fails here, even though it still
			// decodes and has not expired.
			if (!_ids2Users.TryGetValue(authList.Id, out username))
				throw new NoSuchUserIdException(authList.Id);

			AuthenticatedUser user;
			if (Users.TryGetValue(username, out user))
				return user;
			throw new NoSuchUserException(username);
		}

		static AuthenticatedUser GetLoopbackAuth(IPAddress ipAddress)
		{
			foreach (var auth in _authorisedUsers)
			{
				if (IPAddress.IsLoopback(auth.Context.Ip) && IPAddress.IsLoopback(ipAddress) || auth.Context.IsIpInRange(ipAddress))
				{
					return auth.User;
				}
			}
			throw new AuthenticationRequiredException();
		}

		internal static void AddUser(string username, string userpassword, ulong uid)
		{
			if (!File.Exists(AuthenticationSource.AuthFile))
			{
				throw new Exception("No user file found.");
			}

			// CompareTo is case-sensitive here, so a file ending in .XML is rejected.
			if (Path.GetExtension(AuthenticationSource.AuthFile).CompareTo(".xml") != 0)
			{
				throw new Exception("User file is not xml.");
			}

			// Duplicates are checked against the in-memory tables, not the file. This method does
			// not touch Users; the new user appears there only after ReloadUsers reads the file
			// again.
			if (Users.ContainsKey(username))
			{
				throw new Exception("Already a user with that name.");
			}

			foreach (KeyValuePair<string, AuthenticatedUser> user in Users)
			{
				if (user.Value.UserId == uid)
				{
					throw new Exception("UserID is already in use.");
				}
			}

			lock (_lock)
			{

				var doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(AuthenticationSource.AuthFile);
				var usersNode = doc.SelectSingleNode("users");

				// Writes a user element with an id attribute and name and password children, the
				// same shape ReloadFromProviders reads back.
				var userNode = doc.CreateElement("user");
				var uidNode = doc.CreateAttribute("id");
				uidNode.Value = uid.ToString();
				userNode.Attributes.Append(uidNode);

				var usernameNode = doc.CreateElement("name");
				usernameNode.InnerText = username;

				var passwordNode = doc.CreateElement("password");
				passwordNode.InnerText = userpassword;

				userNode.AppendChild(usernameNode);
				userNode.AppendChild(passwordNode);

				usersNode.AppendChild(userNode);

				doc.Save(AuthenticationSource.AuthFile);
			}
		}

		internal static void RemoveUser(UInt64 uid)
		{
			if (!File.Exists(AuthenticationSource.AuthFile))
			{
				throw new Exception("No user file found.");
			}

			if (Path.GetExtension(AuthenticationSource.AuthFile).CompareTo(".xml") != 0)
			{
				throw new Exception("User file is not xml.");
			}

			lock (_lock)
			{
				var doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(AuthenticationSource.AuthFile);

				XmlNode deletionTarget = null;
				// The user is found by its id attribute, with the uid written in decimal.
				deletionTarget = doc.SelectSingleNode("users/user[@id='" + uid + "']");

				if (deletionTarget == null)
				{
					throw new Exception("No such user found.");
				}

				deletionTarget.ParentNode.RemoveChild(deletionTarget);

				doc.Save(AuthenticationSource.AuthFile);
			}
		}

		internal static void ChangePassword(UInt64 uid, string newPassword)
		{
			if (!File.Exists(AuthenticationSource.AuthFile))
			{
				throw new Exception("No user file found.");
			}

			if (Path.GetExtension(AuthenticationSource.AuthFile).CompareTo(".xml") != 0)
			{
				throw new Exception("User file is not xml.");
			}

			lock (_lock)
			{
				var doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(AuthenticationSource.AuthFile);

				XmlNode targetUser = null;
				targetUser = doc.SelectSingleNode("users/user[@id='" + uid + "']");

				if (targetUser == null)
				{
					throw new Exception("No such user found.");
				}

				// Assumes the user element has a password child, the same shape AddUser writes.
				var userPassword = targetUser.SelectSingleNode("password");
				userPassword.InnerText = newPassword;
				doc.Save(AuthenticationSource.AuthFile);
			}
		}

		/// <summary>
		/// Clears the old collections and closes the login history before the new tables are
		/// assigned; the clears affect any code still holding the old instances.
		/// </summary>
		static void ResetCollectionsOnReload()
		{
			Users.Clear();
			_authorisedUsers.Clear();
			_ids2Users.Clear();
			_loginHistory.Close();
		}

		public static void ReloadUsers()
		{
			// Primary files are tried first, then the backup set; the source is told which one
			// loaded, and if neither does, the current tables remain.
			if (ReloadFromProviders(	AuthenticationSource.AuthFile,
										AuthenticationSource.UserInfoFile,
										AuthenticationSource.FriendsFile))
			{
				AuthenticationSource.ReloadedPrimary();
			}
			else if (ReloadFromProviders(	AuthenticationSource.BackupAuthFile,
											AuthenticationSource.BackupUserInfoFile,
											AuthenticationSource.BackupFriendsFile))
			{
				AuthenticationSource.ReloadedBackup();
			}
			else
			{
				Log.Error("Could not find any authorization config files, or files could not be processed.");
			}
		}

		static bool ReloadFromProviders(string authSource, string infoSource, string friendsSource)
		{
			// Everything is built into locals and published only on success, so a failed load
			// leaves the live tables untouched.
			var users = new Dictionary<string, AuthenticatedUser>();
			var ids2Users = new Dictionary<UInt64, string>();
			var authList = new List<TileSession>();
			var success = false;

			try
			{
				XmlDocument cfgFile = null;
				if (infoSource != null && File.Exists(infoSource))
				{
					cfgFile = new XmlDocument();
					cfgFile.XmlResolver = null;
					cfgFile.Load(infoSource);
				}

				// Up to five attempts, sleeping 500 ms after an IOException such as a file still
				// being written. Any other exception, including a parse error or a duplicate id
				// rejected by ids2Users.Add, is logged and returns false.
				for (var i = 0; i < 5; i++)
				{
					try
					{
						users.Clear();
						ids2Users.Clear();
						authList.Clear();
						var foundUsers = authSource != null && File.Exists(authSource);
						if (foundUsers)
						{
							if (Path.GetExtension(authSource).CompareTo(".xml") == 0)
							{
								var doc = new XmlDocument();
								doc.XmlResolver = null;
								doc.Load(authSource);
								var nodes = doc.SelectNodes("users/user");
								foreach (XmlElement node in nodes)
								{
									var uid = UInt64.Parse(node.GetAttribute("id"));
									var username = node.SelectSingleNode("name").InnerText;
									var password = node.SelectSingleNode("password").InnerText;
									ids2Users.Add(uid, username);

									XmlNode userInfo = null;
									if (cfgFile != null)
									{
										// Per-user info comes from the info file's user element
										// with the same id; in the XML format, a missing entry
										// falls back to the user element itself.
										userInfo = cfgFile.SelectSingleNode("users/user[@id='" + uid + "']");
									}

									if (userInfo == null)
									{
										userInfo = node;
									}

									var user = new AuthenticatedUser(username, password, uid, userInfo);
									// A repeated username overwrites the earlier entry in users,
									// whereas a repeated id has already thrown at ids2Users.Add.
									users[username] = user;
								}
							}
							else
							{
								using (var file = new StreamReader(new FileStream(authSource, FileMode.Open, FileAccess.Read)))
								{
									string line;
									while ((line = file.ReadLine()) != null)
									{
										var trimmedLine = line.TrimStart(' ', '\t');
										if (trimmedLine.Length == 0 || trimmedLine[0] == '#')
											continue;

										// Each text line is "name, password, id", for example
										// "user1, pw, 42"; a line whose first non-blank character
										// is # is skipped, and a missing field throws and fails
										// the load.
										var userRow = trimmedLine.Split(',');
										var username = userRow[0].Trim();
										var password = userRow[1].Trim();
										var uid = UInt64.Parse(userRow[2].Trim());
										ids2Users.Add(uid, username);

										XmlNode userInfo = null;
										if (cfgFile != null)
										{
											userInfo = cfgFile.SelectSingleNode("users/user[@id='" + uid + "']");
										}

										var user = new AuthenticatedUser(username, password, uid, userInfo);
										users[username] = user;
									}
								}
							}
						}

						if (friendsSource != null && File.Exists(friendsSource))
						{
							using (var file = new StreamReader(new FileStream(friendsSource, FileMode.Open, FileAccess.Read)))
							{
								string line;
								while ((line = file.ReadLine()) != null)
								{
									var trimmedLine = line.TrimStart(' ', '\t');
									if (trimmedLine.Length == 0 || trimmedLine[0] == '#')
										continue;
									var authRow = trimmedLine.Split(',');

									// Each friends line is "range, username"; entries naming a
									// user absent from this load are logged and skipped.
									var ipRange = IpRange.Parse(authRow[0]);
									var username = authRow[1].Trim();

									AuthenticatedUser user;
									if (users.TryGetValue(username, out user))
									{
										authList.Add(new TileSession(ipRange, user));
									}
									else
									{
										Log.Error("Server is badly configured. Friends file contains a reference to an unknown user \"{0}\"", username);
									}
								}
							}
						}

						// Success depends only on the auth file existing; a missing friends or
						// info file does not fail the load.
						success = foundUsers;
						break;
					}
					catch (IOException)
					{
						Thread.Sleep(500);
					}
				}
			}
			catch (Exception ex)
			{
				Log.LogException(ex);
				return false;
			}

			if (success)
			{
				// Old tables are cleared, then the new ones are assigned.
				ResetCollectionsOnReload();

				Users = users;
				_ids2Users = ids2Users;
				_authorisedUsers = authList;
			}

			return success;
		}

	}
}
