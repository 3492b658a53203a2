/*
 * Abstract component for a unit's explosion. Start keeps it only on a living unit, giving it an
 * AudioSource set to the game-explosion defaults, and otherwise removes the component. Subclasses
 * run PlayEffect as a coroutine, which places the prefab on the hex below and plays the clip.
 * PlayEffect uses the AudioSource that Start creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ExplosionBaseEffect : MonoBehaviour {
    public Vector3 explosionOriginOffset;
    public float explosionForce;
    public float explosionRadius;
    public float upwardsModifier;

    public GameObject explosionPrefab;

    public AudioClip explosionSoundEffect;
    protected AudioSource audioSource;
    GameObject effect;

    void Start()
    {
        UnitEntity unitEntity = this.GetComponent<UnitEntity>();
        if(unitEntity != null && unitEntity.Unit.Living)
        {
            audioSource = this.gameObject.AddComponent<AudioSource>();
            AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.GameExplosion);
        }
        else
        {
            Destroy(this);
        }
    }

    protected IEnumerator PlayEffect()
    {
        if (explosionPrefab != null)
        {
            var hexLayerMask = 1 << LayerMask.NameToLayer("Hex");
            hexLayerMask |= 1 << LayerMask.NameToLayer("HexStatic");

            var origin = this.transform.position;
            // Casting from 5 units above finds the hex surface even when the object sits on it or
            // slightly inside it.
            origin.y += 5;
            RaycastHit hitRay;
            if (Physics.Raycast(origin, Vector3.down, out hitRay, Mathf.Infinity, hexLayerMask))
            {
                var pos = hitRay.point;
                pos.y += .01f;
                var eulers = Vector3.zero;
                // Only the yaw is kept, so the effect lies level on the ground while facing the
                // unit's heading.
                eulers.y = this.transform.rotation.eulerAngles.y;
                var rot = Quaternion.Euler(eulers);
                effect = Instantiate(explosionPrefab, pos, rot) as GameObject;
            }
        }
        
        if(explosionSoundEffect != null)
        {
            audioSource.clip = explosionSoundEffect;
            audioSource.Play();
        }
        // The coroutine ends when the sound stops or the spawned effect is gone. If no effect was
        // spawned, it returns at once.
        while (audioSource.isPlaying && effect) {
            yield return null;
        }
    }
}
