// Stand-in for the game's REST account/store backend (the server TelneRen.Backend.DataService calls):
// accounts, squads and tokens kept in memory, the store catalog read from a data file, and every
// payment answered unpaid (refused). Speaks the JSON names of the value objects in
// TelneRen/Backend/VO (their [JsonAlias] snake_case names). Not the game server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace BackendStandIn
{
	/// <summary>
	/// Serves DataService's routes on http://127.0.0.1:port/. The client sends its token in the
	/// "Authorization" header and takes a new one from "X-Authorization-Token"; it counts only 200
	/// and 204 as success, parses a 200 body only when Content-Type is exactly "application/json",
	/// and parses any status of 400 or more as its error type: GenericError {"errors": "text"} or,
	/// on the routes declared with FormError, {"message": "text", "errors": {"field": ["text"]}}.
	/// </summary>
	public sealed class BackendServer
	{
		sealed class Account
		{
			public int id;
			public string username;
			public string password;
			public int color;
			public int promoId;
			public int testGroup = 1;
			public List<JsonObject> squads = new List<JsonObject>();
		}

		sealed class Call
		{
			public Account account;
			public string token;
			public JsonElement body;
			public string newToken;
		}

		sealed class Route
		{
			public bool auth;
			public bool form;
			public Func<Call, JsonNode> run;
		}

		/// <summary>A refusal: the status and, per field, what is wrong.</summary>
		sealed class Refusal : Exception
		{
			public readonly int status;
			public readonly Dictionary<string, List<string>> fields;

			public Refusal(int status, string field, string message) : this(status, message, new Dictionary<string, List<string>> { { field, new List<string> { message } } })
			{
			}

			public Refusal(int status, string message, Dictionary<string, List<string>> fields) : base(message)
			{
				this.status = status;
				this.fields = fields;
			}
		}

		static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly Regex NamePattern = new Regex("^[A-Za-z0-9_]{4,20}$");

		readonly HttpListener listener = new HttpListener();
		readonly int port;
		readonly Dictionary<string, Route> routes = new Dictionary<string, Route>();
		readonly List<Account> accounts = new List<Account>();
		readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
		readonly Dictionary<string, Account> paypalOrders = new Dictionary<string, Account>();
		readonly List<JsonObject> catalog = new List<JsonObject>();
		int nextSquadId = 1;

		public string CatalogPath { get; private set; }

		public BackendServer(int port, string catalogPath)
		{
			this.port = port;
			CatalogPath = Path.GetFullPath(catalogPath);
			LoadCatalog();

			Add("GET", "ping", false, false, c => null);
			Add("POST", "account/login", false, false, Login);
			Add("POST", "account", false, true, Register);
			Add("GET", "account", true, false, c => AccountJson(c.account));
			Add("POST", "account/password/reset", false, false, ResetPassword);
			Add("POST", "account/username", true, true, ChangeUsername);
			Add("POST", "account/logout", true, true, c => { tokens.Remove(c.token); return null; });
			Add("GET", "account/authenticated", true, false, c => new JsonObject { ["success"] = true });
			Add("GET", "account/group", true, false, c => new JsonObject { ["test_group"] = c.account.testGroup });
			Add("GET", "squad", true, false, c => new JsonArray(c.account.squads.Select(s => (JsonNode)s.DeepClone()).ToArray()));
			Add("POST", "squad", true, true, RegisterSquad);
			Add("POST", "redeem", true, false, Redeem);
			Add("GET", "purchase/catalog", false, false, c => CatalogJson());
			Add("POST", "purchase/paypal", true, false, PaypalStart);
			Add("GET", "purchase/paypal/checkout", false, false, c => throw new Refusal(402, "token", "PayPal stand-in: no payment can be approved here"));
			Add("POST", "purchase/paypal/complete", true, false, PaypalComplete);
			Add("POST", "purchase/stripe/complete", true, false, StripeComplete);
			Add("POST", "purchase/ios/complete", true, false, IosComplete);
		}

		/// <summary>Assets/Resources/Json/catalog.json in dir or the nearest parent that has it.</summary>
		public static string FindCatalog(string dir)
		{
			const string rel = "Assets/Resources/Json/catalog.json";
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, rel)))
					return Path.Combine(d.FullName, rel);
			}
			return Path.Combine(dir, rel);
		}

		public void Start()
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "Backend stand-in" }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Add(string method, string path, bool auth, bool form, Func<Call, JsonNode> run)
		{
			routes[method + " " + path] = new Route { auth = auth, form = form, run = run };
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					// e.g. the listener already answered 411 to a POST without Content-Length
					Console.WriteLine("request dropped: " + e.Message);
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			string path = req.Url.AbsolutePath.Trim('/');
			if (req.HttpMethod == "POST" && req.Headers["Content-Length"] == null && req.Headers["Transfer-Encoding"] == null)
				return; // HttpListener has already answered 411 Length Required
			Route route;
			var call = new Call();
			int status;
			JsonNode answer;

			if (!routes.TryGetValue(req.HttpMethod + " " + path, out route))
			{
				bool known = routes.Keys.Any(k => k.EndsWith(" " + path));
				route = new Route { run = c => throw new Refusal(known ? 405 : 404, "route", (known ? "Method not allowed: " : "No such route: ") + req.HttpMethod + " /" + path) };
			}
			try
			{
				string text = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
				call.body = text.Trim().Length == 0 ? default(JsonElement) : ParseBody(text);
				if (route.auth)
				{
					call.token = req.Headers["Authorization"];
					if (string.IsNullOrEmpty(call.token) || !tokens.TryGetValue(call.token, out call.account))
						throw new Refusal(401, "authorization", string.IsNullOrEmpty(call.token) ? "Authentication required" : "Invalid or expired token");
				}
				answer = route.run(call);
				status = answer == null ? 204 : 200;
			}
			catch (Refusal r)
			{
				status = r.status;
				answer = route.form
					? new JsonObject { ["message"] = r.Message, ["errors"] = JsonSerializer.SerializeToNode(r.fields) }
					: new JsonObject { ["errors"] = r.Message };
			}
			catch (Exception e) when (!(e is HttpListenerException || e is IOException || e is ObjectDisposedException))
			{
				status = 500;
				answer = route.form
					? new JsonObject { ["message"] = e.Message, ["errors"] = new JsonObject { ["server"] = new JsonArray(e.Message) } }
					: new JsonObject { ["errors"] = e.Message };
			}

			Console.WriteLine("{0} /{1} -> {2}", req.HttpMethod, path, status);
			var res = ctx.Response;
			res.StatusCode = status;
			if (call.newToken != null)
				res.Headers["X-Authorization-Token"] = call.newToken;
			byte[] bytes = answer == null ? new byte[0] : Encoding.UTF8.GetBytes(answer.ToJsonString(Relaxed));
			if (answer != null)
				res.ContentType = "application/json";
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.Close();
		}

		static JsonElement ParseBody(string text)
		{
			try
			{
				return JsonDocument.Parse(text).RootElement;
			}
			catch (JsonException e)
			{
				throw new Refusal(400, "body", "Malformed JSON body: " + e.Message);
			}
		}

		static string Str(JsonElement body, string name)
		{
			JsonElement v;
			return body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		static int Int(JsonElement body, string name)
		{
			JsonElement v;
			int i;
			return body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out i) ? i : 0;
		}

		static string Require(JsonElement body, string name, string what)
		{
			string value = Str(body, name);
			if (string.IsNullOrEmpty(value))
				throw new Refusal(400, name, what + " is required");
			return value;
		}

		Account FindAccount(string username)
		{
			return accounts.FirstOrDefault(a => string.Equals(a.username, username, StringComparison.OrdinalIgnoreCase));
		}

		string IssueToken(Account account)
		{
			string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			tokens[token] = account;
			return token;
		}

		/// <summary>What is wrong with a username (null when it is fine); self may keep its own.</summary>
		string CheckUsername(string username, Account self)
		{
			if (string.IsNullOrEmpty(username))
				return "Username is required";
			if (!NamePattern.IsMatch(username))
				return "Username must be 4 to 20 letters, digits or underscores";
			var owner = FindAccount(username);
			return owner != null && owner != self ? "Username is already taken" : null;
		}

		JsonNode Login(Call c)
		{
			string username = Str(c.body, "username"), password = Str(c.body, "password");
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
				throw new Refusal(400, "username", "Username and password are required");
			var account = FindAccount(username);
			if (account == null)
				throw new Refusal(401, "username", "Unknown username");
			if (account.password != password)
				throw new Refusal(401, "password", "Incorrect password");
			c.newToken = IssueToken(account);
			return null;
		}

		JsonNode Register(Call c)
		{
			var errors = new Dictionary<string, List<string>>();
			string username = Str(c.body, "username"), password = Str(c.body, "password");
			int color = Int(c.body, "color");
			string problem = CheckUsername(username, null);
			if (problem != null)
				errors["username"] = new List<string> { problem };
			if (string.IsNullOrEmpty(password))
				errors["password"] = new List<string> { "Password is required" };
			if (color < 1 || color > 10)
				errors["color"] = new List<string> { "Choose a secret color" };
			if (errors.Count > 0)
				throw new Refusal(400, errors.First().Value[0], errors);

			var account = new Account { id = accounts.Count + 1, username = username, password = password, color = color, promoId = Int(c.body, "promo_id") };
			accounts.Add(account);
			c.newToken = IssueToken(account);
			return null;
		}

		JsonNode ResetPassword(Call c)
		{
			string username = Require(c.body, "username", "Username");
			if (FindAccount(username) == null)
				throw new Refusal(404, "username", "No account with that username");
			Console.WriteLine("password reset requested for {0} (no mail is sent by the stand-in)", username);
			return null;
		}

		JsonNode ChangeUsername(Call c)
		{
			string username = Str(c.body, "username");
			string problem = CheckUsername(username, c.account);
			if (problem != null)
				throw new Refusal(400, "username", problem);
			c.account.username = username;
			return null;
		}

		JsonNode RegisterSquad(Call c)
		{
			string name = Str(c.body, "squad_name_safe");
			if (string.IsNullOrEmpty(name) || !NamePattern.IsMatch(name))
				throw new Refusal(400, "squad_name_safe", "Squad name must be 4 to 20 letters, digits or underscores");
			if (accounts.Any(a => a.squads.Any(s => string.Equals((string)s["squad_name_safe"], name, StringComparison.OrdinalIgnoreCase))))
				throw new Refusal(400, "squad_name_safe", "Squad name is already taken");
			var squad = new JsonObject
			{
				["xp"] = 0, ["user_id"] = c.account.id, ["id"] = (nextSquadId++).ToString(),
				["squad_name"] = name, ["squad_name_safe"] = name, ["energy"] = 0,
				["units"] = new JsonArray(), ["chapters"] = new JsonArray()
			};
			c.account.squads.Add(squad);
			return squad.DeepClone();
		}

		static JsonNode AccountJson(Account a)
		{
			return new JsonObject
			{
				["id"] = a.id, ["enabled"] = true, ["locked"] = false, ["username"] = a.username, ["email"] = null,
				["promo_id"] = a.promoId, ["test_group"] = a.testGroup, ["badges"] = new JsonArray(),
				["squads"] = new JsonArray(a.squads.Select(s => (JsonNode)s.DeepClone()).ToArray()),
				["chapters"] = new JsonArray(), ["units"] = new JsonArray()
			};
		}

		JsonNode Redeem(Call c)
		{
			Require(c.body, "code", "Code");
			throw new Refusal(404, "code", "Invalid or expired code");
		}

		/// <summary>
		/// Reads the store's own catalog file (chapters, units, packages: id, name, tier), the
		/// same Json/catalog the game loads, so ids and tiers agree with the client's.
		/// </summary>
		void LoadCatalog()
		{
			var root = JsonNode.Parse(File.ReadAllText(CatalogPath)).AsObject();
			var all = new JsonArray();
			foreach (var section in new[] { "chapters", "units", "packages" })
			{
				foreach (var item in root[section]?.AsArray() ?? new JsonArray())
				{
					string id = (string)item["id"];
					var items = section == "packages"
						? new JsonArray(all.Select(i => i.DeepClone()).ToArray())
						: new JsonArray(new JsonObject { ["item_id"] = id, ["item_type"] = section.TrimEnd('s'), ["quantity"] = 1 });
					if (section != "packages")
						all.Add(items[0].DeepClone());
					catalog.Add(new JsonObject
					{
						["id"] = id, ["item_name"] = (string)item["name"],
						["tier_id"] = item["tier"] == null ? 1 : (int)item["tier"], ["items"] = items
					});
				}
			}
		}

		JsonNode CatalogJson()
		{
			// Nothing can be paid for, so nothing is ever owned: every catalog entry stays available.
			return new JsonObject
			{
				["catalog"] = new JsonArray(catalog.Select(i => i.DeepClone()).ToArray()),
				["available"] = new JsonArray(catalog.Select(i => (JsonNode)(string)i["id"]).ToArray())
			};
		}

		string RequireItem(JsonElement body)
		{
			string item = Require(body, "item", "Item");
			if (!catalog.Any(i => (string)i["id"] == item))
				throw new Refusal(404, "item", "Unknown item " + item);
			return item;
		}

		JsonNode PaypalStart(Call c)
		{
			RequireItem(c.body);
			string currency = Require(c.body, "currency", "Currency");
			if (!Regex.IsMatch(currency, "^[A-Za-z]{3}$"))
				throw new Refusal(400, "currency", "Unknown currency " + currency);
			string token = "EC-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
			paypalOrders[token] = c.account;
			return new JsonObject { ["redirect_url"] = "http://127.0.0.1:" + port + "/purchase/paypal/checkout?token=" + token };
		}

		JsonNode PaypalComplete(Call c)
		{
			string token = Require(c.body, "token", "PayPal token");
			Require(c.body, "payer_id", "Payer id");
			Account owner;
			if (!paypalOrders.TryGetValue(token, out owner) || owner != c.account)
				throw new Refusal(404, "token", "Unknown PayPal token");
			throw new Refusal(402, "token", "PayPal payment was not approved (unpaid)");
		}

		JsonNode StripeComplete(Call c)
		{
			Require(c.body, "id", "Stripe token id");
			RequireItem(c.body);
			throw new Refusal(402, "id", "The card was not charged (unpaid)");
		}

		JsonNode IosComplete(Call c)
		{
			Require(c.body, "receipt_data", "Receipt");
			throw new Refusal(402, "receipt_data", "The receipt could not be verified (unpaid)");
		}
	}
}
