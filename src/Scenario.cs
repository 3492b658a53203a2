using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Contains metadata for a specific Scenario.
/// </summary>
[System.Serializable]
public sealed class ScenarioMetadata
{
	public string title;
	public string imagePath;
	public string mapName;
	public string scenarioName;
	public string nextMapName;
	public string nextScenarioName;
	public int chapterID;
	public int levelID;
	
	// level constraints
	public List<string> earnableUnits;
	public int minUnits;
	public int maxUnits;
	
	// stuff for edit mode
	public List<string> objectives;
	public List<string> levelMusic;
	public string scenarioDescription;

	public ScenarioMetadata() 
	{
		objectives = new List<string>();
		earnableUnits = new List<string>();
		levelMusic = new List<string>();
		
		mapName = "unknown";
		scenarioName = "unknown";
		title = "unknown";
		scenarioDescription = "unknown";
		
	}
	
	[JsonIgnore]
	public Texture ImageTexture
	{
		get
		{
			if( this.imagePath == null ) return null;
			
			var path = this.imagePath.Replace( "Assets/Resources/", string.Empty );
			int index = path.LastIndexOf( '.' );
			
			if ( index >= 0 ) path = path.Substring( 0, index );
			return TelneRenCache.Load<Texture>( path );
			
		}
	}
	[JsonIgnore]
	public string LevelName
	{
		get
		{
			// For example, mapName "Forest" and scenarioName "Ambush" give "Forest, Ambush".
			return string.Format( "{0}, {1}", this.mapName, this.scenarioName );
		}
	}
	
	public override string ToString()
	{
		return JsonMapper.ToJson(this);
	}
}

/// <summary>
/// Contains all information pertaining to a Scenario in the game
/// </summary>
[System.Serializable]
public sealed class Scenario
{
	/// <summary>
	/// Name of this Scenario. This contains the name of the Map as well.
	/// </summary>
	public string name;
	
	public PlayerData playerData;
	
	public UnitData unitData;

	public GeneratorData generatorData;

	public EncounterData encounterData;
	
	/// <summary>
	/// Name of the Map this Scenario is using
	/// </summary>
	[JsonIgnore]
	public string mapName;
	
	/// <summary>
	/// The Hex data for the current Map
	/// </summary>
	[JsonIgnore]
	public HexData hexData;
	
	/// <summary>
	/// The Prop data for the current Map
	/// </summary>
	[JsonIgnore]
	public PropData propData;
	
	/// <summary>
	/// The Light data for the current Map
	/// </summary>
	[JsonIgnore]
	public LightData lightData;
	
	/// <summary>
	/// Dialog data for this scenario.
	/// </summary>
	[JsonIgnore]
	public DialogRoot dialog;
	
	
	/// <summary>
	/// Metadata about the scenario.
	/// </summary>
	[JsonIgnore]
	public ScenarioMetadata metadata;
	
	
	[JsonIgnore]
	public List<Operation> undoList = new List<Operation>();
	
	[JsonIgnore]
	public List<Operation> redoList = new List<Operation>();
	
	public Scenario()
	{
		playerData = new PlayerData();
		metadata = new ScenarioMetadata();
	}
	
	[JsonIgnore]
	public bool CanUndo
	{
		get { return undoList.Count > 0; }
	}
	
	[JsonIgnore]
	public bool CanRedo
	{
		get { return redoList.Count > 0; }
	}

	/// <summary>
	/// Load a Map into this Scenario.
	/// </summary>
	public void LoadMap(Map map)
	{
		// go ahead and actually assign the map now
		this.hexData = map.hexData;
		this.propData = map.propData;
		this.lightData = map.lightData;
		this.mapName = map.name;
		
		// move unit data to here
		if ( this.unitData == null )
		{
			this.unitData = new UnitData();
		}
		
		// update references to this map's generators
		if( this.generatorData == null )
		{
			this.generatorData = new GeneratorData();
		}
		
		// update encounter data information
		if( this.encounterData == null ) {
			this.encounterData = new EncounterData();
		}
		
		// update dialog information
		if ( this.dialog == null )
		{
			this.dialog = new DialogRoot( this.mapName, this.name );
		}
		
		// The dialog is converted to C# data so the language table can be edited, then converted
		// back; the English entry is added only if missing.
		dialog.ToCSharpData();
		
		// generate a blank one for English if one does not exist
		if ( !dialog.languages.ContainsKey( "en" ) )
		{
			dialog.languages.Add( "en", new DialogLanguage() );
		}
		
		// back to Unity
		dialog.ToUnityData();
		
		// The unit data is pointed at this map's hex data last, after all containers exist.
		this.unitData.hexData = this.hexData;
	}
	
