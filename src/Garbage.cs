/*
 * Debris that starts sinking three seconds after it begins floating. It eases toward a set
 * rotation and bobs on a sine wave until it is destroyed.
 */
using UnityEngine;
using System.Collections;

public class Garbage : Cinematic
{

	public Quaternion rotation = Quaternion.identity;

	public override void Float ()
	{
		base.Float ();
		StartCoroutine (deepAction (3));

	}
	
	public void Deep (float waitTime)
	{
		StartCoroutine (deepAction (waitTime));
	}

	IEnumerator deepAction (float waitTime)
	{
		isFloating = true;
		var trans = transform;
		yield return new WaitForSeconds (waitTime);
		while (true) {
			trans.rotation = Quaternion.Lerp(trans.rotation, rotation, Time.deltaTime);
			// The object is removed once the waterline passes -3; at 0.3 units per second, a
			// waterline starting at 0 gets there in 10 seconds.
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
}
