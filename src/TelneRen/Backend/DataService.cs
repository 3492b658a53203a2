/*
 * Wraps the game's backend HTTP API in callback methods and holds the connection settings and the
 * login token. A lazily built singleton picks an environment. Most request methods serialize their
 * argument with LitJson, build a URL through GetRoute and pass both to MakeRequest, which
 * prefetches the socket policy, sends the request and reports the outcome through the callback.
 * Tokens returned by the server are kept in the shared config and in PlayerPrefs, so later
 * requests carry them. Squad(LoadSquad), Account and UpdateChapterProgress build their data from
 * PlayerPrefs on the device and send no request.
 */
namespace TelneRen.Backend {
	using System;
	using System.Net;
	using System.Collections.Generic;
	using System.Text;
	using HTTP;
	using UnityEngine;
	using LitJson;
	using VO;

	public sealed class DataService {

		/// <summary>
		/// These negative codes share the status field with HTTP statuses, which are positive, so
		/// the two cannot be confused; NO_CONN marks socket, timeout and IO failures.
		/// </summary>
		public const int ERROR_UNKNOWN = -1;
		public const int ERROR_NO_CONN = -2;

		const string ROUTE_GROUP = "account/group";
		const string ROUTE_PING = "ping";

		const string ROUTE_LOGIN = "account/login";
		const string ROUTE_LOGOUT = "account/logout";

		const string ROUTE_ACCOUNT = "account";
		const string ROUTE_SQUADS = "squad";
		const string ROUTE_SQUAD = "squad/{0}";

		const string ROUTE_REDEEM = "redeem";

		const string ROUTE_USERNAME = "account/username";

		const string ROUTE_PASSWORD_RESET = "account/password/reset";

		const string ROUTE_SQUAD_UPDATE_CHAPTER_PROGRESS = "squad/{0}/progress/{1}";

		const string ROUTE_PURCHASE_PAYPAL = "purchase/paypal";
		const string ROUTE_PURCHASE_PAYPAL_COMPLETE = "purchase/paypal/complete";
		const string ROUTE_PURCHASE_IOS_COMPLETE = "purchase/ios/complete";
		const string ROUTE_PURCHASE_STRIPE_COMPLETE = "purchase/stripe/complete";

		const string ROUTE_CATALOGS_AVAILABLE = "purchase/catalog";

		// requires authentication token to reach this route
		const string ROUTE_TEST_AUTHENTICATION = "account/authenticated";

		private static DataService instance;
		
		/// <summary>
		/// On first access the environment starts as Staging in a debug build and Production
		/// otherwise. In the web player, the page URL can switch it to Staging or Development, and
		/// in the editor the presence of a local file picks Development, else Staging. A non-empty
		/// TELNEREN_BACKEND then forces Development.
		/// </summary>
		public static DataService Instance {
			get {
				if (instance == null) {

					var enviro = Debug.isDebugBuild ? DataServiceConfig.Environment.Staging : DataServiceConfig.Environment.Production;

					if (Application.isWebPlayer) {
						if (Application.absoluteURL.StartsWith("http://game.example/") ||
						    Application.absoluteURL.StartsWith("https://game.example/")) {
							enviro = DataServiceConfig.Environment.Staging;
						} else if (Application.absoluteURL.StartsWith("http://127.0.0.1")) {
							enviro = DataServiceConfig.Environment.Development;
						}
					} else if (Application.isEditor) {
						if (System.IO.File.Exists("d:/etc/devbox/mm-rest-api.py")) {
							enviro = DataServiceConfig.Environment.Development;
						} else {
							enviro = DataServiceConfig.Environment.Staging;
						}
					}

					// TELNEREN_BACKEND="host:port" points the client at a backend on this machine
					// (README, "Backend stand-in"); the hosts in DataServiceConfig stay as written.
					var local = System.Environment.GetEnvironmentVariable("TELNEREN_BACKEND");
					if (!string.IsNullOrEmpty(local)) {
						enviro = DataServiceConfig.Environment.Development;
					}

					// The object initializer runs after the constructor, so the token saved under
					// "auth_token" replaces any token the environment set, and null replaces it
					// when nothing is saved.
					instance = new DataService(new DataServiceConfig(enviro) { 
					                                               SecurityToken = PlayerPrefs.HasKey("auth_token") ? PlayerPrefs.GetString("auth_token") : null
					});
					// Splits at the last colon: "localhost:5000" gives Host "localhost" and Port
					// 5000. A value without a colon makes Substring throw, and a non-numeric port
					// makes int.Parse throw.
					if (!string.IsNullOrEmpty(local)) {
						instance.config.Host = local.Substring(0, local.LastIndexOf(':'));
						instance.config.Port = int.Parse(local.Substring(local.LastIndexOf(':') + 1));
					}
				}

				return instance;
			}
		}

