using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

namespace TelneRen.Tests
{
	/// <summary>The map and scenario editor: TelneRenMain in edit mode, the map's and
	/// scenario's undoable operations, TelneRenAsset's save/load round trips, and play-testing.</summary>
	public class EditorTests : IDisposable
	{
		readonly GameFixture game = new GameFixture();
		readonly TelneRenMain main;

		public EditorTests()
		{
			// the editor user's own art: blank placeholder prefabs, as the engine stand-in reads them
			Directory.CreateDirectory("Assets/Resources/Props");
			File.WriteAllText("Assets/Resources/Props/Rock.prefab", "");
			Directory.CreateDirectory("Assets/Resources/Units");
			File.WriteAllText("Assets/Resources/Units/Scout.prefab", "");
			// As the player's edit mode: the editor enables TelneRenMain without entering play mode.
			EngineHost.IsPlaying = false;
			main = TelneRenMain.Instance;
			main.gameObject.SendMessage("Awake");
			main.gameObject.SendMessage("OnEnable");
		}

		public void Dispose()
		{
			// in play mode, so what the play-test started gets its OnDestroy and drops its listeners
			EngineHost.IsPlaying = true;
			game.Dispose();
		}

		static string Json(object o) { return JsonMapper.ToJson(o); }

		Transform Edit { get { return GameObject.Find("TelneRenEdit").transform; } }

		int Children(string prefix)
		{
			return Edit.Cast<Transform>().Count(t => t.name.StartsWith(prefix));
		}

		[Fact]
		public void MapIsEditedWithUndoRedoSavedAndReloadedEqual()
		{
			main.CreateMap(1f, 0.25f, 6, 5);
			Map map = main.Map;
			map.name = "EdMap";
			HexData hd = map.hexData;
			Assert.Equal(30, Children("Mesh_"));

			// remove a hex; undo restores it, redo removes it again
			map.RemoveHex(new List<Hex> { hd.GetHex(0) });
			Assert.True(hd.GetHex(0).empty);
			Assert.Equal(29, Children("Mesh_"));
			map.Undo();
			Assert.False(hd.GetHex(0).empty);
			Assert.Equal(30, Children("Mesh_"));
			map.Redo();
			Assert.True(hd.GetHex(0).empty);
			map.AddHex(new List<Hex> { hd.GetHex(0) });
			Assert.False(hd.GetHex(0).empty);

			// a rise below one height step merges into the previous entry as a batch
			map.RiseOrFallHex(new List<Hex> { hd.GetHex(7) }, 0.5f);
			map.RiseOrFallHex(new List<Hex> { hd.GetHex(8) }, 0.1f);
			Assert.IsType<BatchOperation>(map.undoList.Last());
			map.Undo();
			Assert.Equal(0f, hd.GetHex(7).height);
			Assert.Equal(0f, hd.GetHex(8).height);
			map.Redo();
			Assert.Equal(0.5f, hd.GetHex(7).height);
			Assert.Equal(0.1f, hd.GetHex(8).height);

			map.PaintHexTopFaces(new List<Hex> { hd.GetHex(9) }, Hex.Pattern.P5);
			map.PaintHexSideFace(new HexFace(10, 2), Hex.Pattern.P7);
			map.PaintTraversable(new List<Hex> { hd.GetHex(11) }, false);
			map.SetHexLayer(new List<Hex> { hd.GetHex(12), hd.GetHex(13) }, 3);
			Assert.Equal(3, map.layerData.GetHexLayerID(13));
			map.Undo();
			Assert.Equal(-1, map.layerData.GetHexLayerID(13));
			map.Redo();
			Assert.Equal(3, map.layerData.GetHexLayerID(13));

			Prop prop = map.CreateProp(14, new Vector3(0.2f, 0f, 0.1f), Quaternion.identity, Vector3.one, "Props/Rock");
			map.Undo();
			Assert.Empty(map.propData);
			map.Redo();
			Assert.Single(map.propData);

			map.CreateLight(LightType.Point);
			map.CreateLight(LightType.Spot);
			MMLight spot = map.lightData.GetDefaultLighting().lights.Single(l => l.type == LightType.Spot);
			map.DestroyLight(spot.id);
			// the editor user drags the light in the scene; saving writes it back (PreSaveMapEvent)
			Transform lightObj = Edit.Cast<Transform>().Single(t => t.name.StartsWith("Light_"));
			lightObj.position = new Vector3(1f, 2f, 3f);

			TelneRenAsset.SaveMap(map);
			Map loaded = TelneRenAsset.LoadMap("EdMap");
			Assert.Equal(Json(map), Json(loaded));
			Assert.True(loaded.hexData.GetHex(11).traversable == false && loaded.hexData.GetHex(10).faces[2] == Hex.Pattern.P7);
			Assert.Equal(Hex.Pattern.P5, loaded.hexData.GetHex(9).faces[0]);
			Assert.Equal(0.5f, loaded.hexData.GetHex(7).height);
			Assert.Equal(3, loaded.layerData.GetHexLayerID(12));
			Assert.Equal(new Vector3(0.2f, 0f, 0.1f), loaded.propData.First().position);
			MMLight light = loaded.lightData.GetDefaultLighting().lights.Single();
			Assert.Equal(LightType.Point, light.type);
			Assert.Equal(new Vector3(1f, 2f, 3f), light.position);

			// the editor reopens it; leaving edit mode tears the renderers' objects down
			main.EditMap("EdMap");
			Assert.Equal(30, Children("Mesh_"));
			Assert.Equal(1, Children("Light_"));
			main.ChangeEditMode(TelneRenMain.EditMode.NoEdit);
			Assert.Equal(0, Edit.childCount);
			Assert.Null(main.map);
		}

