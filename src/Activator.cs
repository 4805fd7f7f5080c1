/*
 * Gives its object a trigger sphere of World.RADIUS, then tells every collider that leaves the
 * sphere to deactivate.
 */
using UnityEngine;


public class Activator : MonoBehaviour
{
	SphereCollider coll;
	
	void Start()
	{
		useGUILayout = false;
		
		coll = gameObject.AddComponent<SphereCollider>();	
		coll.isTrigger = true;
		coll.radius = World.RADIUS;
		gameObject.layer = World.ACTIVATOR_LAYER;
	}
	
	void OnTriggerExit(Collider collider)
	{
		// Receivers without a Deactivate method are skipped without error.
		collider.gameObject.SendMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
	}
}
