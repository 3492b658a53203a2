using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace TelneRen.Tests
{
	/// <summary>Scripted play on "Level 1-1" from TelneRenMain as the player does: Sigma's long
	/// shot, the switch on hex 25, the mech Omega, the hex 27 generator with its "intro" dialog, a boss encounter and
	/// adventure mode. "Level 1-1"/"Scripted" is the story level plus, through the game's own Scenario calls and
	/// TelneRenAsset.SaveScenario: a generator on hex 36 whose FinishDialogueCondition("intro") wins medal 2, one on
	/// hex 7 whose TurnStartCondition (every turn, twice) rewards 5 XP, and a Frenzy encounter on the bug leader that
	/// the switch starts.</summary>
	public class ScriptedPlayTests : IDisposable
	{
		const int Blaze = 0, Sigma = 1, Omega = 2, Grub = 3, Leader = 4;
		readonly GameFixture game = new GameFixture();

		public void Dispose()
		{
			game.Dispose();
		}

		static T Cond<T>(Generator to, T condition, string conn) where T : GeneratorCondition
		{
			condition.connections.Add(conn);
			to.AddCondition(condition);
			return condition;
		}

		static T Add<T>(Generator to, T reaction, string conn) where T : GeneratorReaction
		{
			reaction.connections.Add(conn);
			to.AddReaction(reaction);
			return reaction;
		}

		static void SaveScriptedLevel()
		{
			Scenario scn = TelneRenAsset.LoadScenario("Level 1-1", "Story Mode");
			scn.name = scn.metadata.scenarioName = "Scripted";
			HexGenerator introDoneGenerator = scn.CreateHexGenerator(36);
			Cond(introDoneGenerator, FinishDialogueCondition.Create(), "introDone").sequenceName = "intro";
			Add(introDoneGenerator, MedalReaction.Create(), "introDone").medalID = 2;

			HexGenerator turns = scn.CreateHexGenerator(7);
			TurnStartCondition every = Cond(turns, TurnStartCondition.Create(), "turn");
			every.interval = 1;
			every.times = 2;
			RewardXPReaction reward = Add(turns, RewardXPReaction.Create(), "turn");
			reward.xp = 5;
			reward.autoReset = true;

			FrenzyEncounter boss = (FrenzyEncounter)Encounter.Create("frenzy", Encounter.Type.Frenzy);
			boss.frenziedHexID = 54;
			scn.encounterData.AddEncounter(boss);
			Add(scn.generatorData.GetGeneratorByHexID(25), EncounterReaction.Create(), "switch").encounterName = "frenzy";
			TelneRenAsset.SaveScenario(scn);
		}

		/// <summary>The HUD's End Turn button (HUD.OnEndTurnButtonClick; the HUD prefab is missing).</summary>
		void EndTurn()
		{
			EventManager.Instance.SendEvent(new FinishTurnRequest(0, game.ClientQuest.id, game.ActivePlayer.id));
			EngineHost.Frames(60);
		}

		/// <summary>The HUD prefab's dialog panel: a page with the speaker, the text and a Next button that NGUI
		/// sends to HUDDialogPanel.OnNextButtonClick.</summary>
		static HUDDialogPanel MakeDialogPanel()
		{
			GameObject root = new GameObject("DialogPanel");
			GameObject page = new GameObject("Page");
			page.transform.parent = root.transform;
			HUDDialogPanel panel = root.AddComponent<HUDDialogPanel>();
			panel.nameLabel = new GameObject("Name").AddComponent<UILabel>();
			panel.dialogLabel = new GameObject("Text").AddComponent<UILabel>();
			UIButtonMessage next = new GameObject("Next").AddComponent<UIButtonMessage>();
			next.target = root;
			next.functionName = "OnNextButtonClick";
			foreach (Component c in new Component[] { panel.nameLabel, panel.dialogLabel, next })
				c.transform.parent = page.transform;
			return panel;
		}

		static Unit Stats(string prefab, int health)
		{
			Unit u = new Unit();
			u.resourcePath = "Characters/TelneRen/" + prefab;
			u.actionPointsPerTurn = 2;
			u.health = u.maxHealth = health;
			u.damage = 3;
			u.attackRange = 1;
			u.moveRange = 3;
			u.moveBonus = 2;
			u.visibleRange = 6;
			u.pathingQuality = 10;
			return u;
		}

		/// <summary>What the "Cache" scene gives TelneRenCache (TelneRenCache.Init; the scene is not in the tree):
		/// unit prefabs with their UnitDefault stats, which AssetUnit.properties reads.</summary>
		static void LoadUnitPrefabs(params Unit[] units)
		{
			List<string> paths = new List<string>();
			List<UnityEngine.Object> prefabs = new List<UnityEngine.Object>();
			foreach (Unit u in units)
			{
				GameObject prefab = new GameObject(u.PrefabName);
				prefab.SetActive(false);
				prefab.AddComponent<UnitDefault>().unit = u;
				paths.Add(u.resourcePath);
				prefabs.Add(prefab);
			}
			LoadCache(paths, prefabs);
		}

		static void LoadCache(List<string> paths, List<UnityEngine.Object> prefabs)
		{
			TelneRenCache cache = new GameObject("TelneRenCache").AddComponent<TelneRenCache>();
			typeof(TelneRenCache).GetField("paths", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cache, paths);
			typeof(TelneRenCache).GetField("cache", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(cache, prefabs);
		}

		static void StartAdventure(GameFixture game, params string[] loadOut)
		{
			AssetUnits all = TelneRenAsset.GetUnits();
			TelneRenMain.adventureModeUnits = new List<AssetUnit>(Array.ConvertAll(loadOut, all.GetUnit));
			game.Start(mode: GameMode.Adventure);
		}

		[Fact]
		public void ASpecialAbilityFromThePortraitSpendsAChargeAndHitsItsTarget()
		{
			game.Start();
			game.Click(2);
			game.Click(19);
			// the portrait's first ability button (HUDPortrait.OnClickSpecialAbility1) arms Sigma's long shot
			EventManager.Instance.SendEvent(new ClickSpecialAbilityEvent(Sigma, 0, true));
			EngineHost.Frames(5);
			Assert.Equal(new[] { 45 }, game.ClientQuest.canAttackHexIDs);
			Assert.Empty(game.ClientQuest.canMoveHexIDs);
			game.Click(45);

			// 5 damage kills the 4 hp grub out of Sigma's normal range of 2
			Assert.Null(game.Server(Grub));
			Assert.Null(game.Client(Grub));
			Assert.Equal(1, LevelStatistics.XpFromEnemies);
			Assert.Equal(1, game.Server(Sigma).GetSpecialAbility(0).charges);
			Assert.Equal(1, game.Client(Sigma).GetSpecialAbility(0).charges);
			Assert.Equal(0, game.Server(Sigma).actionPoints);
			Assert.Equal(Blaze, game.ActiveUnit.id);
		}

		[Fact]
		public void TheSwitchIsUsedFromTheHexBesideItAndFiresItsReaction()
		{
			game.Start();
			Assert.Contains(25, game.ClientQuest.canTriggerHexIDs);
			Assert.DoesNotContain(25, game.ClientQuest.canMoveHexIDs);
			game.Click(25);

			game.AssertUnit(Blaze, 17, 10);
			Assert.Equal(1, game.Server(Blaze).actionPoints);
			Assert.Equal(1 << 1, game.ServerQuest.Medals);
			Assert.True(LevelStatistics.HasMedal(1));
			// used once (no auto reset): the switch hex is plain ground now
			Assert.False(game.ClientQuest.generatorData.GetGeneratorByHexID(25).Interactive);
			Assert.Contains(25, game.ClientQuest.canMoveHexIDs);
		}

		[Fact]
		public void AUnitClimbsIntoTheMechAndOutAgain()
		{
			game.Start();
			game.Click(11);
			foreach (Quest q in new[] { game.ServerQuest, game.ClientQuest })
			{
				Unit blaze = q.unitData.GetUnitByID(Blaze);
				Assert.True(blaze.hibernate);
				Assert.Equal(-1, blaze.hexID);
				Assert.Same(q.unitData.GetUnitByID(Omega), q.unitData.GetMechByUnitID(Blaze));
				Assert.False(q.unitData.GetUnitByID(Omega).hibernate);
			}
			// Blaze stepped next to the mech (1 point), which carries on with what is left
			Assert.Equal(Omega, game.ActiveUnit.id);
			Assert.Equal(1, game.Server(Omega).actionPoints);

			// the portrait's exit button (HUDPortrait -> ClickMechExitFromGUI)
			EventManager.Instance.SendEvent(new ClickMechExitFromGUI(Blaze));
			EngineHost.Frames(30);
			foreach (Quest q in new[] { game.ServerQuest, game.ClientQuest })
			{
				Assert.False(q.unitData.IsUnitInMech(Blaze));
				Assert.True(q.unitData.GetUnitByID(Omega).hibernate);
				Assert.Equal(1, q.hexData.GetDistance(q.unitData.GetUnitByID(Blaze).hexID, 11));
			}
			game.AssertUnit(Omega, 11, 15);
			Assert.Equal(Blaze, game.ActiveUnit.id);
			Assert.Equal(1, game.Server(Blaze).actionPoints);
		}

		[Fact]
		public void SteppingOnTheGeneratorHexFiresItsReactionsOnce()
		{
			game.Watch<DialogEvent>();
			game.Start();
			game.Click(27);
			Assert.Equal(1, game.ServerQuest.Medals);
			Assert.True(LevelStatistics.HasMedal(0));
			Assert.Equal("intro", ((DialogEvent)game.Seen[0]).sequenceName);
			// Blaze steps off and Sigma on: the enter condition has no auto reset, so nothing fires again
			game.Click(19);
			game.Click(27);
			game.AssertUnit(Sigma, 27, 8);
			Assert.Equal(1, game.Count<DialogEvent>());
		}

		[Fact]
		public void TheDialogShowsPageByPageAndItsEndReachesTheServer()
		{
			SaveScriptedLevel();
			game.Watch<FinishDialogueRequest>();
			HUDDialogPanel panel = MakeDialogPanel();
			GameObject page = panel.transform.GetChild(0).gameObject;
			game.Start("Level 1-1", "Scripted");
			Assert.False(page.activeSelf);
			game.Click(27);

			Assert.True(page.activeSelf);
			Assert.Equal("Blaze", panel.nameLabel.text);
			Assert.Equal("Bugs ahead. Take out the big one.", panel.dialogLabel.text);
			// the engine waits for the dialog: Blaze's move is not finished on the client yet
			Assert.True(TelneRenGame.IsBlocked);
			Assert.Equal(2, game.Client(Blaze).actionPoints);
			game.Click(2);
			Assert.Equal(Blaze, game.ActiveUnit.id);

			UICamera.Notify(GameObject.Find("DialogPanel/Page/Next"), "OnClick", null);
			EngineHost.Frames(5);
			Assert.Equal("Sigma", panel.nameLabel.text);
			Assert.Equal("I have it in my sights.", panel.dialogLabel.text);
			Assert.Equal(0, game.Count<FinishDialogueRequest>());
			UICamera.Notify(GameObject.Find("DialogPanel/Page/Next"), "OnClick", null);
			EngineHost.Frames(5);

			Assert.False(page.activeSelf);
			Assert.False(TelneRenGame.IsBlocked);
			Assert.Equal("intro", ((FinishDialogueRequest)game.Seen[0]).sequenceName);
			// the server's FinishDialogueCondition("intro") wins medal 2, beside medal 0 of the hex
			Assert.Equal(1 | 1 << 2, game.ServerQuest.Medals);
			Assert.Equal(1, game.Client(Blaze).actionPoints);
		}

		[Fact]
		public void TheSwitchStartsTheBossEncounterWhichPlaysTheLeaderEachTurn()
		{
			SaveScriptedLevel();
			game.Watch<SendMessageResponse>();
			game.Watch<UnitAttackResponse>();
			game.Start("Level 1-1", "Scripted");
			game.Click(25);
			EngineHost.Frames(5);
			Assert.False(game.Server(Leader).fsmEnabled);

			// turn 1: the frenzied leader closes in on Blaze (17) with two moves of 2
			EndTurn();
			game.AssertUnit(Leader, 27, 8);
			// turn 2: Sigma steps up beside it; it charges instead of moving or striking
			game.Click(19);
			EndTurn();
			Assert.Equal("StartCharging", ((SendMessageResponse)game.Seen[0]).msgName);
			// turn 3: the charged blast hits the nearest human, Sigma (3 damage)
			game.Seen.Clear();
			EndTurn();
			Assert.Equal("StopCharging", ((SendMessageResponse)game.Seen[0]).msgName);
			UnitAttackResponse blast = (UnitAttackResponse)game.Seen[1];
			Assert.Equal("BlastAttack", blast.attackName);
			Assert.Equal(Leader, blast.unitID);
			game.AssertUnit(Sigma, 19, 5);
			game.AssertUnit(Leader, 27, 8);
		}

		[Fact]
		public void AdventureModeReplacesTheSquadWithTheLoadOut()
		{
			Unit petra = Stats("mm_unit_MedicA01", 6);
			petra.SpecialAbilities = new List<SpecialAbility> { new SpecialAbility { type = SpecialAbility.Type.Heal, range = 2, damage = 50 } };
			LoadUnitPrefabs(petra, Stats("mm_unit_CommanderA01", 12));
			StartAdventure(game, "Petra", "Turner");

			// no unit is marked story-mode-only: the first human units give up their hexes (the mech stays)
			foreach (Quest q in new[] { game.ServerQuest, game.ClientQuest })
			{
				List<Unit> squad = q.unitData.FindSortedUnitsByPlayerID(0);
				Assert.Equal(new[] { "Omega", "Petra", "Turner" }, squad.ConvertAll(u => u.displayName));
				Assert.Equal(new[] { 11, 9, 2 }, squad.ConvertAll(u => u.hexID));
				Assert.Equal(new[] { 15, 6, 12 }, squad.ConvertAll(u => u.health));
				Assert.Equal(SpecialAbility.Type.Heal, squad[1].GetSpecialAbility(0).type);
				Assert.Equal(2, q.unitData.FindSortedUnitsByPlayerID(1).Count);
			}
			Assert.Equal(GameMode.Adventure, game.ClientQuest.gameMode);
			Assert.Equal(GameMode.Adventure, LevelStatistics.Mode);
			Assert.Empty(game.ClientQuest.dialog);
			Assert.Equal("Petra", game.ActiveUnit.displayName);
			Assert.Equal(2, game.Server(game.ActiveUnit.id).actionPoints);
			// the load-out's templates stay as they were
			Assert.Equal(-1, petra.id);
			Assert.Equal(-1, petra.hexID);
		}

		[Fact]
		public void AMechInTheLoadOutTakesTheLevelsMechSlot()
		{
			Unit mech = Stats("mm_unit_MechA01", 20);
			mech.isAMech = true;
			mech.mechanical = true;
			LoadUnitPrefabs(mech, Stats("mm_unit_CommanderA01", 12));
			StartAdventure(game, "Omega", "Turner");

			foreach (Quest q in new[] { game.ServerQuest, game.ClientQuest })
			{
				List<Unit> squad = q.unitData.FindSortedUnitsByPlayerID(0);
				Assert.Equal(new[] { "Sigma", "Omega", "Turner" }, squad.ConvertAll(u => u.displayName));
				Assert.Equal(new[] { 2, 11, 9 }, squad.ConvertAll(u => u.hexID));
				Assert.Equal(new[] { false, true, false }, squad.ConvertAll(u => u.hibernate));
				Assert.Equal(20, squad[1].health);
			}
		}

		[Fact]
		public void ClimbingIntoTheMechFromTheHexBesideItCostsNothing()
		{
			game.Start();
			game.Click(10);
			Assert.Equal(1, game.Server(Blaze).actionPoints);
			game.Click(11);
			Assert.True(game.Server(Blaze).hibernate);
			Assert.Equal(1, game.Server(Omega).actionPoints);
			Assert.Equal(Omega, game.ActiveUnit.id);
		}

		[Fact]
		public void AMoveStoppedByAStealthedEnemyEndsOnTheHexBeforeItOnServerAndClient()
		{
			Scenario scn = TelneRenAsset.LoadScenario("Level 1-1", "Story Mode");
			scn.name = scn.metadata.scenarioName = "Ambush";
			// the grub lies stealthed on Blaze's way to 27 (9, 17, 26, 27), which pathing lets him cross
			scn.unitData.MoveUnit(Grub, 26);
			scn.unitData.GetUnitByID(Grub).SpecialAbilities = new List<SpecialAbility> { new SpecialAbility { type = SpecialAbility.Type.Stealth, active = true } };
			TelneRenAsset.SaveScenario(scn);
			game.Start("Level 1-1", "Ambush");
			game.Click(27);
			game.AssertUnit(Blaze, 17, 10);
			Assert.Same(game.Server(Blaze), game.ServerQuest.unitData.FindUnitByHexID(17));
			Assert.Equal(1, game.Server(Blaze).actionPoints);
		}

		[Fact]
		public void ABonusMoveEndingOnATriggerHexCostsBothPoints()
		{
			SaveScriptedLevel();
			game.Start("Level 1-1", "Scripted");
			// hex 36 (generator) is four steps away, past Blaze's move range of 3
			Assert.Contains(36, game.ClientQuest.canExtraMoveHexIDs);
			game.Click(36);
			game.AssertUnit(Blaze, 36, 10);
			Assert.Equal(0, game.Server(Blaze).actionPoints);
			Assert.Equal(Sigma, game.ActiveUnit.id);
		}

		[Fact]
		public void ATurnStartConditionFiresOnEveryIntervalUntilItsTimesAreUsed()
		{
			SaveScriptedLevel();
			game.Start("Level 1-1", "Scripted");
			Assert.Equal(5, LevelStatistics.XpFromEnemies);
			EndTurn();
			Assert.Equal(10, LevelStatistics.XpFromEnemies);
			EndTurn();
			EndTurn();
			Assert.Equal(10, LevelStatistics.XpFromEnemies);
		}

		[Fact]
		public void ACloudReportedAtStrengthZeroOnAClearHexIsNotDrawn()
		{
			// the poison cloud prefabs, as the "Cache" scene gives them (strength 1 loads suffix 3)
			List<string> paths = new List<string>();
			List<UnityEngine.Object> prefabs = new List<UnityEngine.Object>();
			for (int suffix = 1; suffix <= 3; ++suffix)
			{
				paths.Add("Particles/Enemy/BossMiniA/Particle_GasCloud0" + suffix);
				prefabs.Add(new GameObject("GasCloud").AddComponent<ParticleSystem>());
			}
			LoadCache(paths, prefabs);
			game.Start();
			// a cloud reaction re-sends a hex whose cloud has faded to 0 beside a fresh one
			EventManager.Instance.SendEvent(new CloudResponse(0, game.ClientQuest.id, CloudType.Poison, new Dictionary<int, int> { { 20, 1 }, { 21, 0 } }));
			EngineHost.Frames(10);
			List<string> clouds = new List<string>();
			foreach (ParticleSystem p in UnityEngine.Object.FindObjectsOfType(typeof(ParticleSystem)))
				if (p.name.StartsWith("PoisonCloud"))
					clouds.Add(p.name);
			Assert.Equal(new[] { "PoisonCloud_4_2" }, clouds);
		}

		/// <summary>The portrait's first ability button, then a click on the target.</summary>
		void LongShot(int hexID)
		{
			EventManager.Instance.SendEvent(new ClickSpecialAbilityEvent(Sigma, 0, true));
			EngineHost.Frames(5);
			game.Click(hexID);
		}

		[Fact]
		public void ASpentAbilityCanNoLongerBeArmedAndTheServerRefusesIt()
		{
			game.Start();
			game.Click(2);
			game.Click(19);
			LongShot(45);
			EndTurn();
			// turn 2: Blaze is up first; Sigma is picked on the map and shoots the leader, which came up
			game.Click(19);
			int leaderHex = game.Server(Leader).hexID;
			LongShot(leaderHex);
			game.AssertUnit(Leader, leaderHex, 3);
			Assert.Equal(0, game.Server(Sigma).GetSpecialAbility(0).charges);
			Assert.Equal(0, game.Client(Sigma).GetSpecialAbility(0).charges);
			Assert.Equal(1, game.Server(Sigma).actionPoints);

			// no charge left: the button arms nothing and the click is Sigma's plain attack (2)
			LongShot(leaderHex);
			game.AssertUnit(Leader, leaderHex, 1);
			EventManager.Instance.SendEvent(new SpecialAbilityRequest(0, game.ClientQuest.id, Sigma, Leader, 0));
			EngineHost.Frames(5);
			Assert.Equal(1, game.Server(Leader).health);
			Assert.Equal(0, game.Server(Sigma).GetSpecialAbility(0).charges);
		}
	}
}
