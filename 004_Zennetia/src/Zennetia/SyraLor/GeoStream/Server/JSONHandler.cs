/*
 * Serves a JSON-RPC protocol over HTTP as an asynchronous ASP.NET handler. BeginProcessRequest
 * reads the request text from a POST body, a form field or the "p" query value, tokenizes it and
 * quick-deserializes it. It then resolves the target method by its JsonRpcMethod name through a
 * reflection cache and checks authentication. The call is then redirected to a worker server, run
 * inline, or queued on the WorkerPool. DoProcess fully deserializes the request, Invoke calls the
 * method with argument conversion and timing, and WriteResponse serializes the result as JSON or
 * as a JSONP callback call, optionally compressed. The method and attribute caches and the
 * outstanding-request list are static and shared across instances under locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Web;
using System.Configuration;
using System.Text;
using System.Web.Configuration;
using System.Text.RegularExpressions;
using System.Web.SessionState;

using Support;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Repositories;
using Zennetia.SyraLor.Serialization;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.GeoStream.Authentication;
using Zennetia.SyraLor.GeoFence;
using Zennetia.SyraLor.Routing;

namespace Zennetia.SyraLor.GeoStream.Server {
	/// <summary>
	/// Each method marked JsonRpcMethod is an RPC endpoint called by the attribute's name. The
	/// instance fields below are overwritten at the start of every BeginProcessRequest.
	/// </summary>
	public class JSONHandler : IHttpAsyncHandler, IRequiresSessionState {
		/// <summary>
		/// Set in DoProcess from the authentication result; stays null for the Test and Version
		/// methods, which skip authentication.
		/// </summary>
		protected AuthenticatedUser user;
		protected HttpContext Context;
		protected HttpRequest Request;
		protected HttpResponse Response;
		protected HttpSessionState Session;
		protected HttpServerUtility Server;
		protected Guid RequestId;
		/// <summary>
		/// Parsed from the request's client version string, or null when the request carries none.
		/// </summary>
		protected System.Version ClientVersion;
		protected ILogger Logger;

		/// <summary>
		/// HTTP verb of the current request; GetRequestStream compares it exactly against "POST"
		/// and "GET".
		/// </summary>
		protected String method = "";

		/// <summary>
		/// Maps a handler type to RPC names to every overload carrying that name; each type is
		/// scanned once, under a lock on this dictionary.
		/// </summary>
		private static Dictionary<Type, Dictionary<String, List<MethodInfo>>> methodInfo =
				new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		/// <summary>
		/// Caches GetCustomAttributes results per method and per attribute type.
		/// </summary>
		private static Dictionary<MethodInfo, Dictionary<Type, Object[]>> attributeLookup =
				new Dictionary<MethodInfo, Dictionary<Type, Object[]>>();

		/// <summary>
		/// Read once when the type initializes; only the value "true", in any case, turns
		/// compression on.
		/// </summary>
		private static bool gzipCompressJSON = WebConfigurationManager.AppSettings["CompressJSON"] != null
				&& WebConfigurationManager.AppSettings["CompressJSON"].Equals("true", StringComparison.CurrentCultureIgnoreCase);

		/// <summary>
		/// Assigned to Repository.CurrentThreadRepository at the start of each request and again
		/// after synchronous processing.
		/// </summary>
		private static UnsetRepository repository = new UnsetRepository();

		/// <summary>
		/// Spots a form-urlencoded POST whose body is actually a raw JSON request. [^a-z]* lets
		/// quotes, colons and spaces sit between "_class" and the class name.
		/// </summary>
		private static Regex s_autodetectJson = new Regex("_class[^a-z]*Zennetia.SyraLor.GeoStream.JSONRequest",
				RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Holds synchronous requests while they run; every access in this class locks the list
		/// itself.
		/// </summary>
		private static List<OutStandingRequest> _outStandingRequests = new List<OutStandingRequest>();

		/// <summary>
		/// A JSONP callback must be an identifier optionally followed by .member or [index] parts.
		/// For example, "app.cbs[2]" matches and "alert(1)" does not.
		/// </summary>
		private static Regex s_callbackName = new Regex(@"^[A-Za-z_$][\w$]*(?:\.[A-Za-z_$][\w$]*|\[\d+\])*$",
				RegexOptions.Compiled);

		/// <summary>
		/// Scans all public and non-public instance methods that are not abstract. Methods are
		/// keyed by the first JsonRpcMethod attribute's Name, not the CLR name, so several
		/// overloads can share one RPC name. The lookup is case-sensitive and yields null for an
		/// unknown name.
		/// </summary>
		protected static List<MethodInfo> GetMethodInfo(Type t, string methodname) {
			lock (methodInfo) {
				if(!methodInfo.ContainsKey(t)) {
					var methods = t.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

					var dico = new Dictionary<string, List<MethodInfo>>();
					foreach(var m in methods) {
						if(!m.IsAbstract) {
							var ma = ((JsonRpcMethodAttribute[])m.GetCustomAttributes(typeof(JsonRpcMethodAttribute),true));
							if(ma.Length > 0) {
								var name = ma[0].Name;

								List<MethodInfo> list;
								if(!dico.TryGetValue(name, out list))
									dico.Add(name, list = new List<MethodInfo>());

								list.Add(m);
							}
						}
					}
					methodInfo.Add(t, dico);
				}
				return methodInfo[t].ContainsKey(methodname) ? methodInfo[t][methodname] : null;
			}
		}

		/// <summary>
		/// The outer lock only finds or creates the per-method dictionary, and the inner lock
		/// guards that dictionary's own fill. The cache key ignores the inherit flag, so a pair
		/// returns whatever its first call computed.
		/// </summary>
		private static Object[] GetMethodAttribute(MethodInfo mi, Type t, bool inherit) {
			Dictionary<Type, Object[]> attributes;
			lock (attributeLookup) {
				if (!attributeLookup.TryGetValue(mi, out attributes)) {
					attributes = new Dictionary<Type, object[]>();
					attributeLookup.Add(mi, attributes);
				}
			}

			Object[] array;
			lock (attributes) {
				if (!attributes.TryGetValue(t, out array)) {
					array = mi.GetCustomAttributes(t, inherit);
					attributes.Add(t, array);
				}
			}
			return array;
		}

		[JsonRpcMethod("MultiCall", false)]
		internal JSONResponse[] MultiCall(params object[] args) {
			var ret = new JSONResponse[args.Length];

			for(int i = 0; i < args.Length; i++) {
				ret[i] = Invoke((JSONRequest)args[i]);
				if(ret[i].errorInfo != null) {
					throw new GeoStreamRPCException("An exception was thrown by a function in a MultiCall", ret[i].errorInfo.m_OriginalException);
				}
			}

			return ret;
		}

		[JsonRpcMethod("Countries", true)]
		public Country[] Countries(params object[] args) {
			return Repository.CurrentThreadRepository.Countries;
		}

		[JsonRpcMethod("GetCultures", true)]
		public GBCulture[] GetCultures(params object[] args) {
			// Stops browsers and proxies from caching the culture list.
			Response.Cache.SetCacheability(HttpCacheability.NoCache);
			return Settings.GetAvailableCultures();
		}

		[JsonRpcMethod("GetCopyrightString", true)]
		public String GetCopyrightString(params object[] args) {
			return Repository.CurrentThreadRepository.CopyrightString;
		}

		[JsonRpcMethod("ClientLoggingEnabled", true)]
		public bool ClientLoggingEnabled(params object[] args) {

			return GeoStreamSettings.LogClientInfo;
		}

		[JsonRpcMethod("GetUTCTime", true)]
		public DateTime GetUTCTime() {
			return DateTime.Now.ToUniversalTime();
		}

		[JsonRpcMethod("HaveCountry", true)]
		public bool HaveCountry(Country country) {
			return Repository.CurrentThreadRepository.HasCountry(country);
		}

		[JsonRpcMethod("Test", true)]
		public bool Test() {
			return true;
		}

		[JsonRpcMethod("HasCookies", true)]
		public bool HasCookies() {
			// Only checks whether an "auth_geostream" cookie is present; its value is not
			// examined.
			return Request.Cookies["auth_geostream"] != null;
		}

		[JsonRpcMethod("Version", true)]
		public string Version() {
			// ToString(4) yields all four parts, major.minor.build.revision.
			return Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
		}

		[JsonRpcMethod("UploadStyle", false)]
		public bool UploadStyle(String sourceStr, bool encrypted) {
			// Exact, case-sensitive comparison, unlike the CompressJSON setting.
			if (ConfigurationManager.AppSettings["AllowUploadedStyles"] != "true") {
				return false;
			}

			// Throws FormatException on text that is not valid Base64; Invoke turns this into an
			// error response.
			var bytes = Convert.FromBase64String(sourceStr);

			using(var source = new MemoryStream(bytes, false)) {
				ArrayList errors, warnings;
				var style = MapStyle.BuildStyleFromStream(source, encrypted, out errors, out warnings, false);

				if(errors != null && errors.Count > 0) {
					var ex = new InvalidOperationException("Chameleon file has errors");
					// The parser's error list travels in the exception's Data so it reaches the
					// error handling.
					ex.Data["errors"] = errors;
					throw ex;
				}

				// A style identical to the default is accepted but neither stored nor registered.
				if(style.ContentHash != MapStyle.DefaultStyle.ContentHash) {
					var stylesPath = Path.Combine(RepositoryRegistry.TileCacheFolder, "styles");

					if (!Directory.Exists(stylesPath))
						Directory.CreateDirectory(stylesPath);

					// Files are named by content hash plus an extension chosen by the encrypted
					// flag, so re-uploading the same style writes nothing new.
					var fileName = Path.Combine(stylesPath, style.ContentHash + (encrypted ? ".ecm" : ".cam"));
					if(!File.Exists(fileName))
						File.WriteAllBytes(fileName, bytes);

					// Registers the parsed style by hash, replacing any earlier entry with that
					// hash.
					TileBase.renderingParams[style.ContentHash] = style;
				}
				return true;
			}
		}

		/// <summary>
		/// Parsing and re-formatting the GUID normalizes the cache key. For example, "{ABC…}" and
		/// "abc…" reach the same entry. A malformed string throws FormatException, and a missing or
		/// expired entry throws ServerObjectExpiredException.
		/// </summary>
		protected Object GetObjectByGuid(string guid) {
			var obj = (this.Context.Cache[new System.Guid(guid).ToString ()]) ;
			if(obj == null)
				throw new ServerObjectExpiredException();

			return obj;
		}

		protected RouteMatrix GetRouteMatrixByGuid(string guid) {
			// An entry of a different type is reported the same way as an expired one.
			var rm = (this.Context.Cache[new System.Guid(guid).ToString()]) as RouteMatrix;
			if(rm == null) 
				throw new ServerObjectExpiredException();

			return rm;
		}

		internal CachedObject GetCacheItemByGuid(string guid) {
			var item = (this.Context.Cache[new System.Guid(guid).ToString()]) as CachedObject;
			if(item == null)
				throw new ServerObjectExpiredException();

			return item;
		}

		[JsonRpcMethod("getDatasetHashCode", true)]
		public string getDatasetHashCode() {
			// Formats the hash as uppercase hex, for example 255 becomes "FF".
			return String.Format("{0:X}", Zennetia.SyraLor.Repositories.Repository.CurrentThreadRepository.DatasetHashCode);
		}

		[JsonRpcMethod("GetServerInfo", true)]
		public ServerInfo GetServerInfo() {
			return new ServerInfo(user);
		}

		[JsonRpcMethod("GetAvailableData", true)]
		public DataSet[] GetAvailableData() {
			return user.GetAllowedDataSets();
		}

		[JsonRpcMethod("GetDefaultDataSet", true)]
		public DataSet GetDefaultDataSet() {
			return user.GetDefaultDataSet();
		}

		[Obsolete("Please use GetServerLayers to retrieve all layers.")]
		[JsonRpcMethod("GetWeatherLayers", false)]
		public WmsLayer[] GetWeatherLayers() {
			// Copies the dictionary values into an array for serialization.
			var layers = new List<WmsLayer>();

			foreach (WmsLayer layer in Tile.WmsLayers.Values) {
				layers.Add(layer);
			}

			return layers.ToArray();
		}

		[JsonRpcMethod("GetServerLayers", true)]
		public IServerLayer[] GetServerLayers() {
			return Tile.ServerLayers.ToArray();
		}

		[JsonRpcMethod("GetGeoStreamRenderers", true)]
		public String[] GetGeoStreamRenderers() {
			Response.Cache.SetCacheability(HttpCacheability.NoCache);
			return Settings.GetGeoStreamRenderers();
		}

		/// <summary>
		/// Uses a plain substring test, not q-value parsing. For "gzip, deflate" it reports gzip,
		/// and for "gzip;q=0, deflate" only deflate passes.
		/// </summary>
		static bool usingCompression(string encoding) {
			var currentContext = HttpContext.Current;

			var acceptEncoding = currentContext.Request.Headers["Accept-Encoding"];
			if (String.IsNullOrEmpty(acceptEncoding))
				return false;

			if (acceptEncoding.Contains(encoding) && !acceptEncoding.Contains(encoding + ";q=0"))
				return true;

			return false;
		}

		/// <summary>
		/// Gzip wins over deflate. The filter compresses everything written afterwards, so it must
		/// be installed before any body output.
		/// </summary>
		static void SetCompression() {
			var response = HttpContext.Current.Response;
			if (usingCompression("gzip")) {
				response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
				response.AppendHeader("Content-Encoding", "gzip");
			}
			else if (usingCompression("deflate")) {
				response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
				response.AppendHeader("Content-Encoding", "deflate");
			}
		}

		/// <summary>
		/// A form-urlencoded POST is read whole. A raw JSON request body is used as is, and
		/// otherwise the single form field or the "JSON-RPC" field is used. Other POST content
		/// types pass the input stream through, and GET uses the URL-decoded "p" value. Anything
		/// else yields null.
		/// </summary>
		protected Stream GetRequestStream() {
			if (this.method.Equals("POST")) {
				if(Request.ContentType.ToLower().StartsWith("application/x-www-form-urlencoded")) {
					var sr = new StreamReader(Request.InputStream);
					var body = sr.ReadToEnd();

					if(body.Trim().StartsWith("{")) {
						var m = s_autodetectJson.Match(body);

						if(m.Success) {
							return new MemoryStream(Encoding.UTF8.GetBytes(body));
						}
					}

					// With exactly one field, that field is taken whatever its name. If "JSON-RPC"
					// is absent, str is null and GetBytes throws, which BeginProcessRequest
					// reports as a 500.
					var str = Request.Form.Count == 1 ? Request.Form[0] : Request.Form["JSON-RPC"];
					return new MemoryStream(Encoding.UTF8.GetBytes(str));

				} else
					return Request.InputStream;
			} else if (this.method.Equals("GET")) {
				if(Request.QueryString["p"] == null) {
					return null;
				}
				return new MemoryStream(HttpUtility.UrlDecodeToBytes(Request.QueryString["p"]));
			}
			return null;
		}

		/// <summary>
		/// Rewinds the stream so the tokenizer reads it again from the start, which requires a
		/// seekable stream. The reader is not disposed, because disposing it would close the
		/// stream.
		/// </summary>
		private string GetStreamString(Stream stream) {
			var sr = new StreamReader(stream);
			var ret = sr.ReadToEnd();
			stream.Position = 0;
			return ret;
		}

		/// <summary>
		/// Allows the integer types JSON produces to widen into an enum, a Double or an Int64.
		/// Types are compared by their short Name, so Int32 to Int64 passes but Int64 to Int32
		/// fails.
		/// </summary>
		private bool typeIsCompatible(Type toType, Type fromType) {
			if (toType.IsAssignableFrom(fromType))
				return true; 

			if (toType.IsEnum) {
				if (fromType.Name == "Int32" || fromType.Name == "Int64" || fromType.Name == "UInt64") {
					return true;
				}
			}

			if (toType.Name == "Double") {
				if (fromType.Name == "Int32" || fromType.Name == "Int64" || fromType.Name == "UInt64") {
					return true;
				}
			}

			if (toType.Name == "Int64" && fromType.Name == "Int32") {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Turns a JSON object[] into the parameter's typed array through the array type's
		/// int-length constructor. For example, {"a","b"} becomes a string[2]. Any failure, such as
		/// an element of the wrong type, yields null, which the caller treats as an incompatible
		/// overload.
		/// </summary>
		private Object reCastFromJsonArrayToArray(Type toType, Object obj) {
			var fromType = obj.GetType();

			if (toType.IsArray && fromType.IsArray) {
				try {
				var source = obj as Object[];

				var cI = toType.GetConstructor(new Type[] { typeof(int) });
				Object[] reCastedObj = cI.Invoke(new Object[]{source.Length}) as Object[];

				System.Array.Copy(source, reCastedObj, source.Length);

				return reCastedObj;
				} catch { } // we do not care about a failure hence the catch
			}
			return null;
		}

		/// <summary>
		/// Resolves the overload again from the fully deserialized request, runs it, and wraps the
		/// result or the failure in a JSONResponse carrying the request id. Failures inside the try
		/// become error responses instead of propagating.
		/// </summary>
		protected JSONResponse Invoke(JSONRequest request) {
			Logger.Info("Invoking the JSON request");

			JSONResponse response = null;
			MethodInfo methodInfo = null;

			try {
				object[] parameters;
				methodInfo = GetMethodInfoAndArgs(request, out parameters);

				// Methods without MaximumExpectedProcessingTime get 200 ms.
				var maxTimeAttributes = GetMethodAttribute(methodInfo, typeof(MaximumExpectedProcessingTimeAttribute), true);
				TimeSpan maxExpectedProcessingTime = maxTimeAttributes.Length == 0
					? TimeSpan.FromMilliseconds(200)
					: ((MaximumExpectedProcessingTimeAttribute)maxTimeAttributes[0]).Value;

				object obj = null;
				// The callback receives the elapsed time and only logs. For example, a 350 ms call
				// against the 200 ms default logs an error with the raw request.
				JobTimeoutRunner.Run(() => obj = methodInfo.Invoke(this, parameters), delegate(TimeSpan time) {
					if (time > maxExpectedProcessingTime) {
						Logger.Error("{0} request surpassed the maximum expected processing time of {1}ms, it took {2}ms. Raw JSON request data: {3}",
							methodInfo.Name, maxExpectedProcessingTime.TotalMilliseconds, time.TotalMilliseconds, request.RequestString);
					}
				});

				response = new JSONResponse(obj, request.id);

				if(response == null) {
					var args = new List<string>();
					foreach(object param in request.parameters) {
						args.Add(param.GetType().Name);
					}
					throw new GeoStreamRPCException(string.Format("No compatible method \"{0}\" for the given argument types {1}.", request.method, string.Join(", ", args.ToArray())));
				}

				GeoStreamStatistics.IncrementJsonRequestsServed();
			} catch(TargetInvocationException tie) {
				Logger.LogException(tie);
				GeoStreamStatistics.IncrementJsonRequestsFailed();

				string rootMessage = string.Format("The call to the JSON RPC method, {0}", methodInfo.Name);

				Exception reason =
					tie.InnerException is Zennetia.SyraLor.Routing.RouteCanceledException ?
						new GeoStreamRPCException(rootMessage + ", timed out.") :
					tie.InnerException is Zennetia.SyraLor.Exceptions.RoutingOutOfMemoryException ?
						new GeoStreamRPCException(rootMessage + ", exceeded the server's set memory usage limit.") :
					tie.InnerException;

				response = new JSONResponse(reason, request.id);
			} catch(Exception e) {
				Logger.LogException(e);
				response = new JSONResponse(new GeoStreamRPCException("An internal error occurred in GeoStream.", e), request.id);
			}

			Logger.Info("Finished Invoking the JSON request");

			return response;
		}

		/// <summary>
		/// Tries overloads in reflection order. The first one whose argument count fits and whose
		/// non-null arguments pass typeIsCompatible, possibly after an array re-cast, wins. The
		/// parameters array is converted, and can be modified in place, for that overload.
		/// </summary>
		private MethodInfo GetMethodInfoAndArgs(JSONRequest request, out object[] parameters) {
			List<MethodInfo> methods = GetMethodInfo(this.GetType(), request.method);

			if (methods == null || methods.Count == 0)
				throw new GeoStreamRPCException(String.Format("The method \"{0}\" does not exist.", request.method));

			foreach (MethodInfo info in methods) {
				parameters = convertArgumentsToFuncParameters(info, request.parameters);
				if (parameters != null) {
					var methodParams = info.GetParameters();

					bool haveCompatibleTypes = true;

					for (int i = 0; i < parameters.Length; i++) {
						var type = methodParams[i].ParameterType;

						// A null argument is accepted for any parameter type.
						if (parameters[i] == null)
							continue;

						haveCompatibleTypes = typeIsCompatible(type, parameters[i].GetType());

						if (!haveCompatibleTypes && type.IsArray) {
							parameters[i] = reCastFromJsonArrayToArray(type, parameters[i]);
							haveCompatibleTypes = (parameters[i] != null);
						}
						if (!haveCompatibleTypes) break;
					}

					if (haveCompatibleTypes)
						return info;
				}
			}

			throw new GeoStreamRPCException(String.Format("The method \"{0}\" was not called correctly.", request.method));
		}

		/// <summary>
		/// Copies the first length arguments and converts them by parameter type. A string becomes
		/// an enum case-insensitively, an Int32 becomes a TimeSpan in ticks (10000 is 1 ms), and a
		/// string becomes a parsed JSONObject. Enum.Parse throws on an unknown name, which ends
		/// overload resolution instead of trying the next overload.
		/// </summary>
		private static void PopulateParameters(ParameterInfo[] infoParams, int length, object[] parameters, object[] wrapped) {

			for (int i = 0; i < length; i++) {
				parameters[i] = wrapped[i];

				if(infoParams[i].ParameterType.IsEnum && wrapped[i] is string) {
					parameters[i] = Enum.Parse (infoParams [i].ParameterType,wrapped [i] as string,true);
				}
				else if(infoParams[i].ParameterType.FullName == "System.TimeSpan" && wrapped[i] is Int32) {
					parameters [i] = new TimeSpan ((Int32)wrapped[i]);
				}
				else if(infoParams[i].ParameterType == typeof(JSONObject) && wrapped[i] is String) {
					parameters[i] = new JSONObject(new JsonDocument(wrapped[i] as String));
				}
			}
		}

		/// <summary>
		/// Without a trailing params object[], the argument count must equal the parameter count.
		/// With one, the fixed arguments are filled first and the rest are gathered into the array.
		/// For example, (string a, params object[] r) given [x, y, z] yields r = [y, z]. A method
		/// whose only parameter is params object[], such as Countries, accepts any count, including
		/// zero.
		/// </summary>
		private object[] convertArgumentsToFuncParameters(MethodInfo mi, Object[] args) {
			ParameterInfo[] infoParams = mi.GetParameters();

			bool lastParamIsList = infoParams.Length > 0 &&
								   infoParams[infoParams.Length - 1].ParameterType == typeof(Object[]) &&
								   infoParams[infoParams.Length - 1].GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;

			if(lastParamIsList == false && infoParams.Length == args.Length) {
				var parameters = new object[args.Length];
				PopulateParameters(infoParams, infoParams.Length, parameters, args);
				return parameters;
			}
			else if (lastParamIsList == true) {
				var parameters = new Object[infoParams.Length];
				var objArray = new object[args.Length - infoParams.Length + 1];

				PopulateParameters(infoParams, infoParams.Length - 1, parameters, args);
				Array.Copy(args, infoParams.Length - 1, objArray, 0, args.Length - infoParams.Length + 1);

				parameters[parameters.Length - 1] = objArray;
				return parameters;
			}
			// Null signals a count mismatch, so the caller moves on to the next overload.
			return null;
		}

		[JsonRpcMethod("SnapToStreets", false)]
		public GeoFenceCollection SnapToStreets(PolygonFence area) {
			return area.SnapToStreets();
		}

		/// <summary>
		/// Returns the live list, not a copy; this class guards it by locking the list itself.
		/// </summary>
		internal static ICollection<OutStandingRequest> OutstandingRequestList {
			get { return _outStandingRequests; }
		}

		/// <summary>
		/// ASP.NET drives this handler through BeginProcessRequest and EndProcessRequest instead of
		/// this method.
		/// </summary>
		public void ProcessRequest(HttpContext context) {
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Wraps the text in a single-quoted JavaScript string, for example it's becomes 'it\'s'.
		/// Backslashes are escaped first, because escaping them afterwards would double the ones
		/// added before the quotes.
		/// </summary>
		protected string QuoteJSON(string json) {
			var ret = json;
			ret = ret.Replace("\\", "\\\\");
			ret = ret.Replace("'", "\\'");
			return "'" + ret + "'";
		}

		/// <summary>
		/// ASP.NET may hand the same instance to later requests; BeginProcessRequest resets the
		/// per-request fields each time.
		/// </summary>
		public bool IsReusable {
			get { return true; }
		}

		/// <summary>
		/// Works in three guarded phases. Setup and reading errors answer 500 as plain text, and
		/// deserialization errors answer 400. Resolution, authentication and dispatch errors answer
		/// with a JSON error body. ThreadResult.Done signals completion, and every path that does
		/// not redirect or queue work calls Done before returning.
		/// </summary>
		public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData) {
			Stream str = null;
			var result = new ThreadResult(cb, extraData);
			string requestString = string.Empty;

			try {
				Zennetia.SyraLor.Internal.SyraLorLicense.CheckCanUseGeoStreamServer();
				method = context.Request.HttpMethod;
				Context = context;
				Request = context.Request;
				Response = context.Response;
				Session = context.Session;
				Server = context.Server;
				RequestId = Guid.NewGuid();
				CrossOriginHandler.SetAllowCrossSiteRequestOrigin(context);
				Repository.CurrentThreadRepository = repository;

				// Answers with the full assembly version as plain text, before reading the body
				// and without authentication.
				if(Request.QueryString["version"] != null) {
					Response.Clear();
					Response.Write(Assembly.GetExecutingAssembly().GetName().Version.ToString());
					result.Done();
					return result;
				}

				str = GetRequestStream();

				// A missing payload produces an empty response.
				if(str == null) {
					result.Done();
					return result;
				}

				requestString = GetStreamString(str);

				// The closure lets the logger read the raw request text only when it needs it.
				Logger = GeoStreamSettings.RequestLogger.WithRequest(
					RequestId.ToString(),
					() => requestString
				);
			} catch(Exception ex) {
				GeoStreamSettings.GeoStreamLog.LogException(ex);
				context.Response.Write("An internal error occurred in GeoStream: " + ex.Message);
				context.Response.StatusCode = 500;
				result.Done();
				return result;
			}

			InternalJSONFormatter formatter = new InternalJSONFormatter();
			object reader = null;
			JSONRequest request = null;

			try {
				reader = formatter.Tokenize(str);
				// This pass is Quick stage only; DoProcess deserializes the same reader again at
				// the Quick and Full stages.
				request = (JSONRequest)formatter.Deserialize(reader, JSONDeserializeStage.Quick);
			} catch(Exception ex) {
				Logger.LogException(ex);
				context.Response.Write("Failed to deserialize request: " + ex.Message);
				context.Response.StatusCode = 400;
				result.Done();
				return result;
			}

			try {
				object[] parameters;
				var methodInfo = GetMethodInfoAndArgs(request, out parameters);

				AuthenticatedUser au = null;
				string authMessages;
				// A false result means authentication failed; the client gets a 401 with the
				// failure messages as a JSON error.
				if(!HasToAuthenticate(methodInfo, out au, out authMessages)) {
					var authResponse = MakeErrorResponse(request, authMessages);
					Response.StatusCode = 401;
					WriteResponse(context, formatter, request, authResponse);
					result.Done();
					return result;
				}

				if(request.m_ClientVersion != null)
					formatter.ClientVersion = new System.Version(request.m_ClientVersion);
				else
					formatter.ClientVersion = null;

				ClientVersion = formatter.ClientVersion;

				WorkerServer redirectServer;
				if(JSONRedirects.TryGetRedirect(request.method, out redirectServer)) {
					// The redirect path takes over the result, so Done is not called here.
					JSONRedirects.Redirect(result, redirectServer, request.method, str, Request, Response, Logger);
					return result;
				}

				bool synchronousTask = false;
				// Reads the synchronous flag, and copies the attribute's GeoStreamMode to the
				// formatter unless it is Async.
				GetAttributeValue<JsonRpcMethodAttribute>(methodInfo, delegate(JsonRpcMethodAttribute attrib) {
					synchronousTask = attrib.IsSynchronous;
					// We only want to not set it for Async functions
					if (attrib.GeoStreamMode != GeoStreamMode.Async) {
						formatter.GeoStreamMode = attrib.GeoStreamMode;
					}
				});

				var outStandingRequest = new Zennetia.SyraLor.GeoStream.Server.OutStandingRequest(methodInfo.Name);

				Logger.Info("Non-tile Request START {0}", outStandingRequest.ToString());

				// Runs on the request thread and is listed as outstanding only while it runs. The
				// finally removes it even when DoProcess throws.
				if(synchronousTask) {
					lock(_outStandingRequests) {
						_outStandingRequests.Add(outStandingRequest);
					}

					try {
						DoProcess(context, result, formatter, reader, methodInfo, au, requestString);
					} finally {
						lock(_outStandingRequests) {
							_outStandingRequests.Remove(outStandingRequest);
						}
					}

					Repository.CurrentThreadRepository = repository;
					result.Done();
				}
				else {
					// Queued work is never added to the outstanding list. The COMPLETE log line
					// below is written as soon as the task is queued, not when the work finishes.
					var task = new ContextWorkerTask(methodInfo.Name + " " + RequestId.ToString(), context, Logger, delegate() {
						this.DoProcess(context, result, formatter, reader, methodInfo, au, requestString);
					}, (string message) => { throw new Exception(message); });

					try {
						WorkerPool.AddTask(task);

					} catch(Zennetia.SyraLor.GeoStream.Server.GeoStreamServerBusyException) {
						// A full pool answers 503 with no body.
						Response.StatusCode = 503;
						result.Done();
					}
				}

				Logger.Info("Non-tile Request COMPLETE {0}", outStandingRequest.ToString());
				return result;
			} catch(Exception e) {
				Logger.LogException(e);
				WriteResponse(context, formatter, request, MakeErrorResponse(request, e));
				result.Done();

				return result;
			}
		}

		/// <summary>
		/// Passes the first matching attribute to the action, and does nothing when the method has
		/// none.
		/// </summary>
		private static void GetAttributeValue<TAttribute>(MethodInfo mi, Action<TAttribute> method) where TAttribute : Attribute {
			var methodArray = mi.GetCustomAttributes(typeof(TAttribute), true);

			if(methodArray.Length > 0) {
				method((TAttribute)methodArray[0]);
			}
		}

		/// <summary>
		/// Returns true when the method is exempt or validation succeeds. On failure it returns
		/// false with the exception message and each inner message joined by CRLF.
		/// </summary>
		private bool HasToAuthenticate(MethodInfo method, out AuthenticatedUser au, out string authMessages) {
			au = null;
			authMessages = String.Empty;

			if(IsToBeAuthenticatedMethod(method)) {
				try {
					au = ServerAuthenticator.ValidateRequest(this.Request);
				}
				catch(AuthenticationException ae) {
					Logger.LogException(ae);
					authMessages = ae.Message;

					for(Exception innerException = ae.InnerException; innerException != null; innerException = innerException.InnerException) {
						authMessages += "\r\n" + innerException.Message;
					}

					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Compares CLR method names case-insensitively, not RPC names.
		/// </summary>
		private bool IsToBeAuthenticatedMethod(MethodInfo method) {
			return !method.Name.Equals("Test", StringComparison.CurrentCultureIgnoreCase)
				&& !method.Name.Equals("Version", StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// The Quick pass supplies the requested datasets, which restrict the user before the Full
		/// pass deserializes the arguments. Any failure becomes an error response, and the response
		/// is always written before Done.
		/// </summary>
		private void DoProcess(HttpContext context, ThreadResult result, InternalJSONFormatter formatter, object reader, MethodInfo methodInfo, AuthenticatedUser au, String requestString) {
			JSONResponse response = null;
			var request = (JSONRequest)formatter.Deserialize(reader, JSONDeserializeStage.Quick);

			request.RequestString = requestString;
			user = au;

			try {
				if(IsToBeAuthenticatedMethod(methodInfo)) {
					// Skipped for exempt methods, whose user is null.
					user.SetAllowedDataSets(request.datasets);
				}

				request = (JSONRequest)formatter.Deserialize(reader, JSONDeserializeStage.Full);

				// The Full pass returns a new object, so the raw text is attached again.
				request.RequestString = requestString;

				response = Invoke(request);
			} catch(Exception e) {
				Logger.LogException(e, "Raw JSON request: {0}", requestString);
				response = MakeErrorResponse(request, e);
			}

			WriteResponse(context, formatter, request, response);
			result.Done();
		}

		/// <summary>
		/// Compresses unless the client asked for uncompressed JSON. With a "c" query value the
		/// JSON goes out as a quoted string argument, for example cb('{…}'), so the callback
		/// receives a string. Otherwise the bytes are written directly as application/json.
		/// </summary>
		private void WriteResponse(HttpContext context, InternalJSONFormatter formatter, JSONRequest request, JSONResponse response) {
			if (gzipCompressJSON && !request.m_requestUncompressedJson)
				SetCompression();

			// A rejected callback name gets a 400 plain-text reply with no JSON.
			if(Request.QueryString["c"] != null) {
				if(!s_callbackName.IsMatch(Request.QueryString["c"])) {
					context.Response.StatusCode = 400;
					context.Response.ContentType = "text/plain";
					context.Response.Write("Invalid callback name.");
					return;
				}
				context.Response.ContentType = "application/javascript";
				StringBuilder sw = new StringBuilder();
				sw.Append(Request.QueryString["c"]);
				sw.Append("(");
				using (var memoryStream = WriteResponseToStream(request, formatter, response))
				{
					var stringReader = new StreamReader(memoryStream);
					var jsonString = stringReader.ReadToEnd();
					memoryStream.Close();
					sw.Append(QuoteJSON(jsonString));
				}
				sw.Append(")");
				context.Response.Write(sw.ToString());
			}
			else {
				context.Response.ContentType = "application/json";
				using (var memoryStream = WriteResponseToStream(request, formatter, response))
				{
					// GetBuffer can be longer than the data, so only Length bytes are written.
					var buf = memoryStream.GetBuffer();

					context.Response.OutputStream.Write(buf, 0, (int)memoryStream.Length);
				}
			}
		}

		public void EndProcessRequest(IAsyncResult result) {
		}

		/// <summary>
		/// Wraps a message as a GeoStreamRPCException tied to the request id.
		/// </summary>
		private JSONResponse MakeErrorResponse(JSONRequest request, string message) {
			return new JSONResponse(new GeoStreamRPCException(message), request.id);
		}

		/// <summary>
		/// Flattens the exception chain. For example, outer "A" with inner "B" gives "An internal
		/// error occurred in GeoStream:A", a newline, "B" and a trailing newline, because {1} comes
		/// before {0}.
		/// </summary>
		private JSONResponse MakeErrorResponse(JSONRequest request, Exception e) {
			var messages = new List<string>();

			messages.Add(e.Message);
			while (e.InnerException != null) {
				messages.Add(e.InnerException.Message);
				e = e.InnerException;
			}

			return MakeErrorResponse(request, string.Format("An internal error occurred in GeoStream:{1}{0}", Environment.NewLine, string.Join(Environment.NewLine, messages.ToArray())));
		}

		/// <summary>
		/// "rspformat=json" selects Normal and anything else selects Full. Request[...] searches
		/// the query string, form, cookies and server variables. If serialization fails, an error
		/// response is serialized into a fresh stream. A second failure propagates to the caller.
		/// </summary>
		private MemoryStream WriteResponseToStream(JSONRequest request, InternalJSONFormatter formatter, JSONResponse response) {
			var format = Request["rspformat"] == "json" ? InternalJSONFormatter.JSONFormat.Normal : InternalJSONFormatter.JSONFormat.Full;
			var str = new MemoryStream();

			try {
				formatter.Serialize(str, response, format);
				Logger.Outgoing(Encoding.UTF8.GetString(str.GetBuffer(), 0, (int)str.Length));
			}
			catch(Exception e) {
				Logger.LogException(e);
				response = MakeErrorResponse(request, e);
				str = new MemoryStream();
				formatter.Serialize(str, response, format);
			}

			// Rewinds so callers read from the start.
			str.Seek(0, SeekOrigin.Begin);
			return str;
		}

		/// <summary>
		/// Uses a fresh formatter, so no client version or GeoStreamMode from the current request
		/// applies.
		/// </summary>
		private static string SerializeResponse(JSONResponse response, InternalJSONFormatter.JSONFormat format) {
			var str = new MemoryStream();
			var formatter = new InternalJSONFormatter();
			formatter.Serialize(str, response, format);
			str.Position = 0;
			var reader = new StreamReader(str);

			return reader.ReadToEnd();
		}
	}
}