		private DataServiceConfig config;
		private string token;
		/// <summary>
		/// Set once a socket policy prefetch succeeds, so later requests skip the prefetch;
		/// MakeRequest clears it when sending throws, which forces a new prefetch.
		/// </summary>
		private bool isPolicyPrefetched;

		public DataService() : this(new DataServiceConfig()) {
		}

		public DataService(DataServiceConfig.Environment environment) : this(new DataServiceConfig(environment)) {
		}

		public DataService(DataServiceConfig config) {
			this.config = config;
		}

		/// <summary>
		/// Checks only that a token is held, not that the server still accepts it; Authenticate
		/// asks the server.
		/// </summary>
		public bool IsLoggedIn {
			get {
				return config.SecurityToken != null;
			}
		}

		/// <summary>
		/// Clears the token in both places, memory and PlayerPrefs, so a new Instance does not load
		/// it again.
		/// </summary>
		public void FlushToken() {						
			config.SecurityToken = null;
			PlayerPrefs.DeleteKey("auth_token");
		}

		public void Login(Login creds, Action<GenericError, EmptyResponse> callback) {
			// Clearing the token first sends the login without an Authorization header; the new
			// token arrives in the response header that MakeRequest stores.
			config.SecurityToken = null;
			
			var json = JsonMapper.ToJson(creds);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_LOGIN), json), callback);
		}

		public void Logout(Action<FormError, EmptyResponse> callback) {
			// The token is dropped once the response arrives, whether or not the server reported
			// an error, and only then does the caller's callback run.
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_LOGOUT)), 
				delegate(FormError error, EmptyResponse response) {
					config.SecurityToken = null;
					PlayerPrefs.DeleteKey("auth_token");
					callback(error, response);
				});
		}

		public void Register(RegisterAccount creds, Action<FormError, EmptyResponse> callback) {
			config.SecurityToken = null;
			
			var json = JsonMapper.ToJson(creds);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_ACCOUNT), json), callback);
		}

		public void RegisterSquad(RegisterSquad request, Action<FormError, Squad> callback) {
			var json = JsonMapper.ToJson(request);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_SQUADS), json), callback);	
		}

		public void Squads(Action<GenericError, List<Squad>> callback) {
			MakeRequest(new RequestInfo("GET", GetRoute(ROUTE_SQUADS)), callback);
		}

		public void Squad(string squadID, Action<FormError, Squad> callback) {
			Squad(new LoadSquad(squadID), callback);
		}

		/// <summary>
		/// Ignores the requested ID and answers at once, on the calling thread, with the squad that
		/// GetSquad builds from PlayerPrefs.
		/// </summary>
		public void Squad(LoadSquad squad, Action<FormError, Squad> callback) {		
			callback(null, GetSquad());
		}

		public void RedeemCode(RedeemCode creds, Action<GenericError, RedeemCodeResponse> callback) {
			var json = JsonMapper.ToJson(creds);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_REDEEM), json), callback);
		}

		/// <summary>
		/// Answers at once with an account built on the device: a fixed id, promo id and name, the
		/// local squad, and the two chapters from GetChapters.
		/// </summary>
		public void Account(Action<GenericError, Account> callback) {
			var acc = new Account();
			acc.id = 1;
			acc.promoId = 1;
			acc.username = "Commander";
			acc.squads.Add(GetSquad());
			acc.chapters = GetChapters();

			callback(null, acc);
		}

		/// <summary>
		/// The xp comes from the "xp" key and defaults to 0; GetLevels supplies the level ratings
		/// for chapters 1 and 2.
		/// </summary>
		private Squad GetSquad() {
			
			var squad = new Squad();
			squad.id = "squad_id";
			squad.userID = 1;
			squad.xp = PlayerPrefs.GetInt("xp", 0);
			squad.units = GetUnits();
			
			squad.chapters = new List<SquadChapter>(1);
			squad.chapters.Add(new SquadChapter(1, GetLevels(1)));
			squad.chapters.Add(new SquadChapter(2, GetLevels(2)));

			return squad;
		}

		/// <summary>
		/// Produces nineteen units, Unit(1, 1) through Unit(1, 19), because the loop stops before
		/// 20.
		/// </summary>
		private List<Unit> GetUnits() {
			var units = new List<Unit>();
			for (int i = 1; i < 20; i++) {
				units.Add(new Unit(1, i));	
			}
			return units;
		}

		private List<Chapter> GetChapters() {
			return new List<Chapter>() {
				new Chapter(1, 1),
				new Chapter(1, 2)
			};
		}

		public void ChangeUsername(ChangeUsername request, Action<FormError, EmptyResponse> callback) {
			var json = JsonMapper.ToJson(request);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_USERNAME), json), callback);
		}

		public void ResetPassword(PasswordReset request, Action<GenericError, EmptyResponse> callback) {
			var json = JsonMapper.ToJson(request);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_PASSWORD_RESET), json), callback);
		}

		/// <summary>
		/// Adds the gained xp to the locally built squad, keeps the best rating for each level and
		/// mode, and reports the chapter's levels as read back from PlayerPrefs, all without
		/// sending a request.
		/// </summary>
		public void UpdateChapterProgress(UpdateChapterProgress progress, Action<GenericError, SquadChapterProgress> callback) {
			var squad = GetSquad();
			squad.xp += progress.xp;
			
			PlayerPrefs.SetString(ROUTE_SQUADS, JsonMapper.ToJson(squad));

			foreach(Level level in progress.levels) {
				Debug.Log("Setting int for " + string.Format("{0}.{1}.{2}", progress.chapterID, level.levelID, (int)level.gameMode));
				
				int previousMaximum = 0;
				var previousLevel = squad.GetLevel(progress.chapterID, level.levelID, level.gameMode);
				
				if (previousLevel != null) {
					previousMaximum = previousLevel.rating;
				}
				
				// Example: for chapter 2, level 3 and mode 1 the key is "2.3.1". If the squad
				// holds rating 2 for that level and the new rating is 1, Max writes 2; a new
				// rating of 3 writes 3.
				PlayerPrefs.SetInt(
					string.Format("{0}.{1}.{2}", progress.chapterID, level.levelID, (int)level.gameMode), 
					Mathf.Max(level.rating, previousMaximum)); 
									   // set the rating to be the greater of this rating or the previous
			}

			var chapterProgress = new SquadChapterProgress();
			chapterProgress.xp = squad.xp;
			chapterProgress.levels = GetLevels(progress.chapterID);
			
			callback(null, chapterProgress);
		}

		/// <summary>
		/// Checks levels 1 to 8 in modes 1 and 2, which gives at most 16 entries. The value -10 is
		/// the default for a missing key, so a stored rating of exactly -10 is also skipped.
		/// </summary>
		private List<Level> GetLevels(int chapterId) {
			var levels = new List<Level>();

			for (int levelNo = 1; levelNo <= 8; levelNo++) {

				for (int mode = 1; mode < 3; mode++) {
					var levelKey = string.Format("{0}.{1}.{2}", chapterId, levelNo, mode);

					if (PlayerPrefs.GetInt(levelKey, -10) != -10) {
						levels.Add(new Level(levelNo, PlayerPrefs.GetInt(levelKey), (GameMode)mode));
					}
				}

			}

			return levels;
		}

		public void GetCatalog(Action<GenericError, CatalogsAvailable> callback) {
			MakeRequest(new RequestInfo("GET", GetRoute(ROUTE_CATALOGS_AVAILABLE)), callback);
		}

		public void PaypalPurchase(PaypalPurchase data, Action<GenericError, Redirect> callback) {
			var json = JsonMapper.ToJson(data);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_PURCHASE_PAYPAL), json), callback);
		}

		public void PaypalComplete(PaypalPurchaseComplete data, Action<GenericError, PurchasedItem> callback) {
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_PURCHASE_PAYPAL_COMPLETE), 
				JsonMapper.ToJson(data)), 
				callback);
		}

		public void IOSComplete(IOSPurchaseComplete receipt, Action<GenericError, PurchasedItem> callback) {
			var json = JsonMapper.ToJson(receipt);
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_PURCHASE_IOS_COMPLETE), json), callback);
		}

		public void StripeComplete(StripePurchaseToken data, Action<GenericError, PurchasedItem> callback) {
			MakeRequest(new RequestInfo("POST", GetRoute(ROUTE_PURCHASE_STRIPE_COMPLETE),
				JsonMapper.ToJson(data)), callback);
		}

		public void Authenticate(Action<GenericError, AuthStatus> callback) {
			MakeRequest(new RequestInfo("GET", GetRoute(ROUTE_TEST_AUTHENTICATION)), callback);
		}
		
		public void Ping(Action<GenericError, EmptyResponse> callback) {
			MakeRequest(new RequestInfo("GET", GetRoute(ROUTE_PING)), callback);
		}

		public void GetGroup(Action<GenericError, TestGroupResponse> callback) {
			MakeRequest(new RequestInfo("GET", GetRoute(ROUTE_GROUP)), callback);
		}

		/// <summary>
	    /// Fetches cross domain policy. Required when running as a Web Player as
		/// user agent preflighting is disabled. From:
		/// http://docs.unity3d.com/Documentation/Manual/SecuritySandbox.html
	    /// </summary>
	    /// <returns>true if fetch was successful, false if server could not be reached</returns>
	    /// <param name="host">Host.</param>
		public bool FetchPolicyFile(string host) {
		    return FetchPolicyFile(host, config.CrossdomainPort);
		}

		/// <summary>
	    /// Fetches cross domain policy. Required when running as a Web Player as
		/// user agent preflighting is disabled. From:
		/// http://docs.unity3d.com/Documentation/Manual/SecuritySandbox.html
	    /// </summary>
	    /// <returns>true if fetch was successful, false if server was unreachable</returns>
	    /// <param name="host">Host.</param>
	    /// <param name="port">Port.</param>
		public bool FetchPolicyFile(string host, int port) {
			// Only success is cached; a failed lookup or a failed prefetch is tried again on the
			// next call.
			if (!isPolicyPrefetched) {
			    string ip;

			    try {
			        // Uses the first address the lookup returns. A lookup that throws
			        // SocketException returns false and leaves the cached flag unchanged.
			        ip = Dns.GetHostAddresses(host)[0].ToString();
			    } 
			    catch (System.Net.Sockets.SocketException) {
			        return false;
			    }

					if (Security.PrefetchSocketPolicy(ip, port)) {
						isPolicyPrefetched = true;
					}
			}

		    return isPolicyPrefetched;
		}

		private string GetRoute(string path, params object[] rest) {
			if (rest.Length > 0) {
				path = string.Format(path, rest);
			}
			return string.Format("{0}://{1}:{2}/{3}", config.Protocol, config.Host, config.Port, path);
		}

		/// <summary>
		/// Reports results only through the callback. A failure passes an E carrying a message,
		/// usually with status and info, together with a default R; a success passes default(E),
		/// which is null when E is a class.
		/// </summary>
		public void MakeRequest<E, R>(RequestInfo info, Action<E, R> callback) where E: IServiceError, new() {
			R response = default(R);

			// Every request, on any platform, needs a successful policy prefetch first; when it
			// fails, the error carries only a message, and its status keeps E's default.
			if (!FetchPolicyFile(config.Host, config.CrossdomainPort)) {
			    // For a class E, default(E) is null, so a new instance is created; for a struct E,
			    // the default value is used as it is.
			    var error = default(E) == null ? new E() : default(E);
			    error.message = "Cannot prefetch socket policy from server";

			    callback(error, response);

			    return;
			}

			var request = new HTTP.Request(info.method, info.route);
			
			// Content-Type and body bytes are added only when a body exists, so bodiless GETs are
			// sent without them.
			if (!string.IsNullOrEmpty(info.body)) {
				request.headers.Add("Content-Type", "application/json");
				request.bytes = Encoding.UTF8.GetBytes(info.body);
			}
			
			request.timeout = 10f;
			request.maximumRedirects = 2;
			
			if (config.SecurityToken != null) {
				// The token is sent in the Authorization header as it is, with no scheme prefix.
				request.headers.Add("Authorization", config.SecurityToken);
			}

			request.headers.Add("Platform", Application.platform.ToString());

			try {
				request.Send(delegate(HTTP.Response res) {

					if (res == null) {
						var serverErr = default(E) == null ? new E() : default(E);
						serverErr.message = "Server did not send response";
						serverErr.info = info;

						callback(serverErr, response);

						return;
					}

					if (res.exception != null) {
						var httpErr = default(E) == null ? new E() : default(E);
						httpErr.message = res.exception.Message;
						httpErr.info = info;
						
						// Only socket, timeout and IO exceptions are marked ERROR_NO_CONN; any
						// other exception keeps E's default status.
						if (res.exception is System.Net.Sockets.SocketException || 
						    res.exception is System.TimeoutException ||
						    res.exception is System.IO.IOException) {
							httpErr.status = DataService.ERROR_NO_CONN;
						}
						
						callback(httpErr, response);

						return;
					}

	                // Any response may carry a new token, and it replaces the stored one; it is
	                // kept in memory and written to PlayerPrefs under "auth_token".
	                if (res.headers.Contains("X-Authorization-Token")) {
	                    config.SecurityToken = res.headers.Get("X-Authorization-Token");
	                    PlayerPrefs.SetString("auth_token", config.SecurityToken);
	                }

	                // The token header is stored before this check, so an error response can still
	                // replace the token.
	                if (res.status >= 400) { // Handle an error with JSON
	                    E error;
						
				    	try {
				        	// If the body is not valid JSON for E, a new E carries the parser's
				        	// message instead; in both cases status and info are then set from the
				        	// response.
				        	error = JsonMapper.ToObject<E>(res.Text);
				    	} catch (JsonException exc) {
				    		error = default(E) == null ? new E() : default(E);
				        	error.message = exc.Message;
				    	}

				        error.status = res.status;
				        error.info = info;

	                    callback(error, response);
	                } else if (res.status == 200 || res.status == 204) { // Non-error JSON
	                    // The body is parsed only for 200 with a type starting with "application/json";
	                    // a charset suffix is allowed.
	                    if (res.status == 200 && (res.headers.Get("Content-Type") ?? "").StartsWith("application/json")) {
	                        response = LitJson.JsonMapper.ToObject<R>(res.Text);
	                    } else if (typeof(R) == typeof(EmptyResponse)) {
	                        // For a 204, or a 200 without a JSON content type, only EmptyResponse
	                        // callers get an object; any other R type receives default(R), which
	                        // is null for a class.
	                        response = (R)(object)new EmptyResponse();
	                    }
	                    callback(default(E), response);
	                } else {
						// Any other status, such as 201 or 302, is reported as an error that
						// carries the status code.
						var error = default(E) == null ? new E() : default(E);
						
						error.message = "Unrecognized status code";
						error.status = res.status;
						error.info = info;
						
						callback(error, response);
					}
	            });
	        } catch(System.IO.IOException e) {
	        	// These handlers cover exceptions thrown while sending, and each clears the policy
	        	// flag so the next request prefetches again. They are ordered most specific first,
	        	// because C# rejects a catch placed after one for a base type.
	        	Debug.LogError("Can't connect to server");
	        	Debug.LogError(e);

				isPolicyPrefetched = false;

				var error = default(E) == null ? new E() : default(E);
				error.message = e.Message;
				error.status = DataService.ERROR_NO_CONN;
				error.info = info;

		        callback(error, response);
			} catch (System.Net.Sockets.SocketException e) {
				Debug.LogError("DNS error");
				Debug.LogError(e);

				isPolicyPrefetched = false;

				var error = default(E) == null ? new E() : default(E);
				error.message = e.Message;
				error.status = DataService.ERROR_NO_CONN;
				error.info = info;

				callback(error, response);
			} catch (System.TimeoutException e) {
				Debug.LogError("Server request timed out");
				Debug.LogError(e);

				isPolicyPrefetched = false;

				var error = default(E) == null ? new E() : default(E);
				error.message = e.Message;
				error.status = DataService.ERROR_NO_CONN;
				error.info = info;

				callback(error, response);
			} catch (System.Exception e) {
				// Any exception not caught above is reported with ERROR_UNKNOWN instead of
				// ERROR_NO_CONN.
				Debug.LogWarning("An unknown data service error has occured.");
				Debug.LogError(e);
				
				isPolicyPrefetched = false;

				var error = default(E) == null ? new E() : default(E);
				error.message = e.Message;
				error.status = DataService.ERROR_UNKNOWN;
				error.info = info;

				callback(error, response);
			}
		}
	}

	/// <summary>
	/// Holds the protocol, host, ports and token for one environment. Port and Host have internal
	/// setters so DataService.Instance can override them, and SecurityToken is public because the
	/// token can change at any time.
	/// </summary>
	public sealed class DataServiceConfig {
		public enum Environment {
			Development,
			Staging,
			Production
		}

		private const int PORT_HTTP  = 80;
		private const int PORT_HTTPS = 443;

		public int Port { get; internal set; }
		public int CrossdomainPort { get; private set; }
		public string Protocol { get; private set; }
		public string Host { get; internal set; }
		public Environment Enviro { get; private set; }
		public string SecurityToken { get; set; }

		/// <summary>
		/// With no argument, the Production settings are used.
		/// </summary>
		public DataServiceConfig() : this(Environment.Production) {
		}

		public DataServiceConfig(Environment enviro) {
			Enviro = enviro;

			switch (enviro) {
			case Environment.Development:
				Port = 8080;
				// CrossdomainPort is the port that FetchPolicyFile asks for the socket policy.
				CrossdomainPort = 843;
				Protocol = Uri.UriSchemeHttp;
				Host = "0.0.0.0";
				SecurityToken = "YOUR_DEV_AUTH_TOKEN"; // an arbitrary user_1 token, just prevents repeated logins while testing
				break;
			case Environment.Staging:
				Port = 8080;
				CrossdomainPort = 843;
				Protocol = Uri.UriSchemeHttp;
				Host = "0.0.0.0";
				break;
			// This branch covers Production and any other value cast to Environment: HTTPS on port
			// 8443, with the policy fetched from port 80.
			default:
				Port = 8443;
				CrossdomainPort = 80;
				Protocol = Uri.UriSchemeHttps;
				Host = "0.0.0.0";
				break;
			}
		}
	}
}
