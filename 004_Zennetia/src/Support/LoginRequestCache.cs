/*
 * Keeps login requests in an in-memory RoundRobinSlots cache and mirrors each one to a persistent
 * attribute store. SetRecord writes to both, and FindRecord tries the cache first. If the cache
 * lookup throws, FindRecord polls the store a few times before giving up. Each stored record
 * carries this instance's generated server ID, which Close uses to delete that instance's records.
 * One static background thread periodically removes expired records from the store.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Server;

namespace Support
{
	class LoginRequestCache : IGeoDataSource
	{
		const string _serverAttribute = "Server";
		const string _requestAttribute = "RequestID";
		const string _usernameAttribute = "Username";
		const string _randomnessAttribute = "Randomness";
		const string _userIDAttribute = "UserID";
		const string _ipAddressAttribute = "IPAddress";
		const string _ipMaskAttribute = "IPMask";
		const string _validTillAttribute = "ValidTill";

		/// <summary>
		/// This is the number of store lookups FindRecord makes after the cache lookup throws; with
		/// a 1-second pause between them, the worst case waits about 2 seconds.
		/// </summary>
		const int _retryCountOnException = 3;

		IAttributeStore _persistentDatabase;
		RoundRobinSlots _cache;

		string _serverIDVal;
		/// <summary>
		/// The field is static, so one cleanup thread serves every instance; the first constructor
		/// to find it null starts it.
		/// </summary>
		static System.Threading.Thread _cleanupThread;

		public LoginRequestCache(IAttributeStore persistentDatabase)
		{
			_persistentDatabase = persistentDatabase;

			_cache = new RoundRobinSlots();

			if(_cleanupThread == null)
			{
				_cleanupThread = new System.Threading.Thread(CleanupLoginRequests);
				_cleanupThread.Name = "CleanUpLoginRequests";
				_cleanupThread.Priority = System.Threading.ThreadPriority.BelowNormal;
				_cleanupThread.IsBackground = true;
				_cleanupThread.Start();
			}
		}

		public uint GetRecordCount()
		{
			return _cache.GetRecordCount();
		}

		public void SetRecord(uint requestID, RepositoryDescriptor credentialsRequest)
		{
			_cache.SetRecord(requestID, credentialsRequest);

			// The store write is queued on the worker pool rather than done inline. Its key joins
			// the request ID with this instance's server ID.
			AttributeWriteTask request = new AttributeWriteTask(_persistentDatabase, ServerIDKey(requestID), ArgumentsFromReq(credentialsRequest, requestID), GeoStreamSettings.GeoStreamLog);
			WorkerPool.AddTask(request);
		}

		Dictionary<string, string> ArgumentsFromReq(RepositoryDescriptor credentialsRequest, uint requestID)
		{
			Dictionary<string, string> additionalArguments = SerializeRequest(credentialsRequest);

			additionalArguments.Add(_serverAttribute, ServerIDVal);
			additionalArguments.Add(_requestAttribute, requestID.ToString());
			return additionalArguments;
		}

		/// <summary>
		/// When the cache lookup succeeds, its result is returned. Otherwise the original exception
		/// is kept and rethrown only if the store also yields nothing. Example: a record found on
		/// the second store attempt counts as a delayed multi-server authentication.
		/// </summary>
		public StampedItem FindRecord(uint requestID, Guid cookieID, AuthenticateHandler requestReference)
		{
			Exception ex = null;

			try
			{
				StampedItem cred = _cache.FindRecord(requestID, cookieID, requestReference);
				AuthenticationCounters.RecordSingleServerAuthentication();
				return cred;
			}
			catch(Exception exc)
			{
				ex = exc;
			}

			for(int i = 0; i < _retryCountOnException; ++i)
			{
				StampedItem cred = FindCred(requestID, cookieID, requestReference);

				if(cred != null)
				{
					if(0 == i)
					{
						AuthenticationCounters.RecordMultipleServersAuthentication();
					}
					else
					{
						AuthenticationCounters.RecordDelayedMultipleServersAuthentication();
					}
					return cred;
				}

				// There is no pause after the last attempt, so failure is reported without an
				// extra wait.
				if(i < _retryCountOnException - 1)
				{
					System.Threading.Thread.Sleep(1000);
				}
			}

			AuthenticationCounters.RecordFailedAuthentication();

			throw ex;
		}

		/// <summary>
		/// Returns the first stored record that both parses and passes ValidateRequest. Records
		/// that throw in either step are skipped, and null means none matched.
		/// </summary>
		private StampedItem FindCred(uint requestID, Guid cookieID, AuthenticateHandler requestReference)
		{
			IEnumerable<Dictionary<string, string>> validatedResults = _persistentDatabase.FindItems(_requestAttribute, AttributeOperator.EqualTo, requestID.ToString(), true);

			foreach(Dictionary<string, string> credentialsFromAttributes in validatedResults)
			{
				try
				{
					RepositoryDescriptor credentialsReference = LoginFromDictionary(credentialsFromAttributes);
					StampedItem cred = RoundRobinSlots.ValidateRequest(credentialsReference, cookieID, requestReference);

					return cred;
				}
				catch
				{
				}
			}

			return null;
		}

		public void Close()
		{
			_cache.Close();
			// Removes every stored record tagged with this instance's server ID, not just the
			// expired ones.
			_persistentDatabase.DeleteItems(_serverAttribute, AttributeOperator.EqualTo, ServerIDVal, false);
		}

		/// <summary>
		/// Wait one to three days before removing expired requests, then execute again every 3 days.
		/// </summary>
		void CleanupLoginRequests()
		{
			// Next(48) yields 0 to 47, so the first pass starts after 24 to 71 hours.
			System.Threading.Thread.Sleep(new TimeSpan(24 + new Random().Next(48), 0, 0));
			// Only the first failure is logged; when the flag is cleared after that, later
			// failures are swallowed silently.
			bool exceptionAlreadyLogged = true;

			while(true)
			{
				try
				{
					// Records whose ValidTill ticks fall before one hour ago are removed, which
					// leaves an hour of slack past expiry.
					string oldestAllowed = DateTime.UtcNow.AddHours(-1.0).Ticks.ToString();
					_persistentDatabase.DeleteItems(_validTillAttribute, AttributeOperator.LessThan, oldestAllowed, false);
				}
				catch(Exception ex)
				{
					if(exceptionAlreadyLogged)
					{
						GeoStreamSettings.GeoStreamLog.LogException(ex, "Exception thrown while cleaning up login requests. Further exceptions will be suppressed.");
						exceptionAlreadyLogged = false;
					}
				}

				System.Threading.Thread.Sleep(new TimeSpan(72, 0, 0));
			}
		}
		
		/// <summary>
		/// Example: request 42 becomes "42-" followed by this instance's GUID.
		/// </summary>
		string ServerIDKey(uint requestID)
		{
			return string.Format("{0}-{1}", requestID, ServerIDVal);
		}

		/// <summary>
		/// The ID is generated lazily once per instance, so every record this instance writes, and
		/// that Close deletes, shares one ID.
		/// </summary>
		string ServerIDVal
		{
			get
			{
				if(_serverIDVal == null)
				{
					_serverIDVal = Guid.NewGuid().ToString();
				}

				return _serverIDVal;
			}
		}

		/// <summary>
		/// The IP address is stored as Base64 of its bytes and the timestamp as a tick count;
		/// LoginFromDictionary reverses both.
		/// </summary>
		Dictionary<string, string> SerializeRequest(RepositoryDescriptor credentialsRequest)
		{
			Dictionary<string, string> credentialsAsDictionary;

			credentialsAsDictionary = new Dictionary<string, string>()
			{
				{ _usernameAttribute, credentialsRequest.Name },
				{ _randomnessAttribute, credentialsRequest.Id.ToString() },
				{ _userIDAttribute, credentialsRequest.Kind.Id.ToString() },
				{ _ipAddressAttribute, Convert.ToBase64String(credentialsRequest.Kind.Kind.Address.GetAddressBytes()) },
				{ _ipMaskAttribute, credentialsRequest.Kind.Kind.Mask.ToString() },
				{ _validTillAttribute, credentialsRequest.Kind.Timestamp.Ticks.ToString() },
			};
			return credentialsAsDictionary;
		}

		RepositoryDescriptor LoginFromDictionary(Dictionary<string, string> credentialsAsDictionary)
		{
			// A missing key or a malformed value throws here; FindCred catches that and moves on
			// to the next record.
			string uname = credentialsAsDictionary[_usernameAttribute];
			Guid ran = new Guid(credentialsAsDictionary[_randomnessAttribute]);
			ulong userID = Convert.ToUInt64(credentialsAsDictionary[_userIDAttribute]);
			IPAddress addr = new IPAddress(Convert.FromBase64String(credentialsAsDictionary[_ipAddressAttribute]));
			UInt32 mask = Convert.ToUInt32(credentialsAsDictionary[_ipMaskAttribute]);
			DateTime validTill = new DateTime(Int64.Parse(credentialsAsDictionary[_validTillAttribute]));
			IpRange ipMask = new IpRange(addr, mask);
			StampedItem userPlace = new StampedItem(userID, ipMask, validTill);
			RepositoryDescriptor request = new RepositoryDescriptor(uname, ran, userPlace);
			return request;
		}
	}
}