		/// <summary>A scenario on a saved 6x5 map: two players, two units, a hex generator whose
		/// EnterHexCondition fires a DialogReaction, the dialog it names, and metadata.</summary>
		Scenario BuildScenario()
		{
			main.CreateMap(1f, 0.25f, 6, 5);
			main.Map.name = "EdMap";
			TelneRenAsset.SaveMap(main.Map);
			main.CreateScenario("EdMap");
			Scenario sc = main.Scenario;
			sc.name = "Skirmish";
			sc.CreatePlayer().type = Player.Type.Human;
			sc.CreatePlayer().type = Player.Type.AI;
			sc.CreateUnit(new Unit { hexID = 7, playerID = 0, resourcePath = "Units/Scout", health = 5, maxHealth = 5, actionPointsPerTurn = 2, moveRange = 3 });
			sc.CreateUnit(new Unit { hexID = 22, playerID = 1, resourcePath = "Units/Scout", health = 3, maxHealth = 3, actionPointsPerTurn = 2, moveRange = 2 });
			sc.CreateHexGenerator(12);
			HexGenerator gen = sc.generatorData.GetGeneratorByHexID(12);
			EnterHexCondition cond = EnterHexCondition.Create();
			cond.connections.Add("go");
			cond.unitFilter.Add("Scout");
			gen.AddCondition(cond);
			DialogReaction react = DialogReaction.Create();
			react.connections.Add("go");
			react.sequenceName = "intro";
			react.timeBeforeSequence = 1.5f;
			gen.AddReaction(react);
			// the dialog as the inspector edits it (its Unity-side lists)
			DialogLanguage en = sc.dialog.languages["en"];
			en.sequenceKeys.Add("intro");
			en.sequenceValues.Add(new DialogSequenceWrapper(new DialogSequence { new DialogNode { unitID = 0, name = "Ann", dialog = "Hello" } }));
			// the metadata as the inspector edits it: saved under its own names
			sc.metadata.mapName = "EdMap";
			sc.metadata.scenarioName = "Skirmish";
			sc.metadata.title = "Skirmish";
			sc.metadata.objectives.Add("Hold the hill");
			return sc;
		}

