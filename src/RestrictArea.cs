/*
 * Relays non-trigger colliders entering and leaving this trigger as RestrictAreaEnter and
 * RestrictAreaExit messages up their hierarchy, passing this transform.
 */
using UnityEngine;

public class RestrictArea : MonoBehaviour {
	private Transform trans;
	
	void Start () {
		gameObject.layer = World.PORT_LAYER;
		useGUILayout = false;
		trans = transform;
	}
	
	void OnTriggerEnter (Collider collider) {
		// trans is filled lazily in case this runs before Start.
		if (trans == null) {
			trans = transform;
		}
		if (!collider.isTrigger) {
			collider.SendMessageUpwards("RestrictAreaEnter", trans, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTriggerExit (Collider collider) {
		if (trans == null) {
			trans = transform;
		}
		if (!collider.isTrigger) {
			collider.SendMessageUpwards("RestrictAreaExit", trans, SendMessageOptions.DontRequireReceiver);
		}
	}
}