	// in hex coordinates
	public void Resize( int initialWidth, int initialHeight, int left, int top, int right, int bottom )
	{
		List<Unit> removedUnits = this.unitData.Resize( initialWidth, initialHeight, left, top, right, bottom );
		// remove generators that belonged to removed units
		foreach( var unit in removedUnits )
		{
			var generator = this.generatorData.GetGeneratorByUnitID( unit.id );
			if ( generator != null )
			{
				this.generatorData.RemoveGeneratorByID( generator.id, false );
			}
		}
		
		this.generatorData.Resize( initialWidth, initialHeight, left, top, right, bottom );
		
		// clear undo/redo operations as we cannot correctly undo things that were removed because of resizing
		undoList.Clear();
		redoList.Clear();
	}
	
	public Player CreatePlayer()
	{
		Player player = new Player();
		
		playerData.AddPlayer( player );
		
		return player;
	}
	
	public void DestroyPlayer( int playerID )
	{
		unitData.ResetUnitPlayerID( playerID );
		playerData.RemovePlayer( playerID );
	}
	
	/// <summary>
	/// Creates a unit at a hex ID
	/// </summary>
	public void CreateUnit( Unit unit )
	{
		unitData.AddUnit(unit, -1);
		EventManager.Instance.SendEvent( new AddUnitEvent( unit ) );
		
		Operation op = UnitOperation.AddUnit( unit );
		Push( op );
	}
	
	/// <summary>
	/// Moves a unit to a new Hex ID
	/// </summary>
	public void MoveUnit( int unitID, int hexID )
	{
		Unit unit = unitData.GetUnitByID( unitID );

		// Push undo operation
		Operation op = UnitOperation.UpdateUnit( unit ); // store current state
		Push( op );
		
		unitData.MoveUnit( unitID, hexID );
		EventManager.Instance.SendEvent( new UpdateUnitEvent( unitID ) );
	}
	
	/// <summary>
	/// Removes a unit from this Scenario
	/// </summary>
	public void DestroyUnit( int unitID )
	{
		Unit unit = unitData.GetUnitByID( unitID );
		
		Operation op = UnitOperation.RemoveUnit( unit );
		Push( op );
		
		unitData.RemoveUnit( unitID );
		EventManager.Instance.SendEvent( new RemoveUnitEvent( unitID ) );
	}
	
	/// <summary>
	/// Creates a new hex generator that will place instances of its unit onto a specific hex.
	/// </summary>
	public HexGenerator CreateHexGenerator( int hexID )
	{
		HexGenerator generator = new HexGenerator();
		generator.hexID = hexID;
		
		generatorData.AddGenerator( generator, false );
		
		GeneratorOperation op = GeneratorOperation.AddGenerator( generator );
		Push( op );
		return generator;
	}
	
	/// <summary>
	/// Creates a new hex generator that will resurrect a particular unit on success.
	/// </summary>
	public UnitGenerator CreateUnitGenerator( int unitID )
	{
		UnitGenerator generator = new UnitGenerator();
		generator.unitID = unitID;
		
		generatorData.AddGenerator( generator, false );
		
		GeneratorOperation op = GeneratorOperation.AddGenerator( generator );
		Push( op );
		return generator;
	}
	
	/// <summary>
	/// Duplicates a generator from one hex to another.
	/// </summary>
	public HexGenerator DuplicateGenerator( int hexID0, int hexID1 )
	{
		HexGenerator generator = generatorData.GetGeneratorByHexID( hexID0 );
		generator = (HexGenerator)generator.Clone();
		generator.hexID = hexID1;
		
		generatorData.AddGenerator( generator, false );
		
		GeneratorOperation op = GeneratorOperation.AddGenerator( generator );
		Push( op );
		return generator;
	}
	
	/// <summary>
	/// Move a Generator to a different Hex.
	/// </summary>
	public void MoveGenerator( int hexID0, int hexID1 )
	{
		generatorData.MoveGenerator( hexID0, hexID1 );
		
		HexGenerator generator = generatorData.GetGeneratorByHexID( hexID1 );
		EventManager.Instance.SendEvent( new MoveGeneratorEvent( generator.id ) );
	}
	
	/// <summary>
	/// Removes a generator from the scenario.
	/// </summary>
	public void DestroyGenerator( int generatorID, bool keyOp = true )
	{
		Generator generator = generatorData.GetGeneratorByID( generatorID );
		
		GeneratorOperation op = GeneratorOperation.RemoveGenerator( generator );
		Push( op, keyOp );
		
		generatorData.RemoveGeneratorByID( generatorID, false );
	}
	
