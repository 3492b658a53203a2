/*
 * Defines the JSON shapes exchanged with the backend: two error responses implementing
 * IServiceError, request bodies for account, squad, chapter and purchase calls, and the Account
 * record. Most types override ToString to prefix a bracketed type tag to the LitJson JsonMapper
 * serialization of the object. JsonAlias attributes give the snake_case keys used in the JSON for
 * fields whose C# names differ. Account keeps its badges, squads, chapters and units in lists
 * created empty at construction and answers lookups over them with LINQ scans.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace TelneRen.Backend.VO
{
	#region Responses
	/// <summary>
	/// Error response carrying one string; status starts at DataService.ERROR_UNKNOWN and the text
	/// at "Unknown error" until the caller or deserializer overwrites them.
	/// </summary>
	public sealed class GenericError : IServiceError
	{
		public GenericError()
		{
			status = DataService.ERROR_UNKNOWN;
			message = "Unknown error";
		}

		public int status { get; set; }
		public string errors;
		
		public RequestInfo info { get; set; }
		/// <summary>
		/// message has no storage of its own and reads and writes the public errors field, so
		/// setting either name changes the other.
		/// </summary>
		public string message
		{
			get
			{
				return errors;
			}
			set
			{
				errors = value;
			}
		}
		
		public override string ToString()
		{
			return "[GenericError]" + JsonMapper.ToJson(this);
		}
	}

	/// <summary>
	/// Error response carrying per-field messages: errors maps a field name to an array of message
	/// strings.
	/// </summary>
	public sealed class FormError : IServiceError
	{
		public int status { get; set; }
		
		public FormError()
		{
			status = DataService.ERROR_UNKNOWN;
			message = "Unknown error";
			// The constructor creates the dictionary empty, so a new FormError can be read or
			// added to without a null check.
			errors = new Dictionary<string, string[]>();
		}

		public Dictionary<string, string[]> errors;

		public RequestInfo info { get; set; }
		public string message { get; set; }

		public override string ToString()
		{
			return "[FormError]" + JsonMapper.ToJson(this);
		}
	}
	#endregion

	#region Requests
	/// <summary>
	/// Registration body; the promo id goes out under the key promo_id.
	/// </summary>
	public sealed class RegisterAccount
	{
		public string username;
		public string password;
		public int color;
		[JsonAlias("promo_id")]
		public int promoId;

		/// <summary>
		/// promoId defaults to 1 when the caller passes only username, password and color.
		/// </summary>
		public RegisterAccount(string username, string password, int color, int promoId = 1)
		{
			this.username = username;
			this.password = password;
			this.promoId = promoId;
			this.color = color;
		}

		public override string ToString()
		{
			return "[RegisterAccount]" + JsonMapper.ToJson(this);
		}
	}

	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class RegisterSquad
	{
		/// <summary>
		/// Sent under the key squad_name_safe.
		/// </summary>
		[JsonAlias("squad_name_safe")]
		public string safeSquadName;

		public RegisterSquad(string safeSquadName)
		{
			this.safeSquadName = safeSquadName;
		}

		public override string ToString()
		{
			return "[RegisterSquad]" + JsonMapper.ToJson(this);
		}
	}

	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class LoadSquad
	{
		/// <summary>
		/// Sent under the key squad_id; the parameterless constructor leaves it null.
		/// </summary>
		[JsonAlias("squad_id")]
		public string squadID;

		public LoadSquad()
		{
		}

		public LoadSquad(string squadID)
		{
			this.squadID = squadID;
		}

		public override string ToString()
		{
			return "[LoadSquad]" + JsonMapper.ToJson(this);
		}
	}

	public sealed class Login
	{
		public string username;
		public string password;

		public Login(string username, string password)
		{
			this.username = username;
			this.password = password;
		}

		public override string ToString()
		{
			return "[Login]" + JsonMapper.ToJson(this);
		}
	}

	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class ChangeUsername
	{
		public string username;

		public ChangeUsername(string username)
		{
			this.username = username;
		}

		public override string ToString()
		{
			return "[ChangeUsername]" + JsonMapper.ToJson(this);
		}
	}

	public sealed class PasswordReset
	{
		public string username;
		public int promoId;

		/// <summary>
		/// The one-argument form chains to the two-argument one with promoId 1, the same default
		/// RegisterAccount uses.
		/// </summary>
		public PasswordReset(string username)
			: this(username, 1)
		{
		}

		public PasswordReset(string username, int promoId)
		{
			this.username = username;
			this.promoId = promoId;
		}

		public override string ToString()
		{
			return "[PasswordReset]" + JsonMapper.ToJson(this);
		}
	}

	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class RedeemCode
	{
		public string code;

		public RedeemCode(string code)
		{
			this.code = code;
		}

		public override string ToString()
		{
			return "[RedeemCode]" + JsonMapper.ToJson(this);
		}
	}
	
	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class UpdateChapterProgress
	{
		/// <summary>
		/// chapterID and squadID are ignored both when serializing and when deserializing, so only
		/// xp and levels appear in the JSON body.
		/// </summary>
		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public int chapterID;
		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public string squadID;
		public int xp;
		public List<Level> levels;

		public UpdateChapterProgress(int chapterID, string squadID, int xp, List<Level> levels = null)
		{
			this.chapterID = chapterID;
			this.squadID = squadID;
			this.xp = xp;
			// A null levels argument is replaced with an empty list, so levels is not null after
			// construction.
			this.levels = levels ?? new List<Level>();
		}

		public override string ToString()
		{
			return "[UpdateChapterProgress]" + JsonMapper.ToJson(this);
		}
	}
	
	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class PaypalPurchase
	{
		public string item;
		//examples: USD or EUR
		public string currency;
		
		public PaypalPurchase(string item, string currency)
		{
			this.item = item;
			this.currency = currency;
		}
		
		public override string ToString()
		{
			return "[PaypalPurchase]" + JsonMapper.ToJson(this);
		}
	}

	/// <summary> NOTE: This requires authentication! </summary>	
	public sealed class PaypalPurchaseComplete
	{
		/// <summary>
		/// Has no ToString override and no constructor arguments; token and payerId (key payer_id)
		/// are assigned after construction.
		/// </summary>
		public string token;
		[JsonAlias("payer_id")]
		public string payerId;
		
		public PaypalPurchaseComplete()
		{
			
		}
		
	}
	
	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class IOSPurchaseComplete
	{
		/// <summary>
		/// The receipt is held as a base64 string and sent under the key receipt_data.
		/// </summary>
		[JsonAlias("receipt_data")]
		public string base64ReceiptData;

		public IOSPurchaseComplete(string base64ReceiptData)
		{
			this.base64ReceiptData = base64ReceiptData;
		}

		public override string ToString()
		{
			return "[IOSPurchaseComplete] " + JsonMapper.ToJson(this);
		}
	}

	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class StripePurchaseToken
	{
		/// <summary>
		/// Field names follow the token's JSON keys directly, except tokenObject, which maps the
		/// key object because object is a C# keyword.
		/// </summary>
		public string id;
		public int created;
		public string email;
		public bool livemode;
		[JsonAlias("object")]
		public string tokenObject;
		public string type;
		public bool used;
		public StripePurchaseCard card;
		public string item;	
	}

	/// <summary> NOTE: This requires authentication! </summary>
	public sealed class StripePurchaseCard
	{
		public string id;
		public string country;
		/// <summary>
		/// These use snake_case C# names that match their JSON keys, so they need no alias.
		/// </summary>
		public int exp_month;
		public int exp_year;
		public string fingerprint;
		public string last4;
		public string name;
		public string type;
	}

	/// <summary>
	/// Has no members at all.
	/// </summary>
	public sealed class EmptyResponse
	{
	}
	#endregion

	/// <summary>
	/// Defaults apply until deserialization overwrites them: id -1, enabled true, locked false,
	/// username Commander and a placeholder email.
	/// </summary>
	public sealed class Account
	{
		public int id = -1;
		public bool enabled = true;
		public bool locked;
		public string username = "Commander";
		public string email = "EXAMPLE@EXAMPLE.COM";
		[JsonAlias("promo_id")]
		public int promoId;
		[JsonAlias("test_group")]
		public int testGroup;

		/// <summary>
		/// The lists start empty, so the Has and Get lookups below return false or null on a fresh
		/// Account instead of throwing.
		/// </summary>
		public List<Badge> badges = new List<Badge>();
		public List<Squad> squads = new List<Squad>();
		public List<Chapter> chapters = new List<Chapter>();
		public List<Unit> units = new List<Unit>();

		public Account()
		{
			
		}
		
		/// <summary>
		/// Each Has method is a linear Any scan over its list and returns false when the list is
		/// empty.
		/// </summary>
		public bool HasBadge(BadgeID badgeID)
		{
			return badges.Any(badge => badge.badgeID == badgeID);
		}

		public bool HasUnit(int unitID)
		{
			return units.Any(unit => unit.unitID == unitID);
		}

		public bool HasChapter(int chapterID)
		{
			return chapters.Any(chapter => chapter.chapterID == chapterID);
		}

		public override string ToString()
		{
			return "[Account]" + JsonMapper.ToJson(this);
		}

		/// <summary>
		/// Returns the first chapter whose chapterID matches, so a duplicate id yields the earlier
		/// entry, and null when none matches.
		/// </summary>
		public Chapter GetChapter(int chapterID)
		{
			return chapters.FirstOrDefault(chapter => chapter.chapterID == chapterID);
		}
	}
}
