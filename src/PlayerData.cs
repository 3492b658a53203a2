/*
 * Keeps the players in a serialized list with a pool of freed IDs, and serves lookups by ID, by ID
 * order and by type from two caches that are not serialized. Every public method first calls
 * BuildSortedList, which fills both caches from players only when one is null, so after loading or
 * Clone they are rebuilt on first use. AddPlayer and RemovePlayer then keep the list and both
 * caches in step.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class PlayerData {
	/// <summary>
	/// Being sorted by ID, this cache gives FindNextPlayer ID order rather than list order.
	/// </summary>
	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)] private SortedList<int, Player> playerIDPlayers;
	public List<Player> players = new List<Player>();
	public List<int> sparePlayerIDs = new List<int>(); //spares needed to keep Player IDs constant
	/// <summary>
	/// Three buckets indexed by (int)Player.Type, so a type value outside 0 to 2 throws
	/// IndexOutOfRangeException.
	/// </summary>
	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)] private List<Player>[] TypePlayers;

	public PlayerData Clone() {
		PlayerData playerData = new PlayerData();

		foreach (Player player in this.players)
		{
			playerData.players.Add(player.Clone());
		}

		foreach (int sparePlayerID in this.sparePlayerIDs)
		{
			playerData.sparePlayerIDs.Add(sparePlayerID);
		}

		return playerData;
	}

	public void AddPlayer(Player player) {
		this.BuildSortedList();

		//give player proper ID
		int playerID;
		if (this.sparePlayerIDs.Count > 0) {
			// Spare IDs are reused last freed first: with IDs 0, 1, 2, removing 1 then 2 makes the
			// next add get 2.
			int index = this.sparePlayerIDs.Count - 1;
			playerID = this.sparePlayerIDs[index];
			this.sparePlayerIDs.Remove(playerID);
		} else {
			playerID = this.players.Count;
		}

		player.id = playerID;
		this.players.Add(player);
		this.playerIDPlayers.Add(playerID, player);
		this.TypePlayers[(int)player.type].Add(player);
	}

	public void RemovePlayer(int playerID) {
		this.BuildSortedList();

		// An unknown ID throws KeyNotFoundException before anything is changed.
		Player player = this.playerIDPlayers[playerID];
		this.players.Remove(player);
		this.sparePlayerIDs.Add(playerID);
		this.playerIDPlayers.Remove(playerID);
		this.TypePlayers[(int)player.type].Remove(player);
	}

	//Returns the player with with a certain ID
	public Player GetPlayerByID(int playerID) {
		this.BuildSortedList();

		return this.playerIDPlayers[playerID];
	}

	public Player FindHumanPlayer() {
		this.BuildSortedList();

		if (this.players.Count > 0) {
			// Searches in list order, so among several human players the earliest in players wins.
			foreach (Player p in this.players)
				if (p.type == Player.Type.Human)
					return p;
		}
		Debug.LogWarning("failed to find human player");
		return null;
	}
	//Returns the player with the next higher ID, or the first player if id is -1
	public Player FindNextPlayer(int playerID = -1) {
		this.BuildSortedList();

		if (this.players.Count > 0) {
			if (playerID!=-1) {
				// With IDs 0, 2 and 5: 2 gives 5, 5 wraps round to 0, and an ID not present gives
				// null.
				int playerIndex = this.playerIDPlayers.IndexOfKey(playerID);
				if (playerIndex == -1) {
					return null;
				} else {
					playerIndex++;
					if (playerIndex < this.playerIDPlayers.Count) {
						return this.playerIDPlayers.Values[playerIndex];
					}
				}
			}
			return this.playerIDPlayers.Values[0];
		}
		return null;
	}

	public List<Player> GetPlayersByType(Player.Type type) {
		this.BuildSortedList();

		// Returns the cache's own list, so changing it changes what later calls see.
		return this.TypePlayers[(int)type];
	}

	//Converts the players-list into a SortedList, which is significantly faster for searching for IDs.
	private void BuildSortedList() {
		if (this.playerIDPlayers == null || this.TypePlayers == null) {
			this.playerIDPlayers = new SortedList<int, Player>();
			this.TypePlayers = new List<Player>[3];
			this.TypePlayers[0] = new List<Player>();
			this.TypePlayers[1] = new List<Player>();
			this.TypePlayers[2] = new List<Player>();
			foreach (Player p in this.players) {
				this.playerIDPlayers.Add(p.id, p);
				this.TypePlayers[(int)p.type].Add(p);
			}
		}
	}
}
