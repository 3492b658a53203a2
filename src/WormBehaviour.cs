/*
 * Plays the animations, sounds and effects of a burrowing unit as it emerges, submerges and
 * releases smaller units from its belly. Awake starts the Submerge clip and adds two AudioSources,
 * so the bug-emerge sound can overlap the main one. Start looks up the scene's unit and hex
 * renderers, which SpawnAdd uses to turn IDs into entities and hexes.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public sealed class WormBehaviour : MonoBehaviour
{
	public GameObject emergeEffectPrefab;
	public GameObject bellyEffectPrefab;
	public Transform bellyAnchor;
	
	public AudioClip emergeSound;
	public AudioClip submergeSound;
	public AudioClip beginSpawningSound;
	public AudioClip endSpawningSound;
	public AudioClip bugEmergeSound;
	
	private UnitEntity unitEnt;
	private GameUnitRenderer unitRenderer;
	private GameHexRenderer hexRenderer;
	private AudioSource audioSource;
	private AudioSource bugEmergeAudioSource;

	void Awake ()
	{
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		animation.Play("Submerge");
		
		audioSource = gameObject.AddComponent<AudioSource>();
		AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Game);
		
		bugEmergeAudioSource = gameObject.AddComponent<AudioSource>();
		AudioDefaults.SetAudioSourceDefault(bugEmergeAudioSource, AudioDefaults.SoundEffectDefault.Game);
	}
	
	void Start ()
	{
		unitEnt = GetComponent<UnitEntity>();
		// Scene-wide lookups done once. SpawnAdd depends on both being present.
		unitRenderer = (GameUnitRenderer) GameObject.FindObjectOfType(typeof(GameUnitRenderer));
		hexRenderer = (GameHexRenderer) GameObject.FindObjectOfType(typeof(GameHexRenderer));
	}

	private IEnumerator StartSpawnAdds (Vector3 pos)
	{
		audioSource.clip = beginSpawningSound;
		audioSource.Play();
		yield return StartCoroutine(new TurnAction(unitEnt, pos, false));
		animation.Play("BugReleaseIn");
		animation.PlayQueued("BugReleaseLoop");
		while (!animation.IsPlaying("BugReleaseLoop")) yield return null;
	}
	
	private IEnumerator StopSpawnAdds ()
	{
		audioSource.clip = endSpawningSound;
		audioSource.Play();
		animation.Play("BugReleaseOut");
		animation.PlayQueued("IdleNormal");
		while (!animation.IsPlaying("IdleNormal")) yield return null;
	}
	
	private IEnumerator Submerge ()
	{
		EventManager.Instance.SendEvent(new ScreenShakeEvent(new Vector3(0.5f, 0.5f, 0.5f), 1, 0, 0, false));
		Instantiate(emergeEffectPrefab, transform.position, transform.rotation);
		audioSource.clip = submergeSound;
		audioSource.Play();
		animation.Play("Submerge");
		while (animation.isPlaying) yield return null;
	}
	
	private IEnumerator StartBattle ()
	{
		// Returns Emerge's enumerator directly, so starting a battle is an emerge without the
		// webbed attack.
		return Emerge(false);
	}

	private IEnumerator Emerge (bool isWebbed)
	{
		EventManager.Instance.SendEvent(new ScreenShakeEvent(new Vector3(0.5f, 0.5f, 0.5f), 3, 0, 0, false));
		audioSource.clip = emergeSound;
		audioSource.Play();
		yield return new WaitForSeconds(1.5f);
		Instantiate(emergeEffectPrefab, transform.position, transform.rotation);
		animation.Play("Emerge");
		// When webbed, AttackMelee1 is queued between Emerge and IdleNormal, so the final wait
		// also covers that attack.
		if (isWebbed) animation.PlayQueued("AttackMelee1");
		animation.PlayQueued("IdleNormal");
		while (!animation.IsPlaying("IdleNormal")) yield return null;
	}

	/// <summary>
	/// args holds three IDs: the spawned unit at index 0 and the two path hexes at 1 and 2. An
	/// array with fewer elements throws IndexOutOfRangeException.
	/// </summary>
	private IEnumerator SpawnAdd (int[] args)
	{
		bugEmergeAudioSource.clip = bugEmergeSound;
		bugEmergeAudioSource.Play();
		
		var spawnedEntity = unitRenderer.FindUnitEntityByID(args[0]);
		var hexPath = new List<HexEntity>{hexRenderer.FindHexByID(args[1]), hexRenderer.FindHexByID(args[2])};
		
		Instantiate(bellyEffectPrefab, bellyAnchor.position, bellyAnchor.rotation);
		// The three-point arc runs from the belly anchor through a midpoint raised by 3 to the
		// first hex. Belly (0,2,0) and hex (4,0,0) give a midpoint of (2,1,0), raised to (2,4,0).
		var path = new Vector3[]{bellyAnchor.position, Vector3.zero, hexPath[0].transform.position};
		var middle = Vector3.Lerp(path[0], path[2], 0.5f);
		middle.y += 3;
		path[1] = middle;
		var percent = 0f;
		
		while (spawnedEntity.isSpawning) yield return null;
		// Places the entity at the start of the path and waits one frame before showing it, so it
		// appears at the belly.
		iTween.PutOnPath(spawnedEntity.gameObject, path, percent);
		yield return null;
		spawnedEntity.SetVisible(true);
		
		while (percent < 1f)
		{
			iTween.PutOnPath(spawnedEntity.gameObject, path, percent);
			// Steps 0.05 per frame, so the arc takes about 20 frames and ends near the first hex.
			percent += 0.05f;
			yield return null;
		}
		
		// Once the arc ends, MoveAction carries the entity along both hexes.
		var action = new MoveAction(spawnedEntity, hexPath, null, null);
		yield return StartCoroutine(action);
	}
}
