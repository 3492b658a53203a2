/*
 * Hands out small integer ids and takes them back for reuse. GetID pops the last spare; when there
 * are none it issues activeIDs.Count and stocks the next 31 ids, pushed highest first so they come
 * back ascending. A fresh instance gives 0, 1 … 31, then 32. PutID moves an active id to the
 * spares, making it the next one reused.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class IDGenerator {
	private const int COLLECTED_IDS = 31;

	[SerializeField, JsonInclude]
	private List<int> activeIDs;

	[SerializeField, JsonInclude]
	private List<int> spareIDs;

	public IDGenerator() {
		activeIDs = new List<int>();
		spareIDs = new List<int>();
	}

	private IDGenerator(List<int> activeIDs, List<int> spareIDs) {
		this.activeIDs = new List<int>(activeIDs);
		this.spareIDs = new List<int>(spareIDs);
	}

	[JsonIgnore]
	public int Count {get {
		return activeIDs.Count;
	}}

	public int GetID() {
		int id;
		if (spareIDs.Count > 0) {
			int index = spareIDs.Count - 1;
			id = spareIDs[index];
			spareIDs.RemoveAt(index);
		} else {
			id = activeIDs.Count;
			for (int i = COLLECTED_IDS; i > 0; i--) {
				spareIDs.Add(id + i);
			}
		}
		activeIDs.Add(id);
		return id;
	}

	public void PutID(int id) {
		for (int i = 0; i < activeIDs.Count; i++) {
			if (id == activeIDs[i]) {
				activeIDs.RemoveAt(i);
				spareIDs.Add(id);
				break;
			}
		}
	}

	public bool IsActive(int id) {
		return activeIDs.Contains(id);
	}

	public IDGenerator Clone() {
		return new IDGenerator(activeIDs, spareIDs);
	}
}
