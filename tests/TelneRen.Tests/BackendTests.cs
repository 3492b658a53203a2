using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using BackendStandIn;
using LitJson;
using TelneRen.Backend;
using TelneRen.Backend.VO;
using TelneRen.Store;
using UnityEngine;
using Xunit;

namespace TelneRen.Tests
{
	/// <summary>The backend stand-in in this process on one free loopback port. TELNEREN_BACKEND is set when
	/// the test assembly loads, before anything can build the DataService.Instance singleton.</summary>
	static class LocalBackend
	{
		public static int Port;
		static BackendServer server;
		static string servedCatalog;

#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Init()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Environment.SetEnvironmentVariable("TELNEREN_BACKEND", "127.0.0.1:" + Port);
		}
#pragma warning restore CA2255

		/// <summary>Serving the catalog file given (the repo's Json/catalog by default); a restart forgets accounts.</summary>
		public static void Up(string catalog = null)
		{
			catalog = catalog ?? BackendServer.FindCatalog(RepoRoot());
			if (server != null && servedCatalog == catalog)
				return;
			Down();
			server = new BackendServer(Port, catalog);
			server.Start();
			servedCatalog = catalog;
		}

		public static void Down()
		{
			if (server != null)
				server.Stop();
			server = null;
		}

		static string RepoRoot([CallerFilePath] string file = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
		}
	}

	/// <summary>Logging in, registering, resetting a password, the landing screen and the store, through
	/// DataService and the screens that call it, against the backend stand-in.
	/// The screens' prefabs are missing: each test builds the screen's objects and widgets as the prefab
	/// would (what the script's fields reference), then drives it through its own handlers and frames.</summary>
	public class BackendTests : IDisposable
	{
		readonly GameFixture game = new GameFixture();
		readonly string oldPrefs = EngineHost.PlayerPrefsFile;
		readonly GameObject prefabs = new GameObject("Prefabs");

		public BackendTests()
		{
			EngineHost.PlayerPrefsFile = Path.GetFullPath("prefs.json");
			prefabs.SetActive(false);	// templates are assets: not live in the scene
			LocalBackend.Up();
		}

		public void Dispose()
		{
			LocalBackend.Up();
			EngineHost.PlayerPrefsFile = oldPrefs;
			game.Dispose();
		}

		// ---- engine loop and DataService ----

		static void Until(Func<bool> done, double seconds = 20)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
				EngineHost.Frame();
				System.Threading.Thread.Sleep(1);
			}
		}

		static void Pump(double seconds)
		{
			var clock = Stopwatch.StartNew();
			Until(() => clock.Elapsed.TotalSeconds >= seconds);
		}

		/// <summary>Runs a DataService call in its callback form and returns what the callback got.</summary>
		static (E error, R result) Call<E, R>(Action<Action<E, R>> call)
		{
			E error = default(E);
			R result = default(R);
			bool done = false;
			call((e, r) => { error = e; result = r; done = true; });
			Until(() => done);
			return (error, result);
		}

		static string NewName()
		{
			return "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		/// <summary>A new account on the stand-in, password "secret".</summary>
		static string NewAccount()
		{
			string name = NewName();
			Assert.Null(Call<FormError, EmptyResponse>(cb => DataService.Instance.Register(new RegisterAccount(name, "secret", 2), cb)).error);
			return name;
		}

		static GenericError SignIn(string name, string password)
		{
			return Call<GenericError, EmptyResponse>(cb => DataService.Instance.Login(new Login(name, password), cb)).error;
		}

		// ---- widgets as the prefabs hold them ----

		static GameObject Child(GameObject parent, string name, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.SetActive(active);
			return go;
		}

		static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		static UITextboxMagic Textbox(GameObject window, string name, string text = "")
		{
			var box = Add<UITextboxMagic>(window, name);
			box.mobileMoveUpTarget = box.gameObject;
			box.text = text;
			return box;
		}

		static void SetField(object o, string name, object value)
		{
			o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
		}

		/// <summary>A notification box: title, message, the "Understood Button" and the "Confirm Buttons" pair.</summary>
		GameObject MessageBoxPrefab()
		{
			var box = Child(prefabs, "Message Box");
			var ui = box.AddComponent<MessageBoxUI>();
			SetField(ui, "title", Add<UILabel>(box, "Title"));
			SetField(ui, "message", Add<UILabel>(box, "Message"));
			var understood = Child(box, "Understood Button");
			SetField(ui, "understoodButtonMessage", understood.AddComponent<UIButtonMessage>());
			SetField(ui, "understoodButtonLabel", Add<UILabel>(understood, "Label"));
			Child(box, "Confirm Buttons");
			return box;
		}

		/// <summary>The texts of the message boxes open on a screen, oldest first.</summary>
		static string[] Messages(Component screen)
		{
			return screen.GetComponentsInChildren<MessageBoxUI>().Select(m => m.transform.Find("Message").GetComponent<UILabel>().text).ToArray();
		}

		static void Click(GameObject button)
		{
			UICamera.Notify(button, "OnClick", null);
		}

		LoginUI LoginScreen(GameObject createAccountWindow = null)
		{
			var window = new GameObject("Login Window");
			window.SetActive(false);
			window.AddComponent<UITextboxMagicController>();
			var ui = window.AddComponent<LoginUI>();
			ui.loginWindow = window;
			ui.createAccountWindow = createAccountWindow;
			ui.usernameField = Textbox(window, "Username");
			ui.passwordField = Textbox(window, "Password");
			ui.usernameError = Child(window, "Username Error", false);
			ui.passwordError = Child(window, "Password Error", false);
			ui.errorLabel = Add<UILabel>(window, "Error Label");
			ui.statusLabel = Add<UILabel>(window, "Status Label");
			ui.loginButton = Add<UIImageButton>(window, "Login Button");
			ui.messageBoxPrefab = MessageBoxPrefab();
			window.SetActive(true);
			return ui;
		}

		/// <summary>Sends the form and waits for the reply (the status line clears when it arrives).</summary>
		static void SubmitLogin(LoginUI ui, string name, string password)
		{
			ui.usernameField.text = name;
			ui.passwordField.text = password;
			ui.OnLoginButtonClick();
			Assert.Equal("Connecting to server...", ui.statusLabel.text);
			Until(() => ui.statusLabel.text == "");
		}

		RegisterUI RegisterScreen()
		{
			var window = new GameObject("Create Account Window");
			window.SetActive(false);
			window.AddComponent<UITextboxMagicController>();
			var ui = window.AddComponent<RegisterUI>();
			ui.createAccountWindow = window;
			ui.usernameField = Textbox(window, "Username");
			ui.passwordField = Textbox(window, "Password");
			ui.passwordFieldConfirm = Textbox(window, "Password Confirm");
			ui.colorsField = Child(window, "Colors");
			foreach (string colour in new[] { "Black", "Green" })
				Add<UICheckbox>(ui.colorsField, colour).startsChecked = false;
			ui.usernameDetails = Add<UILabel>(window, "Username Details").gameObject;
			ui.usernameErrorHighlight = Child(window, "Username Error", false);
			ui.passwordErrorHighlight = Child(window, "Password Error", false);
			ui.confirmErrorHighlight = Child(window, "Confirm Error", false);
			ui.colourErrorHighlight = Child(window, "Colour Error", false);
			ui.createAccountButton = Child(window, "Create Account Button");
			var send = ui.createAccountButton.AddComponent<UIButtonMessage>();
			send.target = window;
			send.functionName = "OnRegisterButtonClick";
			ui.createAccountButton.AddComponent<UIImageButton>();
			ui.messageBoxPrefab = MessageBoxPrefab();
			window.SetActive(true);
			LoginUI login = LoginScreen(window);
			ui.loginWindow = login.gameObject;
			login.OnGotoRegisterClick();
			Assert.True(window.activeSelf);
			return ui;
		}

		static void SubmitRegister(RegisterUI ui, string name, string password = "secret")
		{
			ui.usernameField.text = name;
			ui.passwordField.text = ui.passwordFieldConfirm.text = password;
			Click(ui.createAccountButton);
			var button = ui.createAccountButton.GetComponent<UIButtonMessage>();
			Assert.False(button.enabled);
			Until(() => button.enabled || Application.loadedLevelName != "");
		}

		/// <summary>A 401 lights the password error and shows the server's message; no connection
		/// (status -2) shows the connection message; a good login loads the landing screen.</summary>
		[Fact]
		public void LogIn()
		{
			string name = NewAccount();
			LoginUI ui = LoginScreen();

			SubmitLogin(ui, name, "wrong");
			Assert.True(ui.passwordError.activeSelf);
			Assert.False(ui.usernameError.activeSelf);
			Assert.Equal(new[] { "Incorrect password" }, Messages(ui));
			Assert.True(ui.loginButton.isEnabled);

			SubmitLogin(ui, "nobody_here", "secret");
			Assert.True(ui.usernameError.activeSelf);
			Assert.Equal("Unknown username", Messages(ui)[1]);

			LocalBackend.Down();
			SubmitLogin(ui, name, "secret");
			Assert.Equal("Unable to connect to server. Please check your internet connection.", Messages(ui)[2]);

			LocalBackend.Up();
			name = NewAccount();	// the restarted stand-in has forgotten its accounts
			SubmitLogin(ui, name, "secret");
			Until(() => Application.loadedLevelName == "LandingScreen");
		}

		/// <summary>The server's form error names the field (its first message is shown and the
		/// field lit); a good form creates the account and goes on to the landing screen.</summary>
		[Fact]
		public void Register()
		{
			string taken = NewAccount();
			RegisterUI ui = RegisterScreen();
			ui.colorsField.transform.Find("Green").GetComponent<UICheckbox>().isChecked = true;

			SubmitRegister(ui, taken.ToUpperInvariant());
			Assert.Equal(new[] { "Username is already taken" }, Messages(ui));
			Assert.True(ui.usernameErrorHighlight.activeSelf);
			Assert.False(ui.passwordErrorHighlight.activeSelf);

			string name = NewName();
			SubmitRegister(ui, name, "hunter22");
			Until(() => Application.loadedLevelName == "LandingScreen");
			Assert.Null(SignIn(name, "hunter22"));
		}

		/// <summary>The request reaches the server (a known name is accepted, an unknown one is a
		/// 404) and the screen swaps to its success window, clearing the field.</summary>
		[Fact]
		public void ResetPassword()
		{
			string name = NewAccount();
			Assert.Null(Call<GenericError, EmptyResponse>(cb => DataService.Instance.ResetPassword(new PasswordReset(name), cb)).error);
			var unknown = Call<GenericError, EmptyResponse>(cb => DataService.Instance.ResetPassword(new PasswordReset("nobody_here"), cb)).error;
			Assert.Equal((404, "No account with that username"), (unknown.status, unknown.message));

			var window = new GameObject("Reset Password");
			window.AddComponent<UITextboxMagicController>();
			var ui = window.AddComponent<ResetPasswordUI>();
			ui.resetPasswordWindow = Child(window, "Request Window");
			ui.successResetPasswordWindow = Child(window, "Success Window", false);
			ui.usernameField = Textbox(ui.resetPasswordWindow, "Username", name);
			ui.requestLinkButton = Add<UIButton>(ui.resetPasswordWindow, "Request Link Button");
			var send = ui.requestLinkButton.gameObject.AddComponent<UIButtonMessage>();
			send.target = window;
			send.functionName = "OnRequestLinkClick";

			Click(ui.requestLinkButton.gameObject);
			Assert.False(ui.requestLinkButton.isEnabled);
			Until(() => ui.successResetPasswordWindow.activeSelf);
			Assert.False(ui.resetPasswordWindow.activeSelf);
			Assert.Equal("", ui.usernameField.text);
			Assert.True(ui.requestLinkButton.isEnabled);
		}

		/// <summary>The landing screen loads account and squad from PlayerPrefs (no server) and goes on to
		/// level select; the state is cached and read back; OfflineManager keeps a request queued (and saved)
		/// while the server is away and sends it once it is back, then refreshes the squad.</summary>
		[Fact]
		public void Landing()
		{
			LocalBackend.Down();	// account and squad need no server
			PlayerPrefs.SetInt("xp", 120);
			PlayerPrefs.SetInt("1.2.1", 3);
			var screen = new GameObject("Landing Screen");
			screen.SetActive(false);
			var ui = screen.AddComponent<LandingScreenUI>();
			ui.playNowButton = Child(screen, "Play Now");
			ui.playNowButtonBG = Child(screen, "Play Now BG");
			ui.replayDemoButton = Child(screen, "Replay Demo");
			ui.moreLevelsButton = Child(screen, "More Levels");
			ui.loadingCog = Child(screen, "Loading Cog", false);
			ui.loadingLabel = Add<UILabel>(screen, "Loading Label");
			ui.loadingLabel.gameObject.SetActive(false);
			ui.fullScreenCheckBox = Add<UICheckbox>(screen, "Full Screen");
			screen.SetActive(true);

			TelneRenState state = TelneRenState.Instance;
			Assert.True(state.IsSquadLoaded);
			Assert.Equal(("Commander", 120, 19), (state.account.username, state.squad.xp, state.squad.units.Count));
			Assert.Equal(3, state.squad.GetLevel(1, 2, GameMode.Story).rating);
			Assert.False(ui.playNowButton.activeSelf);
			Assert.True(ui.loadingCog.activeSelf);
			Until(() => Application.loadedLevelName == "LevelSelect");

			Assert.True(state.SaveCachedState());
			state.account = new Account();
			state.squad = new Squad();
			Assert.True(state.LoadCachedState());
			Assert.Equal((1, "squad_id", 120), (state.account.id, state.squad.id, state.squad.xp));
			Assert.Equal(3, state.squad.GetLevel(1, 2, GameMode.Story).rating);

			OfflineManager offline = OfflineManager.Instance;
			offline.LoadBuffer(state.account.id);
			string name = NewName();
			offline.BufferRequest(new RequestInfo("POST", "http://127.0.0.1:" + LocalBackend.Port + "/account",
				JsonMapper.ToJson(new RegisterAccount(name, "secret", 4))), true);
			Pump(0.5);
			offline.SaveAndResetBuffer();	// e.g. a log-out: the queue is kept under the account id
			Pump(0.2);	// (replies still in flight are dropped while no account is loaded)
			Assert.Contains(name, PlayerPrefs.GetString("offline_manager_buffer:1"));
			Assert.Equal(1, PlayerPrefs.GetInt("offline_manager_dirty:1"));

			offline.LoadBuffer(state.account.id);
			Squad before = state.squad;
			LocalBackend.Up();
			var queue = (IList)typeof(OfflineManager).GetField("buffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(offline);
			Until(() => queue.Count == 0);
			Assert.NotSame(before, state.squad);
			Assert.Null(SignIn(name, "secret"));
		}

		/// <summary>The store's catalog and price tiers come from Json/catalog and Json/price_tier, with
		/// availability and tiers from purchase/catalog (here a server catalog with no units and the package
		/// on tier 2); the package is bought through DebugPurchaseFlow as StoreUI wires it, and Stripe and PayPal
		/// payments, chosen in the payment-method popup, are refused by the server.</summary>
		[Fact]
		public void Store()
		{
			string serverCatalog = Path.GetFullPath("server-catalog.json");
			File.WriteAllText(serverCatalog, "{\"chapters\":[{\"id\":\"0000020001\",\"name\":\"Chapter 2\",\"tier\":3}],"
				+ "\"units\":[],\"packages\":[{\"id\":\"0000030001\",\"name\":\"Buy All\",\"tier\":2}]}");
			LocalBackend.Up(serverCatalog);
			string name = NewAccount();
			Assert.Null(SignIn(name, "secret"));

			Add<UILabel>(new GameObject("Header"), "Logged in as...").text = "Logged in as {0}";
			var store = new GameObject("Store");
			store.SetActive(false);
			var ui = store.AddComponent<StoreUI>();
			ui.mainMenuPanel = Add<UIPanel>(store, "Main Menu");
			ui.buyPanel = Add<UIPanel>(store, "Buy Panel");
			ui.buyPanel.gameObject.AddComponent<UIDraggablePanel>();
			ui.buyPanel.gameObject.AddComponent<BuyPanelUI>().grid = Add<UIGrid>(ui.buyPanel.gameObject, "Grid");
			ui.processingPanel = Add<UIPanel>(store, "Processing");
			ui.headingLabel = Add<UILabel>(store, "Heading");
			ui.scrollbar = Child(store, "Scrollbar");
			ui.storeButton = Child(store, "Store Button");
			foreach (string button in new[] { "Chapters", "Units", "Buy All" })
			{
				var go = Child(ui.mainMenuPanel.gameObject, button);
				var send = go.AddComponent<UIButtonMessage>();
				send.target = store;
				send.functionName = "OnMainMenuClick";
				go.AddComponent<UIImageButton>();
				Add<UILabel>(go, "Label").text = button;
			}
			ui.chaptersButton = ui.mainMenuPanel.transform.Find("Chapters").gameObject;
			ui.unitsButton = ui.mainMenuPanel.transform.Find("Units").gameObject;
			ui.buyAllButton = ui.mainMenuPanel.transform.Find("Buy All").gameObject;
			var card = Child(prefabs, "Package");
			card.AddComponent<PackageUI>();
			Add<UISprite>(card, "Background").transform.localScale = new Vector3(300, 120, 1);
			Add<UILabel>(card, "Heading");
			Add<UILabel>(card, "Description");
			Child(card, "Featured");
			Add<UITexture>(card, "Headshot");
			var buy = Child(card, "Buy Button");
			buy.AddComponent<BuyButtonUI>();
			buy.AddComponent<BoxCollider>();
			Add<UILabel>(buy, "Price");
			ui.packagePrefab = card;
			var complete = Child(prefabs, "Complete");
			var completeUI = complete.AddComponent<CompleteUI>();
			completeUI.headshot = Add<UITexture>(complete, "Headshot").gameObject;
			completeUI.headshotHighlight = Child(complete, "Headshot Highlight");
			Add<UILabel>(complete, "Name");
			ui.completePrefab = complete;
			ui.messageBoxPrefab = MessageBoxPrefab();
			ui.choosePaymentMethodPrefab = Child(prefabs, "Choose Payment Method");
			ui.choosePaymentMethodPrefab.AddComponent<ChoosePaymentMethodUI>();
			store.SetActive(true);

			Until(() => ui.headingLabel.text == "TelneRen Shop");
			Assert.Equal("Logged in as Commander", GameObject.Find("Header/Logged in as...").GetComponent<UILabel>().text);
			Assert.Equal(("More Coming Soon!", false), (ui.unitsButton.GetComponentInChildren<UILabel>().text, ui.unitsButton.GetComponent<UIImageButton>().isEnabled));
			Assert.True(ui.chaptersButton.GetComponent<UIImageButton>().isEnabled);
			Assert.True(ui.buyAllButton.activeSelf);
			Assert.Equal((3, 2), (ui.catalog.chapters[0].priceTier, ui.catalog.packages[0].priceTier));

			Click(ui.buyAllButton);
			Assert.Equal("Buy All", ui.headingLabel.text);
			var item = ui.buyPanel.GetComponentInChildren<PackageUI>().transform.Find("Buy Button");
			Assert.Equal(PriceTier.FromInt(2).Formatted("usd"), item.GetComponentInChildren<UILabel>().text);

			TelneRenState state = TelneRenState.Instance;
			Assert.False(state.account.HasChapter(2));
			Click(item.gameObject);
			Assert.NotNull(store.GetComponent<DebugPurchaseFlow>());
			Assert.Equal("Buy All", store.GetComponentInChildren<CompleteUI>().GetComponentInChildren<UILabel>().text);
			Assert.True(state.account.HasChapter(2) && state.account.HasUnit(19));
			Until(() => !ui.processingPanel.gameObject.activeSelf);
			PackageUI shown = ui.buyPanel.GetComponentInChildren<PackageUI>();
			store.GetComponentInChildren<CompleteUI>().SendMessage("OnClose", null);	// asks purchase/catalog again
			Until(() => ui.buyPanel.GetComponentInChildren<PackageUI>() != shown);

			ItemConfig package = ui.catalog.packages[0];
			string output = Pay(ui, package, c => c.OnStripe(), page => "{\"id\":\"tok_visa\"}");
			Assert.Contains("ExternalCall StartStripe(Buy All, 1.99)", output);
			Assert.Equal("There was a problem completing the purchase: The card was not charged (unpaid)", Messages(ui).Last());

			output = Pay(ui, package, c => c.OnPaypal(), page => "{\"token\":\"" + page.Split("token=")[1].Split(')')[0] + "\",\"payer_id\":\"PAYER1\"}");
			Assert.Contains("ExternalCall StartPayPal(http://127.0.0.1:" + LocalBackend.Port + "/purchase/paypal/checkout?token=EC-", output);
			Assert.Equal("There was a problem completing the purchase: PayPal payment was not approved (unpaid)", Messages(ui).Last());
			Assert.Null(ui.GetComponentInChildren<ChoosePaymentMethodUI>());
		}

		/// <summary>What the screens tell apart: a refusal (GenericError with the server's status and text), a
		/// form error (FormError, one entry per field) and no connection (status -2, no field errors); protected
		/// routes need the token a login hands out, which a restart reads back.</summary>
		[Fact]
		public void ErrorsAndToken()
		{
			string name = NewAccount();
			GenericError wrong = SignIn(name, "wrong");	// also drops the token the registration handed out
			Assert.Equal((401, "Incorrect password"), (wrong.status, wrong.message));
			var buy = Call<GenericError, Redirect>(cb => DataService.Instance.PaypalPurchase(new PaypalPurchase("0000010001", "usd"), cb));
			Assert.Equal((401, "Authentication required", null), (buy.error.status, buy.error.message, buy.result));
			Assert.Null(SignIn(name, "secret"));
			buy = Call<GenericError, Redirect>(cb => DataService.Instance.PaypalPurchase(new PaypalPurchase("0000010001", "usd"), cb));
			Assert.Null(buy.error);
			Assert.StartsWith("http://127.0.0.1:" + LocalBackend.Port + "/purchase/paypal/checkout?token=EC-", buy.result.redirectUrl);
			Assert.True(Call<GenericError, AuthStatus>(cb => DataService.Instance.Authenticate(cb)).result.success);
			// after a restart (a new DataService, as on first use) the stored token still signs in
			typeof(DataService).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Assert.True(Call<GenericError, AuthStatus>(cb => DataService.Instance.Authenticate(cb)).result.success);

			FormError form = Call<FormError, EmptyResponse>(cb => DataService.Instance.Register(new RegisterAccount("no", "", 0), cb)).error;
			Assert.Equal(400, form.status);
			Assert.Equal(new[] { "username", "password", "color" }, form.errors.Keys);
			Assert.Equal(("Password is required", "Choose a secret color"), (form.errors["password"][0], form.errors["color"][0]));

			LocalBackend.Down();
			form = Call<FormError, EmptyResponse>(cb => DataService.Instance.Register(new RegisterAccount(NewName(), "secret", 1), cb)).error;
			Assert.Equal((DataService.ERROR_NO_CONN, 0), (form.status, form.errors.Count));
		}

		/// <summary>A payment as the hosting web page sees it: the flow is chosen in the popup, the page is
		/// asked to start it (ExternalCall, read from the log) and answers with CompletePurchaseFlow(data);
		/// returns the log up to the store's reply (a new message box).</summary>
		static string Pay(StoreUI ui, ItemConfig item, Action<ChoosePaymentMethodUI> choose, Func<string, string> pageAnswer)
		{
			TextWriter old = Console.Out;
			var log = new StringWriter();
			Console.SetOut(TextWriter.Synchronized(log));
			try
			{
				int boxes = Messages(ui).Length;
				((IPurchaseFlow)ui.gameObject.AddComponent<ChoosePaymentMethodFlow>()).InitiatePurchaseFlow(item, "usd", ui);
				choose(ui.GetComponentInChildren<ChoosePaymentMethodUI>());
				Until(() => log.ToString().Contains("ExternalCall Start"));
				ui.gameObject.SendMessage("CompletePurchaseFlow", pageAnswer(log.ToString()));
				Until(() => Messages(ui).Length > boxes);
				return log.ToString();
			}
			finally
			{
				Console.SetOut(old);
			}
		}
	}
}
