using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Marks a damageable object and drives its hit feedback: a short red tint on renderers and
/// randomly chosen hit and reaction sounds.
/// </summary>
public sealed class Target : MonoBehaviour
{
	public Transform anchor; //Was used to anchor effects, but is now a less robust fallback. Generally, you should use anchorRandom or anchorConstant.
	public List<AudioClip> hitSoundEffects;
	public AudioClip reactionSoundEffect;
	private bool isTintedRed;
	
	private int constantAnchorIndex = -1;
	private List<Transform> anchors = new List<Transform>();	//List of anchors, or child objects of the object tagged "target", that effects can use to anchor themselves to.
	
	private AudioSource[] audioSources;
	private List<Renderer> allRenderers = new List<Renderer>(); //List of the GameObject's renderers, and all its children's renderers.
	private List<Color> originalColors = new List<Color>(); //The original colors of the Renderers.

	private void Awake()
	{
		//For all transforms that are a child of the transform that this script is on, add to our list if their object's name DOES contain "target".
		var foundAnchors = gameObject.GetComponentsInChildren<Transform>();
		foreach(var anchorInQuestion in foundAnchors)
		{
			if(anchorInQuestion.gameObject.name.Contains("target"))
			{
				anchors.Add(anchorInQuestion.gameObject.transform);
			}
		}
		
		//Fail-safe: if we didn't find any transforms named "target", then just use this object's transform.
		if(anchors.Count == 0)
		{
			Debug.LogWarning("Target script does not have a Anchor set, using object's transform: " + gameObject);
			anchors.Add(this.transform);
		}
		

		if(anchor == null) //Keep anchor as something, because some scripts might still access it.
		{
			Debug.Log("Target: Legacy 'anchor' is null, setting it to " + anchors[0]);
			anchor = anchors[0];
		}
		
		if(hitSoundEffects == null || hitSoundEffects.Count == 0)
		{
			hitSoundEffects = new List<AudioClip>(0); //Free Garbage Collection
			Debug.LogWarning("No hit sound effects are placed on the target " + this.gameObject.name);
		}
		
		// One AudioSource per hit clip, so the source at index i plays hit clip i. The reaction
		// source, if any, is added after them and sits at index hitSoundEffects.Count.
		for (int i = 0; i < hitSoundEffects.Count; i++)
		{
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Game);
		}
		
		if(reactionSoundEffect != null)
		{
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Game);
		}
		
		// This also picks up any AudioSource already on the object. Those come first and shift the
		// indices that WasHit relies on.
		audioSources = GetComponents<AudioSource>();
		
		foreach(var r in gameObject.GetComponentsInChildren<Renderer>())
		{
			// Renderers are matched by their ToString text. Particle renderers, shadow blobs and
			// collision grids keep their color when the unit is hit.
			var isParticleSystem = r.ToString().Contains("ParticleSystemRenderer"); 			//Don't tint certain effects red.
			var containsShadowBlob = r.ToString().Contains("shadowblob"); 						//Don't tint certain effects red.
			var containsCollisionGrid = r.ToString().Contains("collision_grid"); 				//Don't tint certain effects red.
			
			if(isParticleSystem || containsShadowBlob || containsCollisionGrid)
				continue;
			
			allRenderers.Add(r);
		}
			
		SaveOriginalColors();
	}
	
	public Transform anchorRandom
	{
		// Picks a new anchor on every read, so two effects reading it can land on different
		// anchors.
		get {return anchors[UnityEngine.Random.Range(0, anchors.Count)];}
	}

	public Transform anchorConstant //Get an anchor, but don't reset it after calling this. Better to use if you have multiple effects.
	{
		get
		{		
			if(constantAnchorIndex == -1) //First time initialization
			{
				constantAnchorIndex = UnityEngine.Random.Range(0, anchors.Count);
			}
			// Keeps returning the same anchor until anchorConstantReset is called.
			return anchors[constantAnchorIndex];
		}
	}
	
	public void anchorConstantReset()
	{
		constantAnchorIndex = -1;
	}
	
	public void OnPreDamage()
	{
		this.WasHit(null);
	}
	
	/// <summary>
	/// Hex-tagged objects get sounds but no red tint.
	/// </summary>
	public void WasHit(Motor motor) //Was Hit does not refer to if the target was hit by melee or not. It means "damaged".
	{
		//Tint Red
		if(tag != "Hex")
			StartCoroutine(TintOnDamage(0.15f));
		
		if(hitSoundEffects.Count > 0)
		{
			var randIndex = UnityEngine.Random.Range(0, hitSoundEffects.Count);
			// Uses the same random index for the source and the clip, which keeps each clip on its
			// own source.
			var source = audioSources[randIndex];
			source.clip = hitSoundEffects[randIndex];
			source.pitch = UnityEngine.Random.Range(0.97f, 1.03f);
			source.Play();
		}
		
		if(reactionSoundEffect!= null)
		{
			var source = audioSources[hitSoundEffects.Count];
			source.clip = reactionSoundEffect;
			source.pitch = UnityEngine.Random.Range(0.97f, 1.03f);
			source.Play();
		}
	}
	
	private IEnumerator TintOnDamage(float waitTime)
	{
		// Colors are saved only while not tinted. A second hit during the tint would otherwise
		// save red as the original color.
		if(!isTintedRed)
			SaveOriginalColors();
		
		isTintedRed = true;
		
		foreach(var myRenderer in allRenderers)
		{
			if(myRenderer.material.HasProperty("_Color"))
				myRenderer.material.color = Color.red;
		}
			
		
		yield return new WaitForSeconds(waitTime);
		
		RestoreOriginalColors();
		isTintedRed = false;
	}
	
	public void SaveOriginalColors()
	{
		// Only renderers with a _Color property are stored. After a skipped renderer, list indices
		// no longer line up with allRenderers.
		originalColors.Clear();
		
		foreach(var myRenderer in allRenderers)
		{
			if(myRenderer.material.HasProperty("_Color"))
			{
				originalColors.Add(myRenderer.material.color);
				continue;
			}
		}
		
	}
	
	public void RestoreOriginalColors()
	{
		int numRenderers = allRenderers.Count;
		
		for (int i = 0; i < numRenderers; i++)
		{
			// The bound check stops an out-of-range read when some renderers had no _Color and the
			// color list is shorter.
			if(i < originalColors.Count) 	//Note: I'm not sure why this if statement is neccisary, but it is.
				allRenderers[i].material.color = originalColors[i];
		}
	}
}
