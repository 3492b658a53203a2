using System;
using UnityEngine;
using Xunit;

namespace TelneRen.Tests
{
	/// <summary>Playing "Level 1-1" from TelneRenMain as the player does, on the
	/// level's units: Blaze 0@9 and Sigma 1@2 (human), the hibernating mech Omega 2@11, the grub 3@45
	/// and the bug leader 4@54 (AI), whose death wins the level.</summary>
	public class PlayTests : IDisposable
	{
		const int Blaze = 0, Sigma = 1, Omega = 2, Grub = 3, Leader = 4;
		readonly GameFixture game = new GameFixture();

		public void Dispose()
		{
			game.Dispose();
		}

		/// <summary>Turn 1: Blaze and Sigma walk up to the bugs with both their action points; the turn then
		/// passes to the AI, whose two bugs close in and hit Blaze (2 + 3).</summary>
		void PlayFirstTurn()
		{
			game.Click(27);
			game.Click(36);
			game.Click(19);
			game.Click(28);
		}

		[Fact]
		public void StartBuildsTheQuestFromTheLevelFilesAndReachesTheHumansFirstTurn()
		{
			game.Watch<ShowHUDEvent>();
			game.Watch<StartTurnEvent>();
			game.Start();

			Assert.Equal("Level 1-1", TelneRenMain.CurrentLevel.title);
			Assert.Equal(5, game.ServerQuest.unitData.units.Count);
			Assert.NotSame(game.ServerQuest, game.ClientQuest);
			Assert.Equal(new[] { "Squad", "Bugs" }, game.ClientQuest.playerData.players.ConvertAll(p => p.name));
			game.AssertUnit(Leader, 54, 8);
			Assert.True(game.Server(Omega).hibernate);
			// the human's turn: first unit selected with its action points, move targets shown, HUD asked for
			Assert.Equal(0, game.ActivePlayer.id);
			Assert.Equal(Blaze, game.ActiveUnit.id);
			Assert.Equal(2, game.Server(Blaze).actionPoints);
			Assert.Contains(27, game.ClientQuest.canMoveHexIDs);
			Assert.Equal(1, LevelStatistics.TurnsTaken);
			Assert.Equal(1, game.Count<StartTurnEvent>());
			Assert.Equal(1, game.Count<ShowHUDEvent>());
		}

		[Fact]
		public void ClickingHexesMovesTheSelectedUnitAndSelectsAnother()
		{
			game.Start();
			game.Click(27);
			game.AssertUnit(Blaze, 27, 10);
			Assert.Equal(1, game.Server(Blaze).actionPoints);
			Assert.Equal(1, game.Client(Blaze).actionPoints);
			// Sigma's hex is out of Blaze's reach, so the click selects Sigma, and the next click moves her
			game.Click(2);
			Assert.Equal(Sigma, game.ActiveUnit.id);
			game.Click(19);
			game.AssertUnit(Sigma, 19, 8);
			game.AssertUnit(Blaze, 27, 10);
		}

		[Fact]
		public void AttacksDamageAndKillAndTheKillEarnsXP()
		{
			game.Start();
			PlayFirstTurn();
			game.Click(37);
			Assert.Null(game.Server(Grub));
			Assert.Null(game.Client(Grub));
			Assert.Equal(1, LevelStatistics.XpFromEnemies); // BugSmA01
			game.Click(44);
			game.AssertUnit(Leader, 44, 4);
			Assert.Equal(0, game.Server(Blaze).actionPoints);
			// with Blaze spent, Sigma is selected; her range-2 attack reaches the leader from 28
			Assert.Equal(Sigma, game.ActiveUnit.id);
			game.Click(44);
			game.AssertUnit(Leader, 44, 2);
			game.AssertUnit(Sigma, 28, 8);
		}

