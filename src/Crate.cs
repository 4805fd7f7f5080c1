/*
 * Moves a cargo crate through its life. Throw flies it on a ballistic arc until it drops below y
 * 0, then reports the hit to the Water object. It floats for a minute, then sinks until it is
 * destroyed. Once it is in the water, a large trigger sphere tells non-trigger colliders about it
 * through OnCrateFinded, and Harvest pulls it toward a ship that takes its repair life and goods.
 */
using UnityEngine;
using System.Collections;

public class Crate : MonoBehaviour
{
	public Good good;
	public float life;
	public int count;
	public AudioClip audioGet;
	SphereCollider coll;
	float waterline;
		
	void Start ()
	{
		useGUILayout = false;
		gameObject.layer = World.PORT_LAYER;        
	}
		
		
	public virtual void Throw (Vector3 velocity)
	{
		// Stopping earlier coroutines keeps a second throw from running two motion loops at once.
		StopAllCoroutines ();
		StartCoroutine (throwAction (velocity));
	}
	
	IEnumerator throwAction (Vector3 velocity)
	{
		var trans = transform;		
		var rot = Random.onUnitSphere;
		while (trans.position.y >= 0) {
			velocity += Physics.gravity * Time.deltaTime;
			trans.position += velocity * Time.deltaTime;
			trans.RotateAround (rot, Time.deltaTime * 5);
			yield return new WaitForEndOfFrame ();
		}
		var water = (Water)FindObjectOfType (typeof(Water));
		water.Hit (this);		
		StartCoroutine (deepAction (60));
	}
	
	IEnumerator deepAction (float waitTime)
	{
		var trans = transform;
		
		SetCollider (true);
		yield return new WaitForSeconds (waitTime);
		while (true) {
			// The waterline falls 0.3 units per second; from its default of 0 it passes -3 and the
			// crate is destroyed after about ten seconds.
			waterline -= Time.deltaTime * 0.30f;
			if( waterline < -3) {
				Destroy (gameObject);
			}
			var angle = Time.timeSinceLevelLoad + trans.position.x;
			var pos = trans.position;
			pos.y = Mathf.Sin (angle) * 0.3f + waterline;
			trans.position = pos;			 
			yield return new WaitForEndOfFrame ();
		}
	}
	
	public void Harvest (Transform target)
	{
		StartCoroutine (harvestAction (target));
	}
	
	void SetCollider (bool value)
	{
		if (value) {
			if (!coll) {
				coll = gameObject.AddComponent <SphereCollider>();
				coll.isTrigger = true;
				coll.radius = 8;
			}
			gameObject.layer = World.PORT_LAYER;
		} else {
			gameObject.layer = 15;
		}
	}
	
	IEnumerator harvestAction (Transform target)
	{
		// The trigger exists only once the crate has reached the water, so a crate still in flight
		// ignores Harvest.
		if (coll) {
			SetCollider (false);
			var trans = transform;
			float speed = 3;
			
			while (target) {				
				var delta = target.position - trans.position;
				speed += Time.deltaTime * 2;
				trans.position += delta.normalized * speed  * Time.deltaTime;
				// Speed grows 2 units per second from a start of 3, and the pull stops once the
				// crate is within about 0.7 units, a squared distance of 0.5.
				if (delta.sqrMagnitude < 0.5) {
					break;
				}
				yield return new WaitForEndOfFrame ();
			}
			if (target) {
				var ship = target.GetParentComponent <Ship> ();
				if (ship) {
					if (life > 0) {
						ship.Repair (life);
						life = 0;
					}
					if (count > 0 && ship.GoodAdd(good, count)) {
						count = 0;	
					}
				}				
			}
			// If the ship took only part of the cargo or none of it, the crate survives and its
			// trigger is armed again for another pickup.
			if (life == 0 && count == 0) {
				Game.PlayClipAtPoint (audioGet, trans.position);
				Destroy (gameObject);
			} else {
				SetCollider (true);
			}
		}
	}
	
	void OnTriggerEnter (Collider collider)
	{
		if (!collider.isTrigger) {
			collider.SendMessageUpwards ("OnCrateFinded", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
}
