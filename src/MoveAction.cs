/*
 * Moves a unit entity hex by hex along a path as one batch action, with a dust emitter and a move
 * animation throughout, plus a dash particle when per-step speed scales are given. The constructor
 * appends the Move coroutine to the batch. Move treats path[0] as the starting hex and handles
 * each later hex in one of two ways: it snaps the unit there when both ends of the hop are hidden,
 * or it waits on MoveStep, which turns and slides the unit toward the hex frame by frame. After
 * the last hex, Move switches to the idle animation and destroys the dust emitter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveAction : BatchAction
{
	const string dashSmashParticle = "Particles/Mice/GruntA/GruntSpecialDash01";

	private UnitEntity unitEnt;
	private string moveAnim;
	private List<float> speedScale;
	private List<HexEntity> path;

	private float movementSpeedMultiplier = 1.75f;
	private float rotationSpeedMultiplier = 2f;

	public MoveAction(UnitEntity unitEnt, List<HexEntity> path, string moveAnim = null, List<float> speedScale = null)
	{
		this.unitEnt = unitEnt;
		this.speedScale = speedScale;
		this.path = path;
		this.moveAnim = moveAnim ?? "Move";
		// Dash mode is chosen only when speedScale is non-empty; a null or empty list gives plain
		// movement.
		Append(Move(speedScale != null && speedScale.Count > 0));
	}

	IEnumerator Move(bool isDashAndSmash)
	{
		if (isDashAndSmash) {
			GameObject dashParticle = Object.Instantiate(TelneRenCache.Load<GameObject>(dashSmashParticle), unitEnt.transform.position, Quaternion.identity) as GameObject;
			dashParticle.transform.parent = unitEnt.transform;
		}

		GameObject asset = TelneRenCache.Load<GameObject>("Particles/Desert_MiceDust");

		GameObject dustEmitter = (GameObject) Object.Instantiate(asset);
		dustEmitter.name = "Dust";
		dustEmitter.transform.parent = unitEnt.transform;
		dustEmitter.transform.position = unitEnt.transform.position;
		dustEmitter.particleSystem.Play();
		
		unitEnt.animation.CrossFade(moveAnim);

		float moveSpeed = unitEnt.Unit.moveSpeed;
		// Non-mech units move at 1.75 times their base speed and mechs at base speed, while
		// rotation speed is always doubled.
		if (!unitEnt.Unit.isAMech) { moveSpeed *= movementSpeedMultiplier; }
		float rotationSpeed = unitEnt.Unit.rotationSpeed * rotationSpeedMultiplier;
		// A path with 0 or 1 entries moves nothing, but the idle crossfade and the dust cleanup
		// still run.
		for (int i = 1; i < path.Count; ++i) {
			var hexEnt = path[i];

			float scale = 1.0f;
			if (speedScale != null && speedScale.Count > 0) {
				// The index clamps to the last scale, so with 2 scales and a 4-hex path, steps i =
				// 1, 2, 3 use scales 0, 1, 1.
				int k = System.Math.Min(speedScale.Count - 1, i - 1);
				scale = speedScale[k];
			}
			unitEnt.animation[moveAnim].speed = scale;
			
			// A hop between two hidden hexes happens at once, facing the new hex, without waiting
			// a frame.
			if (!hexEnt.IsVisible() && !path[i - 1].IsVisible()) {
				Vector3 direction = hexEnt.transform.position - unitEnt.transform.position;
				if (direction != Vector3.zero) {
					unitEnt.transform.rotation = Quaternion.LookRotation(direction);
				}
				unitEnt.transform.position = hexEnt.transform.position;
			}
			else {
				yield return unitEnt.StartCoroutine(MoveStep(unitEnt.transform, hexEnt.transform.position, moveSpeed * scale, rotationSpeed));
			}			
		}

		unitEnt.animation.CrossFade("IdleNormal");

		dustEmitter.particleSystem.Stop();
		Object.Destroy(dustEmitter.gameObject);
	}

	IEnumerator MoveStep(Transform xform, Vector3 pos, float moveSpeed, float rotationSpeed)
	{
		var lastPos = xform.position;
		float idleTime = 0.0f;
		while (xform.position != pos) {
			// While movement is paused, the reference position and the idle timer are reset, so a
			// pause never counts toward the 2-second snap.
			if (!unitEnt.isMovementPaused) {
				if (!unitEnt.animation.IsPlaying(moveAnim)) {
					unitEnt.animation.CrossFade(moveAnim);
				}

				Vector3 lookDirection = pos - xform.position;
				if (lookDirection != Vector3.zero) {
					Quaternion rot = Quaternion.LookRotation(lookDirection);
					xform.rotation = Quaternion.RotateTowards(xform.rotation, rot, Time.deltaTime * rotationSpeed);
				}
				
				xform.position = Vector3.MoveTowards(xform.position, pos, Time.deltaTime * moveSpeed);
				// Progress under 0.1 units since lastPos adds to idle time, so at a speed of 0.04
				// units per second the unit covers only 0.08 units in 2 seconds and is snapped to
				// pos.
				if (Vector3.Distance(lastPos, xform.position) < 0.1f) { // extra protection against never finishing
					idleTime += Time.deltaTime;
				} else {
					lastPos = xform.position;
					idleTime = 0.0f;
				}

				if (idleTime > 2.0f) { // extra protection against never finishing
					xform.position = pos;
					break;
				}
			} else {
				lastPos = xform.position;
				idleTime = 0.0f;
			}

			// After arriving, the coroutine returns without waiting one more frame.
			if (xform.position != pos) {
				yield return null;
			}
		}
	}
}