		[Fact]
		public void ScenarioIsEditedWithUndoRedoSavedAndReloadedWithItsTypesDialogAndMetadata()
		{
			Scenario sc = BuildScenario();
			Assert.Equal(2, Children("Unit_"));
			Assert.Equal(1, Children("HexGenerator"));

			// unit and generator operations: undo restores, redo re-applies
			sc.MoveUnit(0, 8);
			sc.Undo();
			Assert.Equal(7, sc.unitData.GetUnitByID(0).hexID);
			sc.Redo();
			Assert.Equal(8, sc.unitData.GetUnitByID(0).hexID);
			sc.DestroyUnit(1);
			Assert.Equal(1, Children("Unit_"));
			sc.Undo();
			Assert.Equal(22, sc.unitData.GetUnitByID(1).hexID);
			Assert.Equal(2, Children("Unit_"));
			sc.Redo();
			Assert.Null(sc.unitData.GetUnitByID(1));
			sc.Undo();
			Assert.Equal(2, Children("Unit_"));
			sc.DestroyGenerator(sc.generatorData.GetGeneratorByHexID(12).id);
			Assert.Null(sc.generatorData.GetGeneratorByHexID(12));
			sc.Undo();
			sc.Redo();
			Assert.Null(sc.generatorData.GetGeneratorByHexID(12));
			sc.Undo();
			Assert.IsType<DialogReaction>(sc.generatorData.GetGeneratorByHexID(12).reactions.Single());

			TelneRenAsset.SaveScenario(sc);
			Scenario loaded = TelneRenAsset.LoadScenario("EdMap", "Skirmish");
			Assert.Equal(new[] { Player.Type.Human, Player.Type.AI }, loaded.playerData.players.Select(p => p.type));
			Assert.Equal(new[] { 8, 22 }, loaded.unitData.units.Select(u => u.hexID));
			Assert.Equal(Json(sc.unitData), Json(loaded.unitData));
			HexGenerator gen = loaded.generatorData.GetGeneratorByHexID(12);
			EnterHexCondition cond = Assert.IsType<EnterHexCondition>(gen.conditions.Single());
			Assert.Equal(new[] { "go" }, cond.connections);
			Assert.Equal(new[] { "Scout" }, cond.unitFilter);
			DialogReaction react = Assert.IsType<DialogReaction>(gen.reactions.Single());
			Assert.Equal("intro", react.sequenceName);
			Assert.Equal(1.5f, react.timeBeforeSequence);
			Assert.Equal(new[] { "go" }, react.connections);
			Assert.Equal("Hello", loaded.dialog.languages["en"]["intro"].Single().dialog);
			Assert.Equal(new[] { "Hold the hill" }, loaded.metadata.objectives);
			// the metadata is found under the scenario's names, so the game can start it
			TelneRenMain.SetNextLevel("EdMap", "Skirmish");
			Assert.Equal("Skirmish", TelneRenMain.CurrentLevel.title);

			// reopened in the editor; changing mode tears the scenario's renderers down
			main.EditScenario("EdMap", "Skirmish");
			Assert.Equal(2, Children("Unit_"));
			main.EditMap("EdMap");
			Assert.Equal(0, Children("Unit_") + Children("HexGenerator"));
			Assert.Equal(30, Children("Mesh_"));
			Assert.Null(main.scenario);
		}

		[Fact]
		public void PlayTestStartsTheQuestFromTheScenarioInMemory()
		{
			Scenario sc = BuildScenario();
			TelneRenMain.gameMode = GameMode.Story;
			game.Watch<StartTestGameRequest>();
			// entering play mode: Unity enables the scene's TelneRenMain again, now playing
			EngineHost.IsPlaying = true;
			main.gameObject.SendMessage("Awake");
			main.gameObject.SendMessage("OnEnable");
			EngineHost.Frames(10);
			Assert.Equal(1, game.Count<StartTestGameRequest>());
			Assert.Equal("TestQuestName", game.ServerQuest.questName);
			foreach (Quest quest in new[] { game.ServerQuest, game.ClientQuest })
			{
				Assert.Equal(new[] { 7, 22 }, quest.unitData.units.Select(u => u.hexID));
				Assert.Equal(12, quest.generatorData.hexGenerators.Single().hexID);
			}
			// the human's first turn has begun
			Assert.Equal(Player.Type.Human, game.ActivePlayer.type);
		}
	}
}
