/*
 * Event payload structs passed to EventManager.Instance.SendEvent. Their fields hold references,
 * so a copied event still points at the sender's set, list, light, probe group or prop object.
 */
using System.Collections.Generic;

public struct CreateMapEvent
{
	public Map map;

	public CreateMapEvent(Map map)
	{
		this.map = map;
	}
}

/// <summary>
/// Carries no data; its type alone is the signal.
/// </summary>
public struct DestroyMapEvent
{
}

/// <summary>
/// Sent before the map is saved, so the editor can write scene state back into the map data.
/// </summary>
public struct PreSaveMapEvent
{
}

public struct UpdateHexesEvent
{
	/// <summary>
	/// The set a Map edit builds: the changed hexes plus their neighbours, each hex listed once.
	/// </summary>
	public HashSet<Hex> hexes;
	
	public UpdateHexesEvent(HashSet<Hex> hexes)
	{
		this.hexes = hexes;
	}
}

public struct PickHexEvent
{
	public int hexID;
	
	public PickHexEvent(int hexID)
	{
		this.hexID = hexID;
	}
}

public struct AddLightEvent
{
	public MMLight light;
	
	public AddLightEvent(MMLight light)
	{
		this.light = light;
	}
}

public struct UpdateLightEvent
{
	public int lightID;
	
	public UpdateLightEvent(int lightID)
	{
		this.lightID = lightID;
	}
}

public struct RemoveLightEvent
{
	public int lightID;
	
	public RemoveLightEvent(int lightID)
	{
		this.lightID = lightID;
	}
}

public struct AddLightProbeGroupEvent
{
	public MMLightProbeGroup probeGroup;
	
	public AddLightProbeGroupEvent(MMLightProbeGroup probeGroup)
	{
		this.probeGroup = probeGroup;
	}
}

public struct UpdateLightProbeGroupEvent
{
	public int probeGroupID;
	
	public UpdateLightProbeGroupEvent(int probeGroupID)
	{
		this.probeGroupID = probeGroupID;
	}
}

public struct RemoveLightProbeGroupEvent
{
	public int probeGroupID;
	
	public RemoveLightProbeGroupEvent(int probeGroupID)
	{
		this.probeGroupID = probeGroupID;
	}
}

public struct AddPropEvent
{
	public Prop prop;
	
	public AddPropEvent(Prop prop)
	{
		this.prop = prop;
	}
}

public struct UpdatePropEvent
{
	public Prop prop;
	
	public UpdatePropEvent(Prop prop)
	{
		this.prop = prop;
	}
}

public struct RemovePropEvent
{
	public int propID;
	
	public RemovePropEvent(int propID)
	{
		this.propID = propID;
	}
}

public struct UpdateLayersEvent
{
	/// <summary>
	/// New hex-to-layer assignments, shared by reference with whoever built the list.
	/// </summary>
	public List<HexLayer> hexLayers;
	
	public UpdateLayersEvent(List<HexLayer> hexLayers)
	{
		this.hexLayers = hexLayers;
	}
}

public struct ActiveLayerEvent
{
	public bool active;
	
	public ActiveLayerEvent(bool active)
	{
		this.active = active;
	}
}

public struct ShowTraversableEvent
{
	public bool show;
	
	public ShowTraversableEvent(bool show)
	{
		this.show = show;
	}
}

public struct ShowLOSEvent
{
	public bool show;
	
	public ShowLOSEvent(bool show)
	{
		this.show = show;
	}
}
