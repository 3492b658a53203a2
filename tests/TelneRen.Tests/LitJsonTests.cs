using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using TelneRen.Backend.VO;
using UnityEngine;
using Xunit;

/// <summary>The LitJson stand-in through the game's own value objects and its map and scenario save/load.</summary>
public class LitJsonTests
{
	[Fact]
	public void BackendValueObjectsUseServerFieldNames()
	{
		var squad = JsonMapper.ToObject<Squad>("{\"xp\":40,\"user_id\":7,\"id\":\"s1\",\"squad_name\":\"Red\",\"squad_name_safe\":\"red\",\"energy\":3,"
			+ "\"units\":[{\"unit_id\":2,\"user_id\":7}],\"chapters\":[{\"chapter_id\":1,\"levels\":[{\"level_id\":3,\"rating\":5,\"play_mode\":2}]}],\"unknown\":{\"a\":[1]}}");
		Assert.Equal((40, 7, "s1", "Red", "red", 3), (squad.xp, squad.userID, squad.id, squad.squadName, squad.safeSquadName, squad.energy));
		Assert.True(squad.HasUnit(2));
		Assert.Equal(5, squad.GetLevel(1, 3, GameMode.Adventure).rating);
		string json = JsonMapper.ToJson(squad);
		Assert.Contains("\"squad_name_safe\":\"red\"", json);
		Assert.DoesNotContain("safeSquadName", json);
		Assert.Equal(json, JsonMapper.ToJson(JsonMapper.ToObject<Squad>(json)));

		var account = JsonMapper.ToObject<Account>("{\"id\":9,\"promo_id\":4,\"test_group\":2,\"promoId\":99,\"badges\":[{\"badge_id\":1,\"user_id\":9}]}");
		Assert.Equal((9, 4, 2, 1), (account.id, account.promoId, account.testGroup, account.badges.Count));
	}

	[Fact]
	public void IgnoreOnSerializingOnlyReadsButNeverWrites()
	{
		// an old file's animationName is read, but never written back
		var reaction = JsonMapper.ToObject<PlayAnimationReaction>("{\"animationName\":\"Wave\",\"waitFinish\":true,\"animations\":[\"Idle\"]}");
		var field = typeof(PlayAnimationReaction).GetField("animationName", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.Equal("Wave", field.GetValue(reaction));
		Assert.True(reaction.waitFinish);
		Assert.Equal(new[] { "Idle" }, reaction.animations);
		Assert.DoesNotContain("animationName", JsonMapper.ToJson(reaction));
	}

	[Fact]
	public void MalformedJsonGivesJsonException()
	{
		Assert.Throws<JsonException>(() => JsonMapper.ToObject<Account>("{\"id\":1,"));
		Assert.Throws<JsonException>(() => JsonMapper.ToObject<Account>("{\"id\":\"one\"}"));
	}

	static string Hinted(object o)
	{
		var sw = new StringWriter();
		JsonMapper.ToJson(o, new JsonWriter(sw) { TypeHinting = true, UseAssemblyQualifiedName = false });
		return sw.ToString();
	}

	[Fact]
	public void MapAndScenarioRoundTripThroughSaveAndLoad()
	{
		EngineHost.Reset();
		string old = Directory.GetCurrentDirectory();
		string dir = Path.Combine(Path.GetTempPath(), "litjson-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Maps/Test"));
		Directory.SetCurrentDirectory(dir);
		try
		{
			var map = new Map(1.5f, 0.1f, 4, 3) { name = "Test" };
			map.propData.AddProp(new Prop { hexID = 5, resourcePath = "Props/Rock", position = new Vector3(0.1f, 2.5f, -1f / 3f) });
			TelneRenAsset.SaveMap(map);
			var mapBack = TelneRenAsset.LoadMap("Test");
			// floats are written exactly (a shortened -1/3 would read back as another float)
			Assert.Equal(new Vector3(0.1f, 2.5f, -1f / 3f), mapBack.propData.First().position);

			var scenario = new Scenario { name = "S1" };
			scenario.LoadMap(mapBack);
			scenario.metadata.mapName = "Test";
			scenario.metadata.scenarioName = "S1";
			scenario.metadata.title = "First";
			var human = scenario.CreatePlayer();
			human.name = "Hero";
			human.type = Player.Type.Human;
			scenario.unitData.AddUnit(new Unit { hexID = 5, playerID = human.id, resourcePath = "Units/Grunt", position = new Vector3(1f, 0.3f, 2f) });
			var gen = new HexGenerator { hexID = 6 };
			var enter = EnterHexCondition.Create();
			enter.connections.Add("go");
			var turn = TurnStartCondition.Create();
			turn.interval = 2;
			turn.times = 3;
			gen.AddCondition(enter);
			gen.AddCondition(turn);
			var shake = ScreenShakeReaction.Create();
			shake.amount = new Vector3(0.1f, 0.25f, 3f);
			shake.duration = 1.2f;
			var spawn = SpawnUnitReaction.Create();
			spawn.unitGenerator = new UnitGenerator { unitID = 4 };
			spawn.totalSpawns = 2;
			var cam = CameraTargetReaction.Create();
			cam.type = CameraTargetReaction.Type.Resume;
			cam.connections.Add("go");
			foreach (GeneratorReaction r in new GeneratorReaction[] { shake, spawn, cam }) gen.AddReaction(r);
			scenario.generatorData.AddGenerator(gen);
			var frenzy = (FrenzyEncounter)Encounter.Create("boss", Encounter.Type.Frenzy);
			frenzy.frenziedHexID = 7;
			scenario.encounterData.AddEncounter(frenzy);
			TelneRenAsset.SaveScenario(scenario);

			var back = TelneRenAsset.LoadScenario("Test", "S1");
			var g = back.generatorData.hexGenerators.Single();
			Assert.Equal(new[] { typeof(EnterHexCondition), typeof(TurnStartCondition) }, g.conditions.Select(c => c.GetType()));
			Assert.Equal(new[] { typeof(ScreenShakeReaction), typeof(SpawnUnitReaction), typeof(CameraTargetReaction) }, g.reactions.Select(r => r.GetType()));
			Assert.Equal((6, gen.id), (g.hexID, g.id));
			Assert.Equal("go", g.conditions[0].connections.Single());
			Assert.Equal((2, 3), (((TurnStartCondition)g.conditions[1]).interval, ((TurnStartCondition)g.conditions[1]).times));
			Assert.Equal(new Vector3(0.1f, 0.25f, 3f), ((ScreenShakeReaction)g.reactions[0]).amount);
			Assert.Equal(4, ((SpawnUnitReaction)g.reactions[1]).unitGenerator.unitID);
			Assert.Equal(CameraTargetReaction.Type.Resume, ((CameraTargetReaction)g.reactions[2]).type);
			Assert.Equal(7, Assert.IsType<FrenzyEncounter>(back.encounterData.GetEncounter("boss")).frenziedHexID);
			Assert.Equal(("Hero", Player.Type.Human), (back.playerData.players.Single().name, back.playerData.players.Single().type));
			Assert.Equal(new Vector3(1f, 0.3f, 2f), back.unitData.units.Single().position);
			Assert.Equal("First", back.metadata.title);
			Assert.Equal(Hinted(scenario), Hinted(back));
		}
		finally
		{
			Directory.SetCurrentDirectory(old);
			Directory.Delete(dir, true);
		}
	}
}
