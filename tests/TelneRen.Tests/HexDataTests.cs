/*
 * Tests for the hex grid and the data built on it: HexData neighbours, distances, hexagon ranges,
 * line of sight, world-point lookup and resizing, UnitData footprints, LayerData resizing and
 * freezing, the AlmostEqual float extension and the static LevelStatistics. Expected geometry
 * comes from the Corners table through EdgeMiddle, since a neighbour's centre sits at twice the
 * midpoint of the shared wall. Each test builds its own grid; LevelStatistics is static, so its
 * test resets it before and after.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace TelneRen.Tests
{
	/// <summary>The map's hex grid, the units' footprints on it, layers, the level statistics the end
	/// screens read and the float comparison that hex heights and distances go through.</summary>
	public class HexDataTests
	{
		// Top corners as HexMeshBuilder lays them out for hexScale 1; wall i runs from corner i to i+1.
		static readonly Vector2[] Corners =
		{
			new Vector2(-1f, 0f), new Vector2(-0.5f, 0.8660254f), new Vector2(0.5f, 0.8660254f),
			new Vector2(1f, 0f), new Vector2(0.5f, -0.8660254f), new Vector2(-0.5f, -0.8660254f)
		};

		/// <summary>
		/// Midpoint of wall dir, which runs from corner dir to corner dir + 1, wrapping at 6; for
		/// dir 5 it averages corners 5 and 0, giving (-0.75, -0.433).
		/// </summary>
		static Vector2 EdgeMiddle(int dir)
		{
			return (Corners[dir] + Corners[(dir + 1) % 6]) * 0.5f;
		}

		/// <summary>
		/// A missing neighbour is written as -1: id 0 of a 4x3 grid has only 4 and 1, while ids 5
		/// and 6 have all six.
		/// </summary>
		[Theory]
		[InlineData(4, 3, 0, new[] { -1, 4, 1, -1, -1, -1 })]
		[InlineData(4, 3, 5, new[] { 8, 9, 10, 6, 1, 4 })]
		[InlineData(4, 3, 6, new[] { 5, 10, 7, 3, 2, 1 })]
		public void NeighboursFollowTheWallNumberingAndStopAtTheEdges(int width, int height, int id, int[] expected)
		{
			HexData data = new HexData(1f, 1f, width, height);
			Hex hex = data.GetHex(id);
			// GetNeighbour may return null past the edge; ?. and ?? turn that into -1 so the
			// arrays compare directly.
			int[] actual = Enumerable.Range(0, 6).Select(dir => data.GetNeighbour(hex, dir)?.id ?? -1).ToArray();
			Assert.Equal(expected, actual);
			Assert.Equal(expected.Count(n => n >= 0), data.GetNeighbours(id).Count);
		}

		[Fact]
		public void NeighbourIsAcrossWallIAndSeesUsBackThroughWallIPlus3()
		{
			HexData data = new HexData(1f, 1f, 5, 4);
			foreach (Hex hex in data)
			{
				for (int dir = 0; dir < 6; ++dir)
				{
					Hex n = data.GetNeighbour(hex, dir);
					if (n == null)
						continue;
					// Walls pair up across the shared edge: wall 0 with 3, 1 with 4, 2 with 5.
					Assert.Same(hex, data.GetNeighbour(n, (dir + 3) % 6));
					Assert.Equal(1, data.GetDistance(hex, n));
					// the neighbour's centre is the mirror of ours in wall dir
					Vector2 offset = data.GetHexLocation(n.id) - data.GetHexLocation(hex.id);
					// The 1e-4 margin absorbs the rounding of sqrt(3)/2 in Corners; the message
					// names the failing hex and wall.
					Assert.True((offset - EdgeMiddle(dir) * 2f).magnitude < 1e-4f, hex.id + " dir " + dir);
				}
			}
		}

		[Fact]
		public void DistanceCountsHexSteps()
		{
			Assert.Equal(4, new HexData(1f, 1f, 4, 3).GetDistance(0, 11));
		}

		/// <summary>
		/// Range 2 around an inner hex is the full 1 + 6 + 12 = 19 hexes; range 1 around corner hex
		/// 0 keeps only 3, the rest lying off the map.
		/// </summary>
		[Theory]
		[InlineData(12, 2, 19)]
		[InlineData(0, 1, 3)]
		public void HexagonHoldsEveryHexWithinRangeCentreFirst(int centre, int range, int count)
		{
			HexData data = new HexData(1f, 1f, 5, 5);
			List<Hex> hexes = data.GetHexesInHexagon(centre, range);
			Assert.Equal(centre, hexes[0].id);
			Assert.Equal(count, hexes.Count);
			Assert.Equal(data.Where(h => data.GetDistance(centre, h.id) <= range).Select(h => h.id).OrderBy(i => i),
				hexes.Select(h => h.id).OrderBy(i => i));
			// An invalid centre gives an empty list rather than throwing.
			Assert.Empty(data.GetHexesInHexagon(-1, range));
		}

		/// <summary>
		/// Cases: a clear flat column sees through, a non-los middle hex blocks, and a middle hex
		/// raised to 1 blocks the sight line between two level ends.
		/// </summary>
		[Theory]
		[InlineData(true, 0f, 0f, true)]
		[InlineData(false, 0f, 0f, false)]
		[InlineData(true, 1f, 0f, false)]
		public void SightIsBlockedByANonLosHexOrOneAboveTheSightLine(bool los, float blockerHeight, float endHeight, bool expected)
		{
			// a column: ids 0, 3, 6, 9, 12 lie on one straight line
			HexData data = new HexData(1f, 1f, 3, 5);
			data.GetHex(6).los = los;
			data.GetHex(6).height = blockerHeight;
			data.GetHex(0).height = data.GetHex(12).height = endHeight;
			List<Hex> between;
			Assert.Equal(expected, data.CheckLineOfSight(0, 12, out between));
			Assert.Equal(expected, data.CheckLineOfSight(12, 0));
			// between holds only the hexes strictly between the ends, in order from hex 0.
			Assert.Equal(new[] { 3, 6, 9 }, between.Select(h => h.id));
		}

		/// <summary>
		/// footprintSize 1 makes a unit cover the hexagon of range 1 around its hexID, as the loop
		/// at the end checks.
		/// </summary>
		[Fact]
		public void AMoveWhoseFootprintMeetsAnotherUnitFailsAndKeepsTheUnitWhereItWas()
		{
			UnitData units = new UnitData { hexData = new HexData(1f, 1f, 8, 8) };
			Unit boss = new Unit { hexID = 18, footprintSize = 1 };
			Unit grub = new Unit { hexID = 20 };
			Assert.True(units.AddUnit(boss));
			Assert.True(units.AddUnit(grub));
			// centred on 19, the boss would cover the grub's hex 20
			Assert.False(units.MoveUnit(boss.id, 19));
			Assert.Equal(18, boss.hexID);
			foreach (Hex hex in units.hexData.GetHexesInHexagon(18, 1))
				Assert.Same(boss, units.FindUnitByHexID(hex.id));
			Assert.Same(grub, units.FindUnitByHexID(20));
		}

		[Fact]
		public void FindHexGivesTheHexUnderAWorldPoint()
		{
			// hexScale 2 doubles the edge midpoints; 0.95 of the way to an edge stays in the hex,
			// 1.05 crosses into the neighbour, or into null on the map's border.
			HexData data = new HexData(2f, 1f, 4, 4);
			foreach (Hex hex in data)
			{
				Vector2 centre = data.GetHexLocation(hex.id);
				Assert.Same(hex, data.FindHex(centre));
				for (int dir = 0; dir < 6; ++dir)
				{
					Vector2 edge = EdgeMiddle(dir) * data.hexScale;
					Assert.Same(hex, data.FindHex(centre + edge * 0.95f));
					Assert.Same(data.GetNeighbour(hex, dir), data.FindHex(centre + edge * 1.05f));
				}
			}
			Assert.Null(data.FindHex(new Vector2(-5f, -5f)));
		}

		[Fact]
		public void ResizeKeepsHexesLayersAndUnitFootprintsAtTheirShiftedIds()
		{
			HexData data = new HexData(1f, 1f, 3, 3);
			LayerData layers = new LayerData(9);
			UnitData units = new UnitData { hexData = data };
			Unit boss = new Unit { hexID = 0, footprintSize = 1 };
			Assert.True(units.AddUnit(boss));
			foreach (Hex hex in data)
			{
				hex.height = hex.id;
				layers.hexLayerIDs[hex.id] = hex.id;
			}
			// one column more on the left, one less on the right, one row more at the bottom
			Assert.True(data.Resize(3, 3, 1, 0, -1, 1));
			Assert.True(layers.Resize(3, 3, 1, 0, -1, 1));
			Assert.Empty(units.Resize(3, 3, 1, 0, -1, 1));
			Assert.Equal(4, boss.hexID);
			foreach (Hex hex in data.GetHexesInHexagon(4, 1))
				Assert.Same(boss, units.FindUnitByHexID(hex.id));
			Assert.Equal(3, data.mapWidth);
			Assert.Equal(4, data.mapHeight);
			for (int id = 0; id < 12; ++id)
			{
				int x = id % 3, y = id / 3;
				// old (x - 1, y - 1), or a fresh flat tile where there was none
				float expected = (x >= 1 && y >= 1) ? (y - 1) * 3 + (x - 1) : 0f;
				Assert.Equal(id, data.GetHex(id).id);
				Assert.Equal(expected, data.GetHex(id).height);
				Assert.False(data.GetHex(id).empty);
				Assert.Equal(x >= 1 && y >= 1 ? (int)expected : -1, layers.GetHexLayerID(id));
			}
			// A shift of -3 on a three-column map returns false.
			Assert.False(data.Resize(3, 4, -3, 0, 0, 0));
		}

		/// <summary>
		/// Layer 2 is frozen, so hex 1 placed on it is frozen; hex 3 on layer 5 and the unassigned
		/// hex 0 are not.
		/// </summary>
		[Fact]
		public void UpdateHexLayersFreezesHexesOfAFrozenLayerAndTellsTheEditor()
		{
			LayerData layers = new LayerData(4);
			layers.frozenLayers[2] = true;
			List<HexLayer> sent = null;
			EventManager.EventListener<UpdateLayersEvent> listener = evt => sent = evt.hexLayers;
			// The listener is removed again so the EventManager singleton does not carry it into
			// other tests.
			EventManager.Instance.AddListener(listener);
			layers.UpdateHexLayers(new[] { new HexLayer(1, 2), new HexLayer(3, 5) });
			EventManager.Instance.RemoveListener(listener);

			Assert.Equal(new[] { -1, 2, -1, 5 }, layers.hexLayerIDs);
			Assert.Equal(new[] { 1, 3 }, sent.Select(l => l.hexID));
			Assert.True(layers.IsFrozenHex(1));
			Assert.False(layers.IsFrozenHex(3));
			Assert.False(layers.IsFrozenHex(0));
		}

		/// <summary>
		/// The tolerance admits the 0.008 gap across zero but not a 0.02 gap; near 1e6 adjacent
		/// floats are 0.0625 apart, so the step rule decides that case.
		/// </summary>
		[Fact]
		public void FloatsWithinTheToleranceOrTenStepsApartAreAlmostEqual()
		{
			// a hex height a little off level, as TerminaEncounter reads it, and across zero
			Assert.True(0.005f.AlmostEqual(0f));
			Assert.True((-0.004f).AlmostEqual(0.004f));
			// one float step apart, beyond the tolerance
			Assert.True(1e6f.AlmostEqual(1e6f + 0.0625f));
			Assert.False(0.5f.AlmostEqual(0.52f));
		}

		[Fact]
		public void LevelStatisticsKeepsAMedalBitmaskAndSumsTheEarnedXP()
		{
			// Statistics are static, so they are reset before use and afterwards.
			LevelStatistics.Reset();
			LevelStatistics.AwardMedal(0);
			LevelStatistics.AwardMedal(2);
			LevelStatistics.DefeatEnemy(15);
			LevelStatistics.DefeatEnemy(5);
			LevelStatistics.AddUnit(new Unit { id = 1, health = 10 });
			LevelStatistics.AddUnit(new Unit { id = 1, health = 10 });
			LevelStatistics.AddUnit(new Unit { id = 2, health = 0 });
			LevelStatistics.AddUnit(new Unit { id = 3, health = 4 });
			LevelStatistics.RemoveUnit(new Unit { id = 3 });

			// Medals 0 and 2 set bits 1 + 4 = 5; unit 1 added twice counts once and unit 3 is
			// removed, leaving units 1 and 2.
			Assert.Equal(5, LevelStatistics.Medals);
			Assert.False(LevelStatistics.HasMedal(1));
			Assert.Equal(20, LevelStatistics.XpFromEnemies);
			Assert.Equal(2, LevelStatistics.UnitCount);
			// enemies 20 + two medals 20 + one survivor 20
			Assert.Equal(60, LevelStatistics.EarnedXP);
			LevelStatistics.Reset();
			Assert.Equal(0, LevelStatistics.EarnedXP + LevelStatistics.Medals + LevelStatistics.UnitCount);
		}
	}
}
