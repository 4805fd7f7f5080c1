/*
 * Trigger sphere of radius 50 that tracks Target components entering and leaving, judged against
 * the Target found on its parent chain (me). A target counts as an opponent when its group is
 * positive and differs from me.group, and as an enemy when it is also not peaceful. Ship uses
 * these queries to pick targets and aim broadsides.
 */
using System.Collections.Generic;
using UnityEngine;

public class Radar : MonoBehaviour {
	const float radius = 50;
	const float sqrRadius = radius * radius;
	
	Target me;
	Transform myTransform;
	SphereCollider coll;
	public readonly List<Target> targets = new List<Target>(20);
	
	void Start () {
		useGUILayout = false;
		myTransform = transform;
		me = gameObject.GetParentComponent<Target>();
		coll = gameObject.AddComponent<SphereCollider>();
		coll.isTrigger = true;
		coll.radius = radius;
		gameObject.layer = World.PORT_LAYER;
		InvokeRepeating("cleanupTargets", 5, 5);
	}
	
	public void OnTriggerEnter (Collider collider) {
		var target = collider.GetComponent<Target>();
		// Colliders without a Target add null. Nulls and destroyed targets stay in the list until
		// cleanupTargets runs every five seconds, so every query skips them.
		targets.Add(target);
	}
	
	public void OnTriggerExit (Collider collider) {
		var target = collider.GetComponent<Target>();
		targets.Remove(target);
	}
	
	public bool HasOpponent() {
		foreach (var target in targets) {
			if (target && target.group > 0 && target.group != me.group) {
				return true;
			}
		}
		return false;
	}
	
	public bool HasEnemies() {
		foreach (var target in targets) {
			if (target && target.group > 0 && target.group != me.group && !target.peace) {
				return true;
			}
		}
		return false;
	}
	
	void cleanupTargets(){
		for (int i = targets.Count - 1; i >= 0; i --) {
			if (!targets[i]) {
				targets.RemoveAt(i);
			}
		}
	}
	
	public float GetFarestEnemy() {
		float dist = 0;
		Vector3 myPos = myTransform.position;
		foreach (var target in targets) {
			if (target && target.group > 0 && target.group != me.group && !target.peace) {
				float newDist = (target.position - myPos).sqrMagnitude;
				if (dist < newDist) {
					dist = newDist;
				}
			}
		}
		// Returns 0 when no enemy is tracked.
		return Mathf.Sqrt(dist);
	}
	
	public Vector3 GetFirePoint(float distance, float speed) {
		Vector3 point;
		if (!GetFirePoint(distance, speed, out point)) {
			// On failure point holds a unit side vector, so the fallback aims half the range out
			// to that side; with range 15 that is 7.5 units abeam.
			point = myTransform.position + point*distance/2;
		}
		return point;
	}
	
	public bool GetFirePoint(float distance, float speed, out Vector3 point) {
		point = Vector3.zero;
		Vector3 defPoint = myTransform.right * Mathx.RandomSign;
		float minR2 = distance*distance;
		bool result = false;
		foreach (var target in targets) {
			if (target && target.group > 0 && target.group != me.group) {
				Vector3 targetFirePoint = Ballistics.GetCollision(target.position, target.GetVelocity(), myTransform.position, speed);
				Vector3 localPoint = myTransform.InverseTransformPoint(targetFirePoint);
				if (localPoint.sqrMagnitude < minR2) {
					// This is the angle from the local right axis: below 90 the target is on the
					// right, otherwise on the left. A point is accepted only within 20 degrees of
					// either beam, and minR2 then shrinks to its distance so the nearest such
					// point wins.
					float ang = Mathf.Abs(Mathf.Atan2(localPoint.z, localPoint.x)*Mathf.Rad2Deg);
					if (ang < 90) {
						defPoint = myTransform.right;
					} else {
						defPoint = -myTransform.right;
					}
					
					if (ang < 20 || ang > 160) {
						minR2 = localPoint.sqrMagnitude;
						point = targetFirePoint;
						result = true;
					}
				}
			}
		}
		if (!result) {
			point = defPoint;
		}
		return result;
	}
	
	public void CheckTarget(ref Target target) {
		if (target) {
			// sqrRadius is 2500, so a target with group 0 or more than 50 units away is dropped
			// and replaced by the nearest opponent.
			if (target.group == 0 || (target.position - myTransform.position).sqrMagnitude > sqrRadius) {
				target = null;
			}
		}
		if (!target) {
			target = GetNearestOpponent();
		}
	}
	
	public bool HasOpponentOnStrikeDistance(float range) {
		float minR2 = range * range;
		foreach (var target in targets) {
			if (target && target.group > 0 && target.group != me.group) {
				float r = (target.position - myTransform.position).sqrMagnitude;
				if (r < minR2) {
					return true;
				}
			}
		}
		return false;
	}

	public Target GetNearestOpponent() {
		// The starting bound of 1e8 limits the search to 10000 units.
		float minR2 = 100000000;
		Target result = null;
		foreach (var target in targets) {
			if (target && target.group > 0 && target.group != me.group) {
				float r = (target.position - myTransform.position).sqrMagnitude;
				if (r < minR2) {
					result = target;
					minR2 = r; 
				}
			}
		}
		return result;
	}
	
	public void TargetDisable (Target target) {
		targets.Remove(target);
	}
}
