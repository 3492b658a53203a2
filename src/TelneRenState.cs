/*
 * Holds the player's account and squad in a lazily created singleton that is not a Unity
 * component. The constructor subscribes to purchase events, which add bought units, chapters and
 * badges. Reset unsubscribes, drops the instance and deletes the cached copies. Account and squad
 * are cached to and restored from PlayerPrefs as JSON, and are saved only while a squad is loaded.
 */
using UnityEngine;

using TelneRen.Backend.VO;

public sealed class TelneRenState
{
	private static TelneRenState instance;
	
	private int promoId;
	
	/* Persisted state */
	public TelneRen.Backend.VO.Account account = new TelneRen.Backend.VO.Account();
	public TelneRen.Backend.VO.Squad squad = new TelneRen.Backend.VO.Squad();
	
	// private ctor to prevent accidental instanciation of the singleton
	private TelneRenState()
	{
		InitializeEventManager();
	}
	
	public int PromoId
	{
		get
		{
			// A value of 0 means the id is not yet worked out, and the result is cached after the
			// first read. It is 3 on iPhone and 1 outside the web player. Inside the web player it
			// is 2 when the source URL contains promo_id=2, and 1 otherwise.
			if(promoId == 0)
			{
				if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
				{
					promoId = 3;
				}
				else if(!UnityEngine.Application.isWebPlayer)
				{
					promoId = 1; // desktop app
				}
				else if(UnityEngine.Application.srcValue.ToLower().Contains("promo_id=2"))
				{
					promoId = 2;
				}
				else
				{
					promoId = 1;
				}
			}
			
			return promoId;
		}
	}
	
	public bool IsSquadLoaded
	{
		get
		{
			// An account id below 0, a squad id of "-1", or a null account or squad counts as not
			// loaded.
			return account != null && account.id >= 0 && squad != null && squad.id != "-1"; 
		}
	}
	
	public static TelneRenState Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new TelneRenState();
			}
			return instance;
		}
	}
	
	public void Reset()
	{
		DeinitializeEventManager();
		// The next access to Instance builds a fresh state with a default account and squad, and
		// subscribes again.
		instance = null;
		PlayerPrefs.DeleteKey("account");
		PlayerPrefs.DeleteKey("squad");
	}
	
	public bool LoadCachedState()
	{
		string accountJson = PlayerPrefs.GetString("account");
		string squadJson = PlayerPrefs.GetString("squad");
		// Both JSON strings must be present. If parsing fails, both fields become null, so
		// IsSquadLoaded reports false afterwards.
		if(!string.IsNullOrEmpty(accountJson) && !string.IsNullOrEmpty(squadJson))
		{
			try
			{
				account = LitJson.JsonMapper.ToObject<Account>(accountJson);
				squad = LitJson.JsonMapper.ToObject<Squad>(squadJson);
				return true;
			}
			catch(System.Exception e)
			{
				Debug.LogError("Error loading cached account and squad state");
				Debug.LogError(e);
				account = null;
				squad = null;
			}
		}
		return false;
	}
	
	public bool SaveCachedState()
	{
		if(IsSquadLoaded)
		{
			try
			{
				string accountJson = LitJson.JsonMapper.ToJson(account);
				string squadJson = LitJson.JsonMapper.ToJson(squad);
				PlayerPrefs.SetString("account", accountJson);
				PlayerPrefs.SetString("squad", squadJson);
				return true;
			}
			catch(System.Exception e)
			{
				Debug.LogError("Error saving account and squad state");
				Debug.LogError(e);
			}
		}
		return false;
	}

	public TestGroup GetTestGroup()
	{
		try
		{
			// Any exception while reading the test group falls back to group A with a warning.
			return (TestGroup) account.testGroup;
		}
		catch(System.Exception)
		{
			Debug.LogWarning("Attempted to retrieve undefined test group.");
		}

		return TestGroup.A;
	}
	
	private void InitializeEventManager()
	{
		EventManager.Instance.AddListener<ItemsPurchasedEvent>(UpdatePurchasedItems);
	}
	
	private void DeinitializeEventManager()
	{
		EventManager.Instance.RemoveListener<ItemsPurchasedEvent>(UpdatePurchasedItems);
	}
	
	private void UpdatePurchasedItems(ItemsPurchasedEvent evt)
	{
		foreach(RedeemedItem item in evt.items)
		{
			// Units are added to both the account and the squad, while chapters and badges go only
			// to the account. Entries already owned are skipped, and other item types are ignored.
			switch(item.itemType)
			{
			case "unit":
				if(!account.HasUnit(item.itemID))
				{
					account.units.Add(new TelneRen.Backend.VO.Unit(account.id, item.itemID));
				}
				if(!squad.HasUnit(item.itemID))
				{
					squad.units.Add(new TelneRen.Backend.VO.Unit(account.id, item.itemID));
				}
				break;
			case "chapter":
				if(!account.HasChapter(item.itemID))
				{
					account.chapters.Add(new TelneRen.Backend.VO.Chapter(account.id, item.itemID));
				}
				break;
			case "badge":
				if(!account.HasBadge((BadgeID) item.itemID))
				{
					account.badges.Add(new TelneRen.Backend.VO.Badge(account.id, (BadgeID) item.itemID));
				}
				break;
			}
		}
	}
}