		[Fact]
		public void SpendingEveryActionPointEndsTheTurnAndTheAIPlaysBackToTheHuman()
		{
			game.Watch<StartTurnEvent>();
			game.Start();
			Assert.IsType<IdleState>(game.AIState(Grub));
			game.Click(27);
			game.Click(36);
			game.Click(19);
			Assert.Equal(1, LevelStatistics.TurnsTaken);
			game.Click(28);

			// the AI turn ran on the server (pursuit, then attack) and the client replayed it
			Assert.IsType<AttackState>(game.AIState(Grub));
			Assert.IsType<AttackState>(game.AIState(Leader));
			game.AssertUnit(Grub, 37, 4);
			game.AssertUnit(Leader, 44, 8);
			game.AssertUnit(Blaze, 36, 5);
			Assert.Equal(2, LevelStatistics.TurnsTaken);
			Assert.Equal(2, game.Count<StartTurnEvent>());
			Assert.Equal(0, game.ActivePlayer.id);
			Assert.Equal(Blaze, game.ActiveUnit.id);
			Assert.Equal(2, game.Server(Blaze).actionPoints);
			Assert.Equal(new[] { 44, 37 }, game.ClientQuest.canAttackHexIDs);
		}

		[Fact]
		public void KillingTheLeaderWinsSavesProgressAndChainsTheNextLevel()
		{
			game.Watch<QuestSuccessEvent>();
			game.LoadAccount();
			game.Start();
			PlayFirstTurn();
			game.Click(37);
			game.Click(44);
			game.Click(44);
			game.Click(44);

			Assert.Equal(1, game.Count<QuestSuccessEvent>());
			Assert.Null(game.ServerQuest);
			Assert.True(TelneRenMain.currentLevelSuccess);
			// medal 0 from the hex 27 generator, 1 + 2 XP from the kills, 10 XP for the medal
			Assert.Equal(1, PlayerPrefs.GetInt("1.1.1", -10));
			Assert.Equal(13, TelneRenState.Instance.squad.xp);
			Assert.Equal(1, TelneRenState.Instance.squad.GetLevel(1, 1, GameMode.Story).rating);
			// the level end screen then moves on (LevelEndUI.Awake): Level 1-2, and after it the end of the chain
			TelneRenMain.NextLevel();
			Assert.Equal("Level 1-2", TelneRenMain.CurrentLevel.mapName);
			TelneRenMain.NextLevel();
			Assert.Null(TelneRenMain.CurrentLevel);
		}

		[Fact]
		public void LosingEveryUnitFailsTheQuestWithoutSavingProgress()
		{
			game.Watch<QuestSuccessEvent>();
			game.Watch<QuestFailedEvent>();
			game.LoadAccount();
			game.Start();
			PlayFirstTurn();
			// the squad stalls next to the bugs: Blaze falls in turn 2, Sigma in turn 4
			foreach (int hex in new[] { 35, 36, 20, 28, 20, 28 })
				game.Click(hex);
			Assert.Null(game.Client(Blaze));
			game.AssertUnit(Sigma, 28, 3);
			game.Click(20);
			game.Click(28);

			Assert.Equal(1, game.Count<QuestFailedEvent>());
			Assert.Equal(0, game.Count<QuestSuccessEvent>());
			Assert.Null(game.ServerQuest);
			Assert.False(TelneRenMain.currentLevelSuccess);
			Assert.Equal(-10, PlayerPrefs.GetInt("1.1.1", -10));
			// only the hibernating mech is left, which does not count as playable
			Assert.Equal(new[] { Omega }, game.ClientQuest.unitData.FindSortedUnitsByPlayerID(0).ConvertAll(u => u.id));
		}

		[Fact]
		public void MovesAreLimitedToReachableHexesAndCostByDistance()
		{
			game.Start();
			// a rock, a hex beyond move and bonus range, an enemy out of attack range: nothing happens
			foreach (int hex in new[] { 21, 63, 45 })
				game.Click(hex);
			game.AssertUnit(Blaze, 9, 10);
			game.AssertUnit(Grub, 45, 4);
			Assert.Equal(2, game.Server(Blaze).actionPoints);
			Assert.DoesNotContain(21, game.ClientQuest.canMoveHexIDs);
			Assert.DoesNotContain(21, game.ClientQuest.canExtraMoveHexIDs);
			// four steps is past Blaze's move range of 3: the bonus ring costs both action points
			Assert.Contains(36, game.ClientQuest.canExtraMoveHexIDs);
			game.Click(36);
			game.AssertUnit(Blaze, 36, 10);
			Assert.Equal(0, game.Server(Blaze).actionPoints);
			Assert.Equal(Sigma, game.ActiveUnit.id);
			// after a move in range Sigma has one point left: no bonus ring is offered
			game.Click(19);
			Assert.Equal(1, game.Server(Sigma).actionPoints);
			Assert.Empty(game.ClientQuest.canExtraMoveHexIDs);
		}
	}
}
