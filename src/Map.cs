/*
 * Holds one map's hex, prop, layer and light data and applies editor edits to them. Hex, prop and
 * layer edits record an Operation and push it onto the undo list, which discards the redo list.
 * Hex edits then send an UpdateHexesEvent listing the changed hexes plus their six neighbours.
 * Undo and Redo pop an operation, apply it with ApplyToMap and push the operation it returns onto
 * the opposite list. Light and probe group edits only change the default instances and send
 * events; they are not recorded for undo.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class Map
{
	public string name;
	public HexData hexData;
	public PropData propData;
	public LayerData layerData;
	public LightData lightData;
	
	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	public List<Operation> undoList = new List<Operation>();
	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	public List<Operation> redoList = new List<Operation>();
	
	/// <summary>
	/// Only lightData is set up here. hexData, propData and layerData stay null and must be
	/// assigned before any edit method runs.
	/// </summary>
	public Map()
	{
		lightData = new LightData();
	}
	
	public Map(float scale, float step, int width, int height)
	{
		this.hexData = new HexData(scale, step, width, height);
		this.propData = new PropData();
		this.layerData = new LayerData(width * height);
		this.lightData = new LightData();
	}
	
	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	public bool CanUndo { get { return this.undoList.Count > 0; } }
	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	public bool CanRedo { get { return this.redoList.Count > 0; } }
	
	public bool Resize(int initialWidth, int initialHeight, int left, int top, int right, int bottom)
	{
		// The three parts are resized in this order, and && stops at the first one that returns
		// false, so the later parts are not resized. Success clears both histories.
		if (this.hexData.Resize(initialWidth, initialHeight, left, top, right, bottom) &&
			this.propData.Resize(initialWidth, initialHeight, left, top, right, bottom) &&
			this.layerData.Resize(initialWidth, initialHeight, left, top, right, bottom))
		{
			this.undoList.Clear();
			this.redoList.Clear();
			return true;
		}
		Debug.LogWarning("Failed to resize map!");
		return false;
	}
	
	public void CreateLight(LightType type)
	{
		// Lights always go into the "Default" lighting instance, which is created on demand.
		// AddLight assigns the id before the event is sent.
		LightingInstance inst = this.lightData.GetDefaultLighting();
		MMLight light = new MMLight();
		light.type = type;
		inst.AddLight(light);
		EventManager.Instance.SendEvent(new AddLightEvent(light));
	}
	
	public void DuplicateLight(int lightID)
	{
		LightingInstance inst = this.lightData.GetDefaultLighting();
		// GetLight returns null for an unknown id, which makes Clone throw. The clone's copied id
		// is replaced by AddLight.
		MMLight light = inst.GetLight(lightID).Clone();
		inst.AddLight(light);
		EventManager.Instance.SendEvent(new AddLightEvent(light));
	}
	
	public void DestroyLight(int lightID)
	{
		LightingInstance inst = this.lightData.GetDefaultLighting();
		inst.RemoveLight(lightID);
		// The event is sent whether or not a light with that id existed.
		EventManager.Instance.SendEvent(new RemoveLightEvent(lightID));
	}
	
	public void CreateLightProbeGroup()
	{
		LightmappingInstance inst = this.lightData.GetDefaultLightmapping();
		MMLightProbeGroup probeGroup = new MMLightProbeGroup();
		inst.AddProbeGroup(probeGroup);
		EventManager.Instance.SendEvent(new AddLightProbeGroupEvent(probeGroup));
	}
	
	public void DestroyLightProbeGroup(int probeGroupID)
	{
		LightmappingInstance inst = this.lightData.GetDefaultLightmapping();
		inst.RemoveProbeGroup(probeGroupID);
		EventManager.Instance.SendEvent(new RemoveLightProbeGroupEvent(probeGroupID));
	}
	
	/// <summary>
	/// Acts only on empty hexes; unlike the other hex edits, no frozen-layer check is made. The
	/// operation is created lazily, so a call that changes nothing pushes no undo step.
	/// </summary>
	public bool AddHex(List<Hex> hexes)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		foreach (Hex hex in hexes)
		{
			if (hex.empty)
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				hex.Reset();
				updatedHexes.Add(hex);
				// The six neighbours are added as well so listeners refresh them along with the
				// hex. The HashSet keeps a hex shared by several edits from being listed twice.
				for (int j = 0; j < 6; ++j)
				{
					Hex neighbour = this.hexData.GetNeighbour(hex, j);
					if (neighbour != null)
					{
						updatedHexes.Add(neighbour);
					}
				}
			}
		}
		if (hexOp != null)
		{
			Push(hexOp, true);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool RemoveHex(List<Hex> hexes)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		foreach (Hex hex in hexes)
		{
			if (!hex.empty && !this.layerData.IsFrozenHex(hex.id))
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				hex.Reset();
				hex.empty = true;
				updatedHexes.Add(hex);
				for (int j = 0; j < 6; ++j)
				{
					Hex neighbour = this.hexData.GetNeighbour(hex, j);
					if (neighbour != null)
					{
						updatedHexes.Add(neighbour);
					}
				}
			}
		}
		if (hexOp != null)
		{
			Push(hexOp, true);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool FlatHex(List<Hex> hexes, float weight)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		bool updateHeight = false;
		foreach (Hex hex in hexes)
		{
			if (!hex.empty && !this.layerData.IsFrozenHex(hex.id))
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				// Heights are changed in place as the list is walked, so a later hex averages the
				// already-updated heights of earlier ones.
				float neighbourHeightSum = 0f;
				int hexCount = 0;
				for (int j = 0; j < 6; ++j)
				{
					Hex neighbour = this.hexData.GetNeighbour(hex, j);
					if (neighbour != null && !neighbour.empty)
					{
						neighbourHeightSum += neighbour.height;
						++hexCount;
					}
				}
				// Moves the hex toward the mean height of its non-empty neighbours, scaled by
				// sqrt(weight * 10) / 10: weight 0.1 gives 0.1 and weight 1 gives about 0.316.
				// Example: neighbours at 2, 2 and 4 have mean 8/3, so a hex at height 2 gets delta
				// 0.667 and, with weight 0.1, rises by about 0.067. A hex with no non-empty
				// neighbours gets delta 0.
				float delta = hexCount > 0 ? neighbourHeightSum / hexCount - hex.height : 0f;
				float oldHeight = this.hexData.GetHexHeight(hex);
				hex.height += delta * Mathf.Sqrt(weight * 10f) / 10f;
				// Change is judged on GetHexHeight rather than the raw field. If that value stays
				// equal, the hex is not reported and does not count as a height change.
				if (this.hexData.GetHexHeight(hex) != oldHeight)
				{
					updateHeight = true;
					updatedHexes.Add(hex);
					for (int j = 0; j < 6; ++j)
					{
						Hex neighbour = this.hexData.GetNeighbour(hex, j);
						if (neighbour != null)
						{
							updatedHexes.Add(neighbour);
						}
					}
				}
			}
		}
		if (hexOp != null)
		{
			// When no height changed, keyOp is false, so Push merges this operation into the
			// previous undo entry instead of adding a step. The same applies to the other height
			// edits.
			Push(hexOp, updateHeight);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool RiseOrFallHex(List<Hex> hexes, float weight)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		bool updateHeight = false;
		foreach (Hex hex in hexes)
		{
			if (!hex.empty && !this.layerData.IsFrozenHex(hex.id))
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				float oldHeight = this.hexData.GetHexHeight(hex);
				// weight is added as given, so a negative weight lowers the hex.
				hex.height += weight;
				if (this.hexData.GetHexHeight(hex) != oldHeight)
				{
					updateHeight = true;
					updatedHexes.Add(hex);
					for (int j = 0; j < 6; ++j)
					{
						Hex neighbour = this.hexData.GetNeighbour(hex, j);
						if (neighbour != null)
						{
							updatedHexes.Add(neighbour);
						}
					}
				}
			}
		}
		if (hexOp != null)
		{
			Push(hexOp, updateHeight);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool SmoothRiseOrFallHex(List<Hex> hexes, Hex center, int type, float weight, float radius)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		bool updateHeight = false;
		Vector2 centerHexLocation = this.hexData.GetHexLocation(center.id);
		// The change is weight * (1 - d² / r²), where r = radius * hexScale and d is the distance
		// from the center hex's location.
		float scaledRadius = radius * this.hexData.hexScale;
		float sqrScaledRadius = scaledRadius * scaledRadius;
		// Type 1 doubles r², which widens the falloff by a factor of √2.
		if (type == 1) {
			sqrScaledRadius *= 2;
		}
		foreach (Hex hex in hexes)
		{
			if (!hex.empty && !this.layerData.IsFrozenHex(hex.id))
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				Vector2 hexLocation = this.hexData.GetHexLocation(hex.id);
				float sqrDistance = (hexLocation.x - centerHexLocation.x) * (hexLocation.x - centerHexLocation.x)
					+ (hexLocation.y - centerHexLocation.y) * (hexLocation.y - centerHexLocation.y);
				float oldHeight = this.hexData.GetHexHeight(hex);
				// Example: weight 1, radius 2 and hexScale 1 give r² = 4. The center rises by 1, a
				// hex at distance 1 by 0.75 and one at distance 2 by 0; hexes farther out are
				// lowered. With type 1 (r² = 8), distance 2 gives 0.5.
				hex.height += weight - weight * sqrDistance / sqrScaledRadius;
				if (this.hexData.GetHexHeight(hex) != oldHeight)
				{
					updateHeight = true;
					updatedHexes.Add(hex);
					for (int j = 0; j < 6; ++j)
					{
						Hex neighbour = this.hexData.GetNeighbour(hex, j);
						if (neighbour != null)
						{
							updatedHexes.Add(neighbour);
						}
					}
				}
			}
		}
		if (hexOp != null)
		{
			Push(hexOp, updateHeight);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool PaintHexTopFaces(List<Hex> hexes, Hex.Pattern pattern)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		foreach (Hex hex in hexes)
		{
			// Only the top face, faces[0], is painted. Hexes already showing the pattern are
			// skipped and add neither an update nor an undo entry.
			if (!hex.empty && hex.faces[0] != pattern && !this.layerData.IsFrozenHex(hex.id))
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				hex.faces[0] = pattern;
				updatedHexes.Add(hex);
				for (int j = 0; j < 6; ++j)
				{
					Hex neighbour = this.hexData.GetNeighbour(hex, j);
					if (neighbour != null)
					{
						updatedHexes.Add(neighbour);
					}
				}
			}
		}
		if (hexOp != null)
		{
			Push(hexOp, true);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool PaintHexSideFace(HexFace face, Hex.Pattern pattern)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		int hexID = face.hexID;
		int faceID = face.faceID;
		Hex hex = this.hexData.GetHex(hexID);
		if (!hex.empty && hex.faces[faceID] != pattern && !this.layerData.IsFrozenHex(hexID))
		{
			// Unlike the list edits, this single operation is pushed before the face is changed.
			HexOperation hexOp = HexOperation.CreateHexOperation();
			hexOp.Add(hex);
			Push(hexOp, true);
			hex.faces[faceID] = pattern;
			updatedHexes.Add(hex);
			for (int j = 0; j < 6; ++j)
			{
				Hex neighbour = this.hexData.GetNeighbour(hex, j);
				if (neighbour != null)
				{
					updatedHexes.Add(neighbour);
				}
			}
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool PaintTraversable(List<Hex> hexes, bool traversable)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		foreach (Hex hex in hexes)
		{
			if (!hex.empty && hex.traversable != traversable && !this.layerData.IsFrozenHex(hex.id))
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				hex.traversable = traversable;
				updatedHexes.Add(hex);
				// updates neighbours because a wall may have been cut
				for (int j = 0; j < 6; ++j)
				{
					Hex neighbour = this.hexData.GetNeighbour(hex, j);
					if (neighbour != null)
					{
						updatedHexes.Add(neighbour);
					}
				}
			}
		}
		if (hexOp != null)
		{
			Push(hexOp, true);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool PaintLOS(List<Hex> hexes, bool los)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		HexOperation hexOp = null;
		foreach (Hex hex in hexes)
		{
			if (!hex.empty && hex.los != los && !this.layerData.IsFrozenHex(hex.id))
			{
				if (hexOp == null)
				{
					hexOp = HexOperation.CreateHexOperation();
				}
				hexOp.Add(hex);
				hex.los = los;
				updatedHexes.Add(hex);
				// updates neighbours because a wall may have been cut
				for (int j = 0; j < 6; ++j)
				{
					Hex neighbour = this.hexData.GetNeighbour(hex, j);
					if (neighbour != null)
					{
						updatedHexes.Add(neighbour);
					}
				}
			}
		}
		if (hexOp != null)
		{
			Push(hexOp, true);
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
			return true;
		}
		return false;
	}
	
	public bool PaintProp(List<Hex> hexes, string resPath, float density, float minSize, float maxSize, float rotVariant)
	{
		foreach (Hex hex in hexes)
		{
			if (!hex.empty && !this.layerData.IsFrozenHex(hex.id) &&
				this.propData.FindPropsByHexID(hex.id).Count < (int)Mathf.Round(density))
			{
				float size = this.hexData.hexScale;
				// The offset is random within ±hexScale on x and z. The rotation is 0 to
				// rotVariant degrees about the up axis, and the scale is uniform between minSize
				// and maxSize. CreateProp makes each prop its own undo step.
				Vector3 pos = new Vector3(UnityEngine.Random.Range(-size, size), 0f, UnityEngine.Random.Range(-size, size));
				Quaternion rot = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, rotVariant), Vector3.up);
				float scale = UnityEngine.Random.Range(minSize, maxSize);
				Vector3 scl = new Vector3(scale, scale, scale);
				CreateProp(hex.id, pos, rot, scl, resPath);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Writes the given hexes straight into hexData and notifies listeners. No operation is pushed,
	/// so the undo history is left as it is.
	/// </summary>
	public void UpdateHexes(ICollection<Hex> hexes)
	{
		HashSet<Hex> updatedHexes = new HashSet<Hex>();
		foreach (Hex hex in hexes)
		{
			this.hexData.SetHex(hex);
			updatedHexes.Add(hex);
			for (int j = 0; j < 6; ++j)
			{
				Hex neighbour = this.hexData.GetNeighbour(hex, j);
				if (neighbour != null)
				{
					updatedHexes.Add(neighbour);
				}
			}
		}
		if (updatedHexes.Count > 0)
		{
			EventManager.Instance.SendEvent(new UpdateHexesEvent(updatedHexes));
		}
	}
	
	public Prop CreateProp(int hexID, Vector3 pos, Quaternion rot, Vector3 scale, string resPath)
	{
		Prop prop = new Prop();
		prop.hexID = hexID;
		prop.position = pos;
		prop.rotation = rot;
		prop.scale = scale;
		prop.resourcePath = resPath;
		// The prop is stored in propData before its add operation is built and pushed as a key
		// step.
		this.propData.AddProp(prop);
		PropOperation propOp = PropOperation.AddProp(prop);
		Push(propOp, true);
		EventManager.Instance.SendEvent(new AddPropEvent(prop));
		return prop;
	}
	
	public void BeginMoveProp(int propID)
	{
		// Only records an UpdateProp operation for the prop. No data is changed and no event is
		// sent here.
		Prop prop = this.propData.GetPropByID(propID);
		PropOperation propOp = PropOperation.UpdateProp(prop);
		Push(propOp, true);
	}
	
	public void DestroyProp(int propID)
	{
		Prop prop = this.propData.GetPropByID(propID);
		// The operation is built while the prop is still in propData, before RemoveProp takes it
		// out.
		PropOperation propOp = PropOperation.RemoveProp(prop);
		Push(propOp, true);
		this.propData.RemoveProp(propID);
		EventManager.Instance.SendEvent(new RemovePropEvent(propID));
	}
	
	public void SetHexLayer(List<Hex> hexes, int layerID)
	{
		LayerOperation layerOp = null;
		List<HexLayer> hexLayers = new List<HexLayer>();
		foreach (Hex hex in hexes)
		{
			int hexID = hex.id;
			if (!hex.empty && !this.layerData.IsFrozenHex(hexID))
			{
				// The old layer ids go into the operation and the new ones into hexLayers. Hexes
				// already on layerID are skipped, and this method sends no event itself.
				int oldLayerID = this.layerData.GetHexLayerID(hexID);
				if (oldLayerID != layerID)
				{
					if (layerOp == null)
					{
						layerOp = LayerOperation.CreateLayerOperation();
					}
					layerOp.Add(new HexLayer(hexID, oldLayerID));
					hexLayers.Add(new HexLayer(hexID, layerID));
				}
			}
		}
		if (layerOp != null)
		{
			Push(layerOp, true);
			this.layerData.UpdateHexLayers(hexLayers);
		}
	}
	
	public void Undo()
	{
		if (this.CanUndo)
		{
			int i = this.undoList.Count - 1;
			Operation op = this.undoList[i];
			this.undoList.RemoveAt(i);
			// The operation ApplyToMap returns goes onto the redo list for Redo, and the popped
			// one is destroyed.
			this.redoList.Add(op.ApplyToMap(this));
			Operation.Destroy(op);
		}
	}
	
	public void Redo()
	{
		if (this.CanRedo)
		{
			int i = this.redoList.Count - 1;
			Operation op = this.redoList[i];
			this.redoList.RemoveAt(i);
			this.undoList.Add(op.ApplyToMap(this));
			Operation.Destroy(op);
		}
	}
	
	private void Push(Operation op, bool keyOp = true)
	{
		// A key operation, or any operation when the undo list is empty, becomes a new step.
		// Otherwise op is merged into the last step through Merge. Every push destroys and clears
		// the redo list.
		if (keyOp || this.undoList.Count == 0)
		{
			this.undoList.Add(op);
		}
		else
		{
			int i = this.undoList.Count - 1;
			this.undoList[i] = this.undoList[i].Merge(op);
		}
		foreach (Operation redoOp in this.redoList)
		{
			Operation.Destroy(redoOp);
		}
		this.redoList.Clear();
	}
}