	/// <summary>
	/// Gets the world space position of the given generator.
	/// </summary>
	public Vector3 GetGeneratorPosition( Generator generator )
	{
		int hexID = -1;
		if ( generator is HexGenerator )
		{
			HexGenerator hg = (HexGenerator)generator;
			hexID = hg.hexID;
		}
		else if ( generator is UnitGenerator )
		{
			UnitGenerator ug = (UnitGenerator)generator;
			Unit generatedUnit = this.unitData.GetUnitByID( ug.unitID );
			if ( generatedUnit != null )
			{
				hexID = generatedUnit.hexID;
			}
		}
		
		if ( hexID >= 0 )
		{
			Hex hex = hexData.GetHex( hexID );
			return hexData.GetHexPosition( hex );
		}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Adds a waypoint to a unit's path.
	/// </summary>
	public void AddWaypoint( int unitID, int hexID, int index = -1 )
	{
		Unit unit = unitData.GetUnitByID( unitID );
		if ( unit.PatrolHexIDs == null ) unit.PatrolHexIDs = new List<int>();
		if ( index < 0 ) index = unit.PatrolHexIDs.Count;
		
		unit.PatrolHexIDs.Insert( index, hexID );
		
		EventManager.Instance.SendEvent( new AddWaypointEvent( unitID, hexID ) );
	}
	
	/// <summary>
	/// Removes a waypoint from a unit's path.
	/// </summary>
	public void RemoveWaypoint( int unitID, int index )
	{
		Unit unit = unitData.GetUnitByID( unitID );
		int hexID = unit.PatrolHexIDs[index];
		unit.PatrolHexIDs.RemoveAt( index );
		
		EventManager.Instance.SendEvent( new RemoveWaypointEvent( unitID, hexID ) );
	}
	
	/// <summary>
	/// Removes all waypoints from a unit's path.
	/// </summary>
	public void ClearWaypoints( int unitID )
	{
		Unit unit = unitData.GetUnitByID( unitID );
		if ( unit != null )
		{
			unit.PatrolHexIDs = null;
			unit.patrolRange = -1;
			EventManager.Instance.SendEvent( new ClearWaypointsEvent( unitID ) );
		}
	}
	
	public void Undo()
	{
		if ( CanUndo )
		{
			// this operation
			int count = undoList.Count;
			Operation op = undoList[ count-1 ];
			undoList.RemoveAt( count-1 );
			
			// moves to the redo list
			redoList.Add( op.ApplyToScenario( this ) );
			
			Operation.Destroy( op );
		}
	}
	
	public void Redo()
	{
		if ( CanRedo )
		{
			// move this operation
			int count = redoList.Count;
			Operation op = redoList[ count-1 ];
			redoList.RemoveAt( count-1 );
			
			// back into the undo list
			undoList.Add( op.ApplyToScenario( this ) );
			
			Operation.Destroy( op );
		}
	}
	
	private void Push( Operation op, bool keyOp = true )
	{
		if ( keyOp || undoList.Count == 0 ) 
		{
			undoList.Add( op );
		}
		else 
		{
			int last = undoList.Count - 1;
			undoList[ last ] = undoList[ last ].Merge( op );
		}
		
		foreach ( var o in redoList )
		{
			Operation.Destroy( o );
		}
		redoList.Clear();
	}
}



public struct CreateScenarioEvent
{
	public Scenario scenario;
	
	public CreateScenarioEvent( Scenario scenario )
	{
		this.scenario = scenario;
	}
}

public struct DestroyScenarioEvent
{
}

public struct AddUnitEvent
{
	public Unit unit;
	
	public AddUnitEvent( Unit unit )
	{
		this.unit = unit;
	}
}

public struct UpdateUnitEvent
{
	public int unitID;
	
	public UpdateUnitEvent( int unitID )
	{
		this.unitID = unitID;
	}
}

public struct RemoveUnitEvent
{
	public int unitID;
	
	public RemoveUnitEvent( int unitID )
	{
		this.unitID = unitID;
	}
}

public struct InspectUnitEvent
{
	public int unitID;

	public InspectUnitEvent( int unitID )
	{
		this.unitID = unitID;
	}
}

public struct UninspectUnitEvent
{
	public int unitID;

	public UninspectUnitEvent( int unitID )
	{
		this.unitID = unitID;
	}
}

public struct PickUnitEvent
{
	public int unitID;
	
	public PickUnitEvent( int unitID )
	{
		this.unitID = unitID;
	}
}

public struct AddGeneratorEvent
{
	public Generator generator;
	
	public AddGeneratorEvent( Generator generator )
	{
		this.generator = generator;
	}
}

public struct RemoveGeneratorEvent
{
	public int generatorID;
	
	public RemoveGeneratorEvent( int generatorID )
	{
		this.generatorID = generatorID;
	}
}

public struct MoveGeneratorEvent
{
	public int generatorID;
	
	public MoveGeneratorEvent( int generatorID )
	{
		this.generatorID = generatorID;
	}
}

public struct AddWaypointEvent
{
	public int unitID;
	public int hexID;
	
	public AddWaypointEvent( int unitID, int hexID )
	{
		this.unitID = unitID;
		this.hexID = hexID;
	}
}

public struct RemoveWaypointEvent
{
	public int unitID;
	public int hexID;
	
	public RemoveWaypointEvent( int unitID, int hexID )
	{
		this.unitID = unitID;
		this.hexID = hexID;
	}
}

public struct ClearWaypointsEvent
{
	public int unitID;
	
	public ClearWaypointsEvent( int unitID )
	{
		this.unitID = unitID;
	}
}
