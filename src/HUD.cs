/*
 * Runs the in-game HUD as a singleton set in Awake and cleared in OnDestroy. Its panels stay
 * hidden until ShowHUDEvent. It keeps a row of portraits for the human player's awake, GUI-enabled
 * units and updates them from unit spawn, wakeup, ownership, health, action point, mech and death
 * events. It also switches the end-turn button by whose turn it is, shows medal tokens and the
 * token chunk counter, plays interstitial images, and holds the settings toggles. The quest and
 * the human player are cached from CreateQuestEvent, and the turn and unit handlers read them, so
 * that event must come first.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class HUD : MonoBehaviour
{
   public GameObject icon;
   public GameObject pausePanel;
   public GameObject portraitPanel;
   public GameObject endTurnPanel;
   public GameObject tokenPanel;
   public GameObject endTurnButton;
   public GameObject darkUnionImage;

   public UISprite token1;
   public UISprite token2;
   public UISprite token3;
   public UILabel tokenChunks;
   public AudioClip tokenChunksSound;

   public Transform portraitHolder;
   public Transform[] scaleablePanels;
   public UITexture interstitialImage;

   public GameObject arrowIndicator;
   public Texture[] textures;

   private Quest quest;
   private Player activePlayer;

   /// <summary>
   /// Portrait instances in display order; UpdatePortraits lays them out by index, and lookups scan
   /// it by unit id.
   /// </summary>
   private List<GameObject> portraits = new List<GameObject>();
   /// <summary>
   /// Starts at -1, so the first selection of any unit id goes through.
   /// </summary>
   private int selectedUnitID = -1;

   /// <summary>
   /// Width of one portrait, taken from the icon prefab's stats background scale and used as the
   /// layout step.
   /// </summary>
   private float iconWidth;
   /// <summary>
   /// Running count of chunks found, shown in the counter label.
   /// </summary>
   private int tokenChunksFound;

   private MusicPlayer musicPlayer;

   #region Singleton

   public static HUD Instance { get; private set; }

   #endregion

   #region Unity Methods

   /// <summary>
   /// Listeners are registered here rather than in Start, so events sent before the first frame
   /// still reach the HUD.
   /// </summary>
   private void Awake()
   {
      // Set graphics to high
      QualitySettings.SetQualityLevel( 3 );

      // The icon prefab must contain this child path; its local X scale becomes the spacing
      // between portraits.
      Transform tr = icon.transform.Find( "Stats Parent/BG - Stats" );
      iconWidth = tr.localScale.x;

      this.name = "HUD";
      // The chunk counter starts invisible and only appears in AddTokenChunk.
      tokenChunks.alpha = 0.0f;

      this.pausePanel.SetActive( false );
      this.endTurnPanel.SetActive( false );
      this.darkUnionImage.SetActive( false );
      this.portraitPanel.SetActive( false );
      this.tokenPanel.SetActive( false );

      HUD.Instance = this;

      //Register all of our events
      EventManager evtMgr = EventManager.Instance;
      evtMgr.AddListener<ShowHUDEvent>( OnShowHUD );
      evtMgr.AddListener<CreateQuestEvent>( OnQuestCreated );
      evtMgr.AddListener<SelectUnitEvent>( OnSelectUnit );
      evtMgr.AddListener<UnitSpawnEvent>( OnUnitSpawned );
      evtMgr.AddListener<UnitWakeupEvent>( OnUnitWakeup );
      evtMgr.AddListener<UnitDestroyEvent>( OnUnitDestroyed );
      evtMgr.AddListener<UnitChangeOwnerEvent>( OnUnitChangeOwner );
      evtMgr.AddListener<StartTurnEvent>( OnStartTurn );
      evtMgr.AddListener<FinishTurnEvent>( OnFinishTurn );
      evtMgr.AddListener<ShowMedalEvent>( OnShowMedal );
      evtMgr.AddListener<UnitHealthUpdateEvent>( OnUnitHealthUpdateEvent );
      evtMgr.AddListener<UnitActionPointUpdateEvent>( OnUnitActionPointUpdateEvent );
      evtMgr.AddListener<ToggleSpecialAbilityEvent>( OnToggleSpecialAbility );
      evtMgr.AddListener<ShowInterstitialEvent>( OnShowInterstitial );
      evtMgr.AddListener<UnitEnterMechEvent>( OnUnitEnterMech );
      evtMgr.AddListener<UnitExitMechEvent>( OnUnitExitMech );
   }

   /// <summary>
   /// If no MusicPlayer exists when the scene starts, musicPlayer stays null and MuteMusic only
   /// logs a warning.
   /// </summary>
   private void Start()
   {
      this.musicPlayer = FindObjectOfType( typeof( MusicPlayer ) ) as MusicPlayer;
   }

   /// <summary>
   /// Mirrors Awake: the singleton reference is cleared and every listener registered there is
   /// removed.
   /// </summary>
   private void OnDestroy()
   {
      HUD.Instance = null;

      EventManager evtMgr = EventManager.Instance;
      evtMgr.RemoveListener<ShowHUDEvent>( OnShowHUD );
      evtMgr.RemoveListener<CreateQuestEvent>( OnQuestCreated );
      evtMgr.RemoveListener<SelectUnitEvent>( OnSelectUnit );
      evtMgr.RemoveListener<UnitSpawnEvent>( OnUnitSpawned );
      evtMgr.RemoveListener<UnitWakeupEvent>( OnUnitWakeup );
      evtMgr.RemoveListener<UnitDestroyEvent>( OnUnitDestroyed );
      evtMgr.RemoveListener<UnitChangeOwnerEvent>( OnUnitChangeOwner );
      evtMgr.RemoveListener<StartTurnEvent>( OnStartTurn );
      evtMgr.RemoveListener<FinishTurnEvent>( OnFinishTurn );
      evtMgr.RemoveListener<ShowMedalEvent>( OnShowMedal );
      evtMgr.RemoveListener<UnitHealthUpdateEvent>( OnUnitHealthUpdateEvent );
      evtMgr.RemoveListener<UnitActionPointUpdateEvent>( OnUnitActionPointUpdateEvent );
      evtMgr.RemoveListener<ToggleSpecialAbilityEvent>( OnToggleSpecialAbility );
      evtMgr.RemoveListener<ShowInterstitialEvent>( OnShowInterstitial );
      evtMgr.RemoveListener<UnitEnterMechEvent>( OnUnitEnterMech );
      evtMgr.RemoveListener<UnitExitMechEvent>( OnUnitExitMech );
   }

   #endregion

   #region Event Handlers

   /// <summary>
   /// Does nothing while the game is blocked. Otherwise it requests the end of the human player's
   /// turn, hides the button, shows the dark overlay, and logs an analytics event.
   /// </summary>
   public void OnEndTurnButtonClick()
   {
      if (TelneRenGame.IsBlocked == false)
      {
         EventManager.Instance.SendEvent( new FinishTurnRequest( 0, this.quest.id, this.activePlayer.id ) );
         this.endTurnButton.SetActive( false );
         this.darkUnionImage.SetActive( true );
         GA.API.Design.NewEvent( "button:end_turn" );
      }
   }

   /// <summary>
   /// Reveals the panels that Awake hid and keeps the dark overlay off.
   /// </summary>
   private void OnShowHUD( ShowHUDEvent e )
   {
      this.pausePanel.SetActive( true );
      this.endTurnPanel.SetActive( true );
      this.darkUnionImage.SetActive( false );
      this.portraitPanel.SetActive( true );
      this.tokenPanel.SetActive( true );
   }

   /// <summary>
   /// The human player found here is the one whose units get portraits and whose turns enable the
   /// end-turn button. Only units that are awake, GUI-enabled and owned by that player get a
   /// portrait.
   /// </summary>
   private void OnQuestCreated( CreateQuestEvent e )
   {
      this.quest = e.quest;

      this.activePlayer = this.quest.playerData.FindHumanPlayer();

      foreach (Unit unit in this.quest.unitData.units)
      {
         // Only caring about spawned units for idle checking
         if (!unit.hibernate && unit.GUIEnabled && unit.playerID == this.activePlayer.id)
         {
            this.AddPortrait( unit.id );
         }
      }
   }

   /// <summary>
   /// The button is on only during the human player's turn; any other player's turn hides it and
   /// shows the dark overlay.
   /// </summary>
   private void OnStartTurn( StartTurnEvent e )
   {
      Player player = this.quest.playerData.GetPlayerByID( e.playerID );

      //If we started the player's turn, open the end turn button
      if (player.id == this.activePlayer.id)
      {
         this.endTurnButton.SetActive( true );
         this.darkUnionImage.SetActive( false );
      }
      //If we started the AI turn, disable the end turn button
      else
      {
         this.endTurnButton.SetActive( false );
         this.darkUnionImage.SetActive( true );
      }
   }
 
   /// <summary>
   /// Only the end of the human player's turn changes the button; other players' ends are ignored.
   /// </summary>
   private void OnFinishTurn( FinishTurnEvent e )
   {
      Player player = this.quest.playerData.GetPlayerByID( e.playerID );

      //Disable the button when the player turn is over
      if (player.id == this.activePlayer.id)
      {
         this.endTurnButton.SetActive( false );
         this.darkUnionImage.SetActive( true );
      }
   }

   /// <summary>
   /// Selecting the unit that is already selected does nothing. Otherwise every portrait is
   /// unselected and the one whose unit id matches is selected, so at most one stays highlighted.
   /// </summary>
   private void OnSelectUnit( SelectUnitEvent e )
   {
      int unitID = e.unitID;
      
      if (this.selectedUnitID != unitID)
      {
         this.selectedUnitID = unitID;

         // Turn off selected units, and activate the selected one
         foreach (GameObject go in this.portraits)
         {
            HUDPortrait portrait = go.GetComponent<HUDPortrait>();
            portrait.Unselect();

            if (portrait.Unit.id == unitID)
            {
               portrait.Select();
            }
         }
      }
   }

   /// <summary>
   /// Matches on the portrait's own unit and marks the first match as piloting the given mech.
   /// </summary>
   private void OnUnitEnterMech( UnitEnterMechEvent evt )
   {
      foreach (GameObject go in this.portraits)
      {
         HUDPortrait portrait = go.GetComponent<HUDPortrait>();
         if (portrait.Unit.id == evt.unitID)
         {
            portrait.PilotMech( true, evt.mech );
            break;
         }
      }
   }

   /// <summary>
   /// Matches on the pilot unit rather than the portrait's unit, because the exiting unit is the
   /// pilot recorded by OnUnitEnterMech.
   /// </summary>
   private void OnUnitExitMech( UnitExitMechEvent evt )
   {
      foreach (GameObject go in this.portraits)
      {
         HUDPortrait portrait = go.GetComponent<HUDPortrait>();
         if (portrait.PilotUnit != null && portrait.PilotUnit.id == evt.unitID)
         {
            portrait.PilotMech( false, null );
            break;
         }
      }
   }

   /// <summary>
   /// Spawned units get a portrait only when owned by the human player, awake and GUI-enabled;
   /// AddPortrait ignores duplicates.
   /// </summary>
   private void OnUnitSpawned( UnitSpawnEvent e )
   {
      Unit unit = e.unit;
      Player player = this.quest.playerData.GetPlayerByID( unit.playerID );

      if (player.id == this.activePlayer.id && !unit.hibernate && unit.GUIEnabled)
      {
         this.AddPortrait( unit.id );
      }
   }

   /// <summary>
   /// For the human player's units, waking adds a portrait when the unit is awake and GUI-enabled
   /// and removes it otherwise. Other owners' units are ignored.
   /// </summary>
   private void OnUnitWakeup( UnitWakeupEvent e )
   {
      Unit unit = this.quest.unitData.GetUnitByID( e.unitID );
      Player player = this.quest.playerData.GetPlayerByID( unit.playerID );

      //We only add it to the queue if the unit belows to the player
      if (player.id == this.activePlayer.id)
      {
         if (!unit.hibernate && unit.GUIEnabled)
         {
            this.AddPortrait( unit.id );
         }
         else
         {
            this.RemovePortrait( unit.id );
         }
      }
   }

   /// <summary>
   /// The portrait is kept and shown as dead rather than removed, so the row keeps its length.
   /// Units flagged as mechs are left unchanged.
   /// </summary>
   private void OnUnitDestroyed( UnitDestroyEvent e )
   {
      HUDPortrait portrait = this.GetPortrait( e.unitID );
      if (portrait != null && !this.quest.unitData.GetUnitByID( e.unitID ).isAMech)
      {
         portrait.DeadState( true );
         this.UpdatePortraits();
      }
   }

   /// <summary>
   /// Taking a unit over adds its portrait when it is eligible; losing it removes any portrait, and
   /// RemovePortrait does nothing if none exists.
   /// </summary>
   private void OnUnitChangeOwner( UnitChangeOwnerEvent e )
   {
      Unit unit = this.quest.unitData.GetUnitByID( e.unitID );
      Player player = this.quest.playerData.GetPlayerByID( unit.playerID );

      // If the unit now belongs to the player, add to the turn queue
      if (player.id == this.activePlayer.id)
      {
         if (!unit.hibernate && unit.GUIEnabled)
         {
            this.AddPortrait( unit.id );
         }
      }
      // Otherwise, remove it from the queue
      else
      {
         this.RemovePortrait( unit.id );
      }
   }

   /// <summary>
   /// Health, action point and special ability updates reach only units that have a portrait;
   /// others are ignored.
   /// </summary>
   private void OnUnitHealthUpdateEvent( UnitHealthUpdateEvent evt )
   {
      int unitID = evt.unitID;
      HUDPortrait portrait = this.GetPortrait( unitID );
      if (portrait != null)
      {
         portrait.UpdateHealth( evt.health );
      }
   }

   private void OnUnitActionPointUpdateEvent( UnitActionPointUpdateEvent evt )
   {
      int unitID = evt.unitID;
      HUDPortrait portrait = GetPortrait( unitID );
      if (portrait != null)
      {
         portrait.UpdateAP( evt.actionPoints );
      }
   }

   private void OnToggleSpecialAbility( ToggleSpecialAbilityEvent evt )
   {
      HUDPortrait portrait = this.GetPortrait( evt.unitID );
      if (portrait != null)
      {
         portrait.SetSpecialAbilityEnabled( evt.specialNum, evt.enabled );
      }
   }

   /// <summary>
   /// Medal ids 0, 1 and 2 reveal the first, second and third token sprites; any other id only logs
   /// a warning.
   /// </summary>
   private void OnShowMedal( ShowMedalEvent evt )
   {
      switch( evt.medalID )
      {
         case 0:
            this.token1.gameObject.SetActive( true );
            break;  

         case 1:
            this.token2.gameObject.SetActive( true );
            break;

         case 2:
            this.token3.gameObject.SetActive( true );
            break;

         default:
            Debug.LogWarning( "Error, unknown medal ID: " + evt.medalID );
            break;
      }
   }

   /// <summary>
   /// Engine updates are blocked at once, then the image fades in over fadeTime. The wait covers
   /// the fade-in plus showTime, then the image fades out over fadeTime and is hidden, cleared and
   /// unloaded. With showTime 3 the fade-in runs 0 to 2 s, the full image shows 2 to 5 s, and the
   /// fade-out runs 5 to 7 s. Updates resume at 5 s when finishBeforeFading is set and at 7 s
   /// otherwise.
   /// </summary>
   private void OnShowInterstitial( ShowInterstitialEvent evt )
   {
      float fadeTime = 2.0f;
      EventManager evtMgr = EventManager.Instance;
      Texture texture = TelneRenCache.Load<Texture>( evt.resourcePath );

      BatchAction batch = new BatchAction();
      evtMgr.SendEvent( new BlockEngineUpdateEvent() );

      // Enable and fade in
      batch.Append(
            () =>
            {
               this.interstitialImage.gameObject.SetActive( true );
               this.interstitialImage.mainTexture = texture;
               this.interstitialImage.alpha = 0.0f;
               TweenAlpha.Begin( this.interstitialImage.gameObject, fadeTime, 1.0f );
            } );
      
      // Wait for display time and fade out.
      batch.Append( Action.WaitSeconds( evt.showTime + fadeTime ) );
      batch.Append(
            () =>
            {
               TweenAlpha.Begin( this.interstitialImage.gameObject, fadeTime, 0.0f );
            } );

      // Unblocks as the fade-out starts, so play can resume while the image fades.
      if (evt.finishBeforeFading)
      {
         batch.Append(
            () =>
            {
               evtMgr.SendEvent( new UnblockEngineUpdateEvent() );
            } );
      }

      // Wait for hide time, delete texture and unblock event.
      batch.Append( Action.WaitSeconds( fadeTime ) );
      batch.Append(
            () =>
            {
               this.interstitialImage.gameObject.SetActive( false );
               this.interstitialImage.mainTexture = null;
               Resources.UnloadAsset( texture );
            } );

      // Unblocks only after the image is hidden and its texture unloaded.
      if (evt.finishBeforeFading == false)
      {
         batch.Append(
            () =>
            {
               evtMgr.SendEvent( new UnblockEngineUpdateEvent() );
            } );
      }

      // Nothing appended above runs until the batch starts here.
      StartCoroutine( batch );
   }

   #endregion

   #region Public Methods

   /// <summary>
   /// Linear scan by the portrait's own unit id; returns the first match or null.
   /// </summary>
   public HUDPortrait GetPortrait( int unitID )
   {
      foreach(GameObject go in this.portraits)
      {
         HUDPortrait portrait = go.GetComponent<HUDPortrait>();
         if (portrait.Unit.id == unitID)
         {
            return portrait;
         }
      }
      return null;
   }

   #endregion

   #region Portrait Queue Methods

   /// <summary>
   /// Adding the same unit twice is a no-op. A new portrait goes to the end of the row, gets its
   /// picture, health, action points and a hidden arrow indicator, then the row is laid out again.
   /// </summary>
   private void AddPortrait( int unitID )
   {
      Unit unit = this.quest.unitData.GetUnitByID( unitID );

      // First, see if we already added this unit. If so, return.
      foreach (GameObject go in this.portraits)
      {
         if (go.GetComponent<HUDPortrait>().Unit.id == unitID)
         {
            return;
         }
      }

      // The icon prefab is reused as the portrait template; it must carry a HUDPortrait component.
      GameObject newPortrait = (GameObject)Instantiate( icon );
      newPortrait.transform.parent = this.portraitPanel.transform;
      newPortrait.transform.localScale = Vector3.one;

      this.portraits.Add( newPortrait );

      // The asset entry, looked up by display name, supplies both the picture and the icon sprite.
      // Without one, only the picture is set, from the textures array.
      AssetUnit assetUnit = TelneRenAsset.GetUnit( unit.displayName );
      UITexture picDisplay = newPortrait.transform.Find( "Stats Parent/Profile Pic" ).GetComponent<UITexture>();
      UISprite iconDisplay = newPortrait.transform.Find( "Stats Parent/Character Icon" ).gameObject.GetComponent<UISprite>();
      if (assetUnit != null)
      {
         picDisplay.mainTexture = assetUnit.portraitTexture;
         iconDisplay.spriteName = assetUnit.type;
      }
      else
      {
         // Backup way of retrieving portrait sprite, from hardcoded textures.
         foreach (Texture texture in this.textures)
         {
            // The loop does not stop at a match, so the last texture with that name wins; with no
            // match the prefab's picture stays.
            if (texture.name == unit.displayName)
            {
               picDisplay.mainTexture = texture;
            }
         }
      }

      HUDPortrait portrait = newPortrait.GetComponent<HUDPortrait>();
      portrait.Unit = unit;
      portrait.UpdateHealth( unit.health );
      portrait.UpdateAP( unit.actionPoints );

      // Each portrait gets its own arrow under arrowParent, hidden until ShowPortraitIndicator.
      GameObject newIndicator = Instantiate( this.arrowIndicator ) as GameObject;
      newIndicator.transform.parent = portrait.arrowParent.transform;
      newIndicator.transform.localScale = Vector3.one;
      newIndicator.transform.position = portrait.arrowParent.transform.position;
      portrait.ArrowVisible( false );
      
      this.UpdatePortraits();
   }

   /// <summary>
   /// Does nothing for a unit without a portrait.
   /// </summary>
   private void RemovePortrait( int unitID )
   {
      HUDPortrait portrait = this.GetPortrait( unitID );
      if(portrait != null)
      {
         // Removed from the list before Destroy, which Unity defers to the end of the frame, so
         // the layout below already leaves it out.
         this.portraits.Remove( portrait.gameObject );
         GameObject.Destroy( portrait.gameObject );
         this.UpdatePortraits();
      }
   }

   /// <summary>
   /// Places portrait i at x = iconWidth * i - (iconWidth / 2 + 18) and widens the holder by
   /// iconWidth per portrait. With iconWidth 100 and three portraits, the x positions are -68, 32
   /// and 132 and the holder width is 420.
   /// </summary>
   private void UpdatePortraits()
   {
      float offset = iconWidth / 2.0f + 18;

      for (int i=0; i<this.portraits.Count; i++)
      {
         GameObject go = this.portraits[i];
         go.transform.localPosition = new Vector3( (iconWidth * i) - offset, -1, 0 );
      }

      // After we have created all the icons, readjust the panel placement
      portraitHolder.localScale = new Vector3( 120 + (iconWidth * portraits.Count), 204, 0 );
   }

   #endregion

   #region Settings Methods

   /// <summary>
   /// Does nothing beyond a warning when no music player was found.
   /// </summary>
   public void MuteMusic( bool m )
   {
      if (this.musicPlayer == null)
      {
         Debug.LogWarning( "Attempting to change settings on null music player" );
         return;
      }

      this.musicPlayer.mute = m;
   }

   /// <summary>
   /// Both the listener and NGUI sound volume go to 0 or 1, so unmuting restores full volume, not
   /// any earlier level.
   /// </summary>
   public void MuteSound( bool m )
   {
      if (m)
      {
         AudioListener.volume = 0.0f;
         NGUITools.soundVolume = 0.0f;
      }
      else
      {
         AudioListener.volume = 1.0f;
         NGUITools.soundVolume = 1.0f;
      }
   }

   public void FullScreen( bool f )
   {
      TelneRenSettings.ToggleFullScreen( f );
   }

   #endregion

   #region Support Methods

   /// <summary>
   /// totalChunks is the total shown in the label. The count only ever rises and is never reset here.
   /// </summary>
   public void AddTokenChunk( int totalChunks )
   {
      this.tokenChunksFound++;
      this.tokenChunks.text = this.tokenChunksFound + " of " + totalChunks;

      this.tokenChunks.alpha = 1.0f;

      // Plays through the AudioSource on this object, replacing whatever clip it had.
      this.audio.clip = this.tokenChunksSound;
      this.audio.Play();
   }

   /// <summary>
   /// Fades the counter label out over one second; the count itself is kept.
   /// </summary>
   public void RemoveTokenChunkDisplay()
   {
      TweenAlpha.Begin( this.tokenChunks.gameObject, 1.0f, 0.0f );
   }

   /// <summary>
   /// In story mode only, shows the arrow on each eligible unit's portrait where the unit has a
   /// special ability whose type name equals specialType and that ability is not active.
   /// </summary>
   public void ShowPortraitIndicator( string specialType )
   {
      // Only works in campaign mode
      if (TelneRenMain.gameMode != GameMode.Story)
      {
         return;
      }

      foreach (Unit unit in this.quest.unitData.units)
      {
         // Only caring about spawned units for idle checking
         if (!unit.hibernate && unit.GUIEnabled && unit.playerID == this.activePlayer.id)
         {
            for (int i = 0; i < unit.SpecialAbilities.Count; i++)
            {
               if (specialType == unit.SpecialAbilities[i].type.ToString() )
               {
                  HUDPortrait portrait = this.GetPortrait( unit.id );
                  if (portrait != null && !unit.IsSpecialAbilityActive( unit.SpecialAbilities[i].type ) )
                  {
                     portrait.ArrowVisible( true );
                  }
               }
            }
         }
      }
   }

   /// <summary>
   /// In story mode only, hides the arrow on every portrait, whatever the unit.
   /// </summary>
   public void HidePortraitIndicators()
   {
      // Only works in campaign mode
      if (TelneRenMain.gameMode != GameMode.Story)
      {
         return;
      }

      // Loop through all portraits
      for (int i = 0; i < this.portraits.Count; i++)
      {
         HUDPortrait portrait = this.portraits[i].GetComponent<HUDPortrait>();
         portrait.ArrowVisible( false );
      }
   }

   #endregion

   #region Debug Methods

   /// <summary>
   /// Picks the screen resolution closest to 1024x768 and switches to it in full screen. A
   /// candidate is examined only if its aspect ratio is at least as close as the best so far, and
   /// it is kept only if its width plus height is strictly closer to 1792.
   /// </summary>
   private void SetFullscreen()
   {
      // Try to find the right resolution
      Resolution[] resolutions = Screen.resolutions;
      Resolution bestRes = new Resolution();
      Resolution target = new Resolution();

      float bestRatioDiff = 9999.0f;
      int bestComboDiff = 9999;

      target.width = 1024;
      target.height = 768;

      float targetRatio = (float)target.width / (float)target.height;
      int targetCombo = target.width + target.height;

      string log = string.Format( "target res = {0}x{1}, target ratio = {2}\n\n", target.width, target.height, targetRatio );

      foreach ( Resolution r in resolutions )
      {
         float resRatio = (float)r.width / (float)r.height;
         float ratioDiff = Mathf.Abs( targetRatio - resRatio );
         log += string.Format( "res = {3}x{4}, targetRatio = {0}, resRatio = {1}, diff = {2}\n", targetRatio, resRatio, ratioDiff, r.width, r.height );

         // bestRatioDiff changes only when a candidate is kept. So with 800x600 kept (ratio
         // difference 0, sum difference 392), 1280x960 is examined but loses on its sum difference
         // of 448, and 1280x720 is skipped on ratio.
         if ( ratioDiff <= bestRatioDiff )
         {
            int comboDiff = Mathf.Abs( targetCombo - (r.width + r.height) );
            log += string.Format( "res = {3}x{4}, targetComboSize = {0}, resCombo = {1}, diff = {2}\n", targetCombo, r.width + r.height, comboDiff, r.width, r.height );

            if ( comboDiff < bestComboDiff )
            {
               bestRes = r;
               bestComboDiff = comboDiff;
               bestRatioDiff = ratioDiff;
               
            }
         }
      }


      log += "-------------------------------------------\n";
      log += string.Format( "Setting full-screen resolution to best match of {0}x{1}", bestRes.width, bestRes.height );

      // If no resolution was kept, bestRes still holds its default width and height.
      Screen.SetResolution( bestRes.width, bestRes.height, true );
   }


   #endregion
}
