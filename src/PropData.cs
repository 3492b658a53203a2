/*
 * Holds props placed on hexes by hexID, with IDs from an IDGenerator. Only the props list and the
 * generator are serialized; the ID map and hex map are caches that BuildDictionary builds when
 * either is null, and every method but Count and Clone calls it first. Adding, moving, updating,
 * removing and resizing then keep the list and both maps in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class Prop {
	public int id = -1;

	public int hexID = -1;

	public String resourcePath;

	public int staticFlags;

	public float[] scaleInLightmap = new float[0];

	public Vector3 position = Vector3.zero;

	public Vector3 scale = Vector3.one;
	
	public Quaternion rotation = Quaternion.identity;

	public Prop() {
	}
	
	public Prop Clone() {
		Prop clone = (Prop) MemberwiseClone();
		// The array is copied so the clone's lightmap scales are not shared; the other fields are
		// value types or a string.
		clone.scaleInLightmap = (float[])clone.scaleInLightmap.Clone();
		return clone;
	}
	
	public override String ToString() {
		return String.Format("[Prop] id:{0}, hexID:{1}, resourcePath:{2}", this.id, this.hexID, this.resourcePath);
	}
}

[Serializable]
public sealed class PropData : IEnumerable<Prop> {
	[UnityEngine.SerializeField]
	[JsonInclude]
	private List<Prop> props;
	
	[UnityEngine.SerializeField]
	[JsonInclude]
	private IDGenerator idGen;

	//maps PropID onto a prop
	private Dictionary<int, Prop> propIDProps;

	//maps hexID onto a list of props 
	private Dictionary<int, List<Prop>> hexIDProps;

	public PropData() {
		this.props = new List<Prop>();
		this.idGen = new IDGenerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{ return this.GetEnumerator(); }

	[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	public int Count
	{ get { return this.props.Count; } }

	public PropData Clone() {
		// The caches stay null, so the copy builds its own on first use.
		PropData clonePropData = new PropData();
		clonePropData.idGen = this.idGen.Clone();
		foreach (Prop prop in this.props)
			clonePropData.props.Add(prop.Clone());
		return clonePropData;
	}
	
	public IEnumerator<Prop> GetEnumerator() {
		this.BuildDictionary();
		return this.props.GetEnumerator();
	}

	//initialWidth is the width of the scenario at /construction/
	public bool Resize(int initialWidth, int initialHeight, int left, int top, int right, int bottom) {
		this.BuildDictionary();
		// Left and right widen the map in x, top and bottom in y, but only left and bottom shift
		// existing hexes.
		int newWidth = initialWidth + left + right;
		int newHeight = initialHeight + top + bottom;
		if (newWidth <= 0 || newHeight <= 0) {
			Debug.LogWarning("failed to resize propdata");
			return false;
		}

		Dictionary<int, List<Prop>> newHexIDProps = new Dictionary<int, List<Prop>>();
		//remember index-based for loop is much faster than foreach
        for (int i = this.props.Count - 1; i >= 0; i--) {
			// Walking backwards lets RemoveAt drop a prop without shifting those still to be
			// visited.
			Prop prop = this.props[i];
			int oldHexID = prop.hexID;
			// hexID is row-major: with initialWidth 4, hexID 6 is x 2, y 1; with left 1 and bottom
			// 2 it becomes x 3, y 3, which in a new width of 5 gives 18. initialWidth must not be
			// 0.
			int oldPosX = oldHexID % initialWidth;
			int oldPosY = oldHexID / initialWidth;

			int newPosX = oldPosX + left;
			int newPosY = oldPosY + bottom;
			
			//if the shifted prop is still within the new bounding box
			if (0 <= newPosX && newPosX < newWidth && 0 <= newPosY && newPosY < newHeight) {
 				int newHexID = newPosY * newWidth + newPosX;
				prop.hexID = newHexID;
	
				List<Prop> list;
				if (! newHexIDProps.TryGetValue(newHexID, out list)) {
					list = new List<Prop>();
					newHexIDProps.Add(newHexID, list);
				}
				list.Add(prop);
			} else {
				// A prop pushed off the map leaves the list and the ID map, and its ID goes back
				// to the generator.
				int id = prop.id;
				this.props.RemoveAt(i);
				this.propIDProps.Remove(id);
				this.idGen.PutID(id);
			}
		}
		// The hex map is replaced whole, since every kept prop may have a new hexID.
		this.hexIDProps = newHexIDProps;
		return true;
	}
	
	public void AddProp(Prop prop) {
		this.BuildDictionary();

		int id = this.idGen.GetID();
		// Any ID already on the prop is overwritten.
		prop.id = id;
		this.props.Add(prop);
		this.propIDProps.Add(id, prop);

		int hexID = prop.hexID;
		List<Prop> list;
		if (! this.hexIDProps.TryGetValue(hexID, out list)) {
			list = new List<Prop>();
			this.hexIDProps.Add(hexID, list);
		}

		list.Add(prop);	
	}

	public void MoveProp(int propID, int hexID) {
		this.BuildDictionary();

		Prop prop = this.propIDProps[propID];
		int oldHexID = prop.hexID;

		if (oldHexID != hexID) {
			// A hex's list is removed when its last prop leaves, so the map never holds empty
			// lists.
			if (this.hexIDProps[oldHexID].Count > 1)
				this.hexIDProps[oldHexID].Remove(prop);
			else
				this.hexIDProps.Remove(oldHexID);

			List<Prop> newList;
			if (! this.hexIDProps.TryGetValue(hexID, out newList)) {
				newList = new List<Prop>();
				this.hexIDProps.Add(hexID, newList);
			}
	
			newList.Add(prop);
			prop.hexID = hexID;
		}
	}

	public void UpdateProp(Prop prop) {
		this.BuildDictionary();

		int id = prop.id;
		Prop oldProp = this.propIDProps[id];
		
		this.MoveProp(id, prop.hexID);
		// Only these four fields are copied; the stored prop keeps its own staticFlags and
		// scaleInLightmap.
		oldProp.position = prop.position;
		oldProp.rotation = prop.rotation;
		oldProp.scale = prop.scale;
		oldProp.resourcePath = prop.resourcePath;
	}

	public void RemoveProp(int propID) {
		this.BuildDictionary();

		Prop prop = this.propIDProps[propID];
		this.propIDProps.Remove(propID);
		this.props.Remove(prop);
		this.idGen.PutID(propID);

		int hexID = prop.hexID;
		if (this.hexIDProps[hexID].Count > 1)
			this.hexIDProps[hexID].Remove(prop);
		else
			this.hexIDProps.Remove(hexID);
	}

	public Prop GetPropByID(int propID) {
		this.BuildDictionary();
		return this.propIDProps[propID];
	}
	
	public List<Prop> FindPropsByHexID(int hexID) {
		this.BuildDictionary();
		List<Prop> list;
		// A missing hex gets a fresh list that is not stored, so adding to it changes nothing
		// here.
		if (! this.hexIDProps.TryGetValue(hexID, out list))
			list = new List<Prop>();
		return list;
	}

	private static Predicate<Prop> isDummyProp = (p) => p.resourcePath.Contains("Dummy");

	private void BuildDictionary() {
		// Dummy props are dropped, every prop gets a new ID when idGen.Count is below the number
		// of props, and props with a repeated ID are removed.
		if (this.propIDProps == null || this.hexIDProps == null) {
			//remove any old dummy props
			this.props.RemoveAll(isDummyProp); //this is much faster than foreach

			//older versions didn't use the IDGenerator
			if (this.idGen.Count < this.props.Count) {
				Debug.LogWarning("Converting props to use IDGenerator, this is not an error - please resave the scenario");
				foreach (Prop prop in this.props)
					prop.id = this.idGen.GetID();
			}
			this.propIDProps = new Dictionary<int, Prop>();
			this.hexIDProps = new Dictionary<int, List<Prop>>();

			//belts and braces, remove old props that have duplicate IDs
			for (int i = this.props.Count - 1; i >= 0; i--) {
				Prop prop = this.props[i];
				// Scanning from the end keeps the prop nearest the end of the list and removes
				// earlier ones with the same ID.
				if (this.propIDProps.ContainsKey(prop.id)) {
					Debug.LogError("Prop " + this.propIDProps[prop.id] + " already exists but was being overriden by " + prop);
					this.props.RemoveAt(i);
				} else {
					this.propIDProps.Add(prop.id, prop);
					List<Prop> list;
					if (! this.hexIDProps.TryGetValue(prop.hexID, out list)) {
						list = new List<Prop>();
						this.hexIDProps.Add(prop.hexID, list);
					}
					
					list.Add(prop);
				}
			}
		}
	}
}
